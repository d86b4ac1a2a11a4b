using System;
using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider.Crm5;

namespace ALVORIA.CrmDataProvider.Licensing
{
    /// <summary>
    /// Licensing Entity Extension
    /// </summary>
    public static class EntExtension
    {
        /// <summary>
        /// Null, empty or whitespace-only values all fall back to the default, so "  " returns
        /// inDefault.
        /// </summary>
        public static String ValueOrDefault(this Entity source, String inAttribute, String inDefault)
        {
            String lReturn = source.GetAttributeValue<String>(inAttribute);
            
            if(String.IsNullOrWhiteSpace(lReturn))
                return inDefault;

            return lReturn;
        }

    }
}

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

        /// <summary>
        /// Sets the attribute, adding it when the entity does not hold it yet.
        /// </summary>
        public static void UpsertAttribute(this Entity source, String inFieldName, Object inFieldValue)
        {
            if (source.Contains(inFieldName))
                source[inFieldName] = inFieldValue;
            else
                source.Attributes.Add(inFieldName, inFieldValue);
        }

    }
}

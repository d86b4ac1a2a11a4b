/*
 * Parses a JSON string into an untyped object with JavaScriptSerializer. DynamicJsonConverter is
 * registered before the call, so it takes part in the conversion.
 */
using System;

namespace ALVORIA.CrmDataProvider.Helper
{
    public static class JSON
    {
        public static System.Object DeserializeJSON(string inJSON)
        {

            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            jss.RegisterConverters(new System.Web.Script.Serialization.JavaScriptConverter[] { new DynamicJsonConverter() });
            return jss.Deserialize(inJSON, typeof(System.Object));
        }
    }



}

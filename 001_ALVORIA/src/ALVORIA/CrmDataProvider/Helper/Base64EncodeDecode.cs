using System;
using System.Text;

namespace ALVORIA.CrmDataProvider.Helper
{
    public static class Base64EncodeDecode
    {
        /// <summary>The UTF-8 bytes of the text as a Base64 string.</summary>
        public static string Base64Encode(string inText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(inText ?? string.Empty));
        }

        /// <summary>The UTF-8 text in the Base64 string; empty when the string is not Base64.</summary>
        public static string Base64Decode(string inEncoded)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(inEncoded ?? string.Empty));
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }
    }
}

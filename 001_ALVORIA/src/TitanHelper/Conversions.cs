/*
 * Static helpers that turn Microsoft.Xrm.Sdk Label objects into display text and back, escape
 * characters from code 127 upward as zero-padded decimal character references such as "&#00233;",
 * and move doubles between text and numbers according to the current culture's decimal separator.
 * Failures are mostly absorbed: the label helpers log through ManagedConnection.Instance.DebugMsg
 * and return a placeholder or null, and the escaping helpers return their input unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider;

namespace TitanHelper
{
    public class Conversions
    {
        /// <summary>
        /// Prefers the user's localized label and otherwise takes the first entry of
        /// LocalizedLabels; an empty collection, a null label or a null text throws inside the try
        /// blocks, is logged, and yields "[Label not set]".
        /// </summary>
        public static string GetLabel(Microsoft.Xrm.Sdk.Label label)
        {
            string value = "";

            try
            {
                if (label.UserLocalizedLabel != null)
                    value = label.UserLocalizedLabel.Label.ToString();
                else
                {
                    try
                    {
                        value = label.LocalizedLabels[0].Label.ToString();
                    }
                    catch (Exception ex)
                    {
                        ManagedConnection.Instance.DebugMsg("Exception: " + ex.Message);
                        value = "[Label not set]";
                    }
                }
            }
            catch (Exception ex)
            {
                ManagedConnection.Instance.DebugMsg("Exception: " + ex.Message);
                value = "[Label not set]";
            }
            return value;
        }

        /// <summary>
        /// Erzeugt aus einem String ein Label für den angegebenen Language Code
        /// </summary>
        /// <param name="value">String</param>
        /// <param name="languageCode">Language Code</param>
        /// <returns>LabelObjekt</returns>
        public static Microsoft.Xrm.Sdk.Label GetLabelFromString(string value, int languageCode)
        {
            try
            {
                // If the Label constructor throws, the exception is only logged and null is
                // returned, so callers must check the result.
                return new Microsoft.Xrm.Sdk.Label(value, languageCode);
            }
            catch (Exception ex)
            {
                ManagedConnection.Instance.DebugMsg("Exception: " + ex.Message);
            }
            return null;
        }

        public static string StringToUnicodeNoConvertFast(string text)
        {
            try
            {
                char[] charArray = text.ToCharArray();
                StringBuilder sb = new StringBuilder(text.Length);
                for (int i = 0; i < charArray.Length; i++)
                {
                    char c = charArray[i];
                    int d = Convert.ToInt32(c);
                    // Every UTF-16 code unit from 127 upward is escaped with five digits, so 'ü'
                    // (252) becomes "&#00252;"; a character outside the basic plane is two code
                    // units and therefore two references.
                    if (d >= 127)
                        sb.AppendFormat("&#{0};", d.ToString("00000"));
                    else
                        sb.Append(c);
                }
                return sb.ToString();
            }
            catch
            {
                // A null input makes ToCharArray throw, and the catch hands back the input
                // unchanged.
                return text;
            }
        }

        public static string StringToUnicode(string data)
        {
            try
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(data);
                // Re-encoding the UTF-8 bytes as UTF-16 gives the string's code units as a byte
                // array, which the loop reads back two bytes at a time.
                var asciibytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes);
                System.Text.StringBuilder s = new System.Text.StringBuilder(262144);
                int n = 0;
                // Encoding.Unicode is little-endian UTF-16, so each even index holds the low byte
                // of a code unit and the following odd index its high byte. 'é' gives bytes 0xE9 0x00 and is
                // written as "&#00233;".
                for (int i = 0; i < asciibytes.Length; i++)
                {
                    var ch = asciibytes[i] | (i + 1 < asciibytes.Length ? asciibytes[i + 1] << 8 : 0);
                    // n advances with i, so only even indexes start a code unit and odd bytes
                    // serve only as high bytes; 'Ω' (bytes 0xA9 0x03) gives 937 and is written as
                    // "&#00937;".
                    if (n % 2 == 0)
                    {
                        if (ch < 127)
                        {
                            s.Append((char)ch);
                        }
                        else
                        {
                            string sendthis;
                            int valueofchr = ch;
                            sendthis = "&#" + valueofchr.ToString("00000") + ";";

                            s.Append(sendthis);
                        }
                    }

                    n++;
                }
                return s.ToString();
            }
            catch
            {
                return data;
            }
        }

        // Convert a string number to a Double 
        public static double StringToDouble(String Value)
        {
            // Formatting 0.2 with the current culture puts the decimal separator at index 1, as in
            // "0.2" or "0,2"; only under a dot separator are commas turned into dots, so "3,5"
            // parses as 3.5.
            if (System.Convert.ToDouble(0.2).ToString().Substring(1, 1) == ".")
                Value = Value.Replace(',', '.');

            return Convert.ToDouble(Value);
        }

        // Convert the Double to a string 
        public static String DoubleToString(double Value)
        {
            if (Convert.ToDouble(0.2).ToString().Substring(1, 1) == ".")
                return Value.ToString().Replace(',', '.');

            // Otherwise the current culture's format is returned as is, so 3.5 becomes "3,5" under
            // a culture that uses a comma as decimal separator.
            return Convert.ToString(Value);
        }
    }
}

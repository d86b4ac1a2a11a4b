using System;
using System.Text.RegularExpressions;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class GeneralFunctions
    {
        /// <summary>
        /// Checks the entire array of arguments and returns true if any one of them was a null or an empty string.
        /// </summary>
        /// <param name="values">The first (and allowed multiple) string argument</param>
        /// <returns>True if any of the values were null or an empty string</returns>
        public static bool IsAnyNullOrEmpty(params string[] values)
        {
            if (values != null)
            {
                foreach (string value in values)
                {
                    if (String.IsNullOrEmpty(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsAnyNullOrWhiteSpace(params string[] values)
        {
            if (values != null)
            {
                foreach (string value in values)
                {
                    if (String.IsNullOrWhiteSpace(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Divides by 1024 per step and picks the matching label; byteCount &lt;= 0 returns an
        /// empty string only when ignoreZero is set.
        /// </summary>
        public static string FormatByteCount(long inByteCount, int decimalCount = 2, bool ignoreZero = false, bool useShortLabels = false)
        {
            long byteCount = inByteCount;
            if (ignoreZero)
                if (byteCount <= 0)
                    return string.Empty;

            string[] byteLabels = { dx.ars(-1282774506), dx.ars(-1282774302), dx.ars(-1282774286), dx.ars(-1282774334) //"Bytes", "Kilobytes", "Megabytes", "Gigabytes"
                    , dx.ars(-1282774318), dx.ars(-1282774366) }; // "Terabytes", "Exabytes"

            string[] shortBytesLabels = { dx.ars(-1282677227), dx.ars(-1282774350), dx.ars(-1282774341), dx.ars(-1282774400) //"B", "KB", "MB", "GB"
                    , dx.ars(-1282774391), dx.ars(-1282774378) }; // "TB", "EB"

            // Scale factor for decimals; with decimalCount 2 it is 100.
            long pow = (long)(System.Math.Pow(10, decimalCount));
            int i = 0;
            string resultValue = byteCount.ToString();
            // Strictly greater than, so exactly 1024 stays "1024 Bytes"; 1536 gives 153600 >> 10 =
            // 150, divided by 100 = 1.5 Kilobytes.
            while (byteCount > 1024)
            {
                // byteCount * pow can overflow for very large counts, because the multiplication
                // happens before the shift.
                resultValue = ((decimal)((byteCount * pow) >> 10) / pow).ToString(dx.ars(-1282625937)); //"#.##"
                byteCount = byteCount >> 10;
                i++;
            }
            // Past the last label the raw count is returned with a plus sign appended.
            if (i < byteLabels.Length)
            {
                if (useShortLabels)
                    return resultValue + dx.ars(-1282668594) + shortBytesLabels[i]; // " "
                return resultValue + dx.ars(-1282668594) + byteLabels[i]; // " "
            }
            else
                return ((decimal)inByteCount).ToString(dx.ars(-1282625937)) + dx.ars(-1282619146); //"#.##", "+"
        }

        /// <summary>
        /// Treats the pattern as a case-insensitive regex; a pattern that does not parse falls back
        /// to a case-insensitive equality check.
        /// </summary>
        public static bool PatternMatch(string inPattern, string inValue)
        {
            if (inPattern == null || inValue == null) return false;

            try
            {
                Regex pattern = new Regex(inPattern, RegexOptions.IgnoreCase);
                return pattern.IsMatch(inValue);
            }
            catch
            {
                return inPattern.ToLower() == inValue.ToLower();
            }
        }

        /// <summary>
        /// True only when the CRM server version in the registry parses with major version 6 or
        /// above; a missing key, empty value or unparsable version gives false.
        /// </summary>
        public static bool IsLocalMachineCrmServer
        {
            get
            {
                try
                {
                    Microsoft.Win32.RegistryKey Key;
                    // Open a subKey as read-only
                    Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(dx.ars(-1282774369));//"SOFTWARE\\Microsoft\\MSCRM"

                    // If the RegistrySubKey doesn't exist -> (null)
                    if (Key != null)
                    {
                        // If the RegistrySubKey exists I assume there is a Value.
                        string Value = Key.GetValue(dx.ars(-1282774658), string.Empty).ToString(); //"CrmServerVersion"

                        // Check for the Value
                        if (!string.IsNullOrEmpty(Value))
                        {
                            System.Version ver = new System.Version(Value);
                            // The Value (was found)
                            return (ver.Major >= 6);
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }
    }
}

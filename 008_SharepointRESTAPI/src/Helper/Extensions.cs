using System.Text.RegularExpressions;

namespace SharepointRESTAPI.Helper
{
    public static class Extensions
    {
        /// <summary>
        /// Case-insensitive match of the whole string against a pattern where '*' stands for any
        /// run of characters and '?' for one character.
        /// </summary>
        public static bool Like(this string inValue, string inPattern)
        {
            if (inValue == null || inPattern == null) { return false; }
            string regex = "^" + Regex.Escape(inPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(inValue, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// The first inLength characters; shorter strings come back unchanged.
        /// </summary>
        public static string UpTo(this string inValue, int inLength)
        {
            if (inValue == null || inValue.Length <= inLength) { return inValue; }
            return inValue.Substring(0, inLength);
        }
    }
}

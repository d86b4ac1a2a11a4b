using System;

namespace SelriLor.Helper
{
    /// <summary>
    /// Static text helpers.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Strips the text from HTML tags in content, removes non-breaking space
        /// entities and returns the remaining text in lower case.
        /// </summary>
        /// <param name="source">The HTML source.</param>
        /// <returns>The final stripped text content.</returns>
        public static string StripTagsCharArray(string source)
        {
            // Null and empty input both return an empty string.
            if (string.IsNullOrEmpty(source)) return string.Empty;

            // "&nbsp;" is removed before tags are stripped, so it never becomes a space.
            source = source.Replace("&nbsp;", string.Empty);

            char[] array = new char[source.Length];
            int arrayIndex = 0;
            bool inside = false;

            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                // Tags are not nested: a '>' ends any open tag, and a '>' with no open tag is
                // dropped too.
                if (let == '<')
                {
                    inside = true;
                    continue;
                }
                if (let == '>')
                {
                    inside = false;
                    continue;
                }
                if (!inside)
                {
                    // Output can only get shorter, so a buffer the size of the source is enough;
                    // "<b>Hi</b> X" gives "hi x".
                    array[arrayIndex] = char.ToLower(let);
                    arrayIndex++;
                }
            }
            return new string(array, 0, arrayIndex);
        }
    }
}

/*
 * Turns an HTML string into chunks and, by default, strips characters from the result. The private
 * parser walks the string once, left to right. It hands text runs, tag starts, tag ends and kept
 * attributes to a TextChunkBuilder, whose ToString supplies the result. ElementsTagsAttribute
 * decides which tags are dropped with their content, which are emitted and which attributes
 * survive. StripInvalidUnicodeChars then filters that string, using WhiteList, TraceFiltering and
 * FilteredChars, which are static and shared by every call.
 */
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Helper.HtmlWriter
{
    public static class HtmlToText
    {
        private static List<int> whiteListField = new List<int>();
        /// <summary>
        /// Code points listed here are kept by StripInvalidUnicodeChars even when their category
        /// would drop them. Only this class can replace the list, so callers fill it through the
        /// getter and every later call sees the change.
        /// </summary>
        public static List<int> WhiteList
        {
            get { return whiteListField; }
            private set { whiteListField = value; }
        }
        private static List<char> filteredCharsField = new List<char>();
        /// <summary>
        /// Collects each dropped character once while TraceFiltering is on. Nothing in this class
        /// clears it, so it keeps growing across calls for the life of the process.
        /// </summary>
        public static List<char> FilteredChars
        {
            get { return filteredCharsField; }
            private set { filteredCharsField = value; }
        }
        private static bool traceFilteringField = false;
        /// <summary>
        /// Switches recording into FilteredChars on or off; it has no effect on which characters
        /// are dropped.
        /// </summary>
        public static bool TraceFiltering
        {
            get { return traceFilteringField; }
            set { traceFilteringField = value; }
        }

        /// <summary>
        /// Parses s into chunks and returns their text, filtered by StripInvalidUnicodeChars unless
        /// filterText is false. s is only read.
        /// </summary>
        public static string ConvertToPlainText(ref string s, bool filterText = true)
        {
            var textChunks = new TextChunkBuilder();

            ConvertToPlainText(ref s, textChunks);

            if (filterText)
                return StripInvalidUnicodeChars(textChunks.ToString());
            return textChunks.ToString();
        }

        /// <summary>
        /// Strip out chars which doesn't works with XML. Surrogate, LineSeparator, ParagraphSeparator, SpaceSeparator, Control, PrivateUse
        /// </summary>
        public static string StripInvalidUnicodeChars(string inText)
        {
            // The output can never be longer than the input, so a buffer of the same length is
            // enough, and count marks how much of it is used.
            char[] filtered_char = new char[inText.Length];
            int count = 0;

            int charValue;

            foreach (char ch in inText.ToCharArray())
            {
                charValue = ch;

                // Order of tests: line and paragraph separators are dropped first. Then the range
                // 0x20 to 0xFF is kept outright, then tab, LF, CR, 0x20AC and whitelisted values.
                // Only the rest are judged by Unicode category.
                switch (charValue)
                {
                    case 0x2028:
                    case 0x2029:
                        break;
                    default:
                        {
                            // Because the range test comes before the category test, 0x7F to 0x9F
                            // are kept although they are control characters.
                            if (charValue >= 0x20 && charValue <= 0xff)
                            {
                                filtered_char[count] = ch;
                                count++;
                            }
                            else if (charValue == 0x9 || charValue == 0xA || charValue == 0xD || charValue == 0x20AC || (WhiteList != null && WhiteList.Contains(charValue)))
                            {
                                filtered_char[count] = ch;
                                count++;
                            }
                            else
                            {
                                // Each half of a surrogate pair is tested alone and has the
                                // Surrogate category, so characters outside the Basic Multilingual
                                // Plane vanish unless both halves are whitelisted. Example: U+3000
                                // is a SpaceSeparator and is dropped, while U+200B is Format and
                                // is kept.
                                switch (Char.GetUnicodeCategory(ch))
                                {
                                    case System.Globalization.UnicodeCategory.Surrogate:
                                    case System.Globalization.UnicodeCategory.LineSeparator:
                                    case System.Globalization.UnicodeCategory.ParagraphSeparator:
                                    case System.Globalization.UnicodeCategory.SpaceSeparator:
                                    case System.Globalization.UnicodeCategory.Control:
                                    case System.Globalization.UnicodeCategory.PrivateUse:
                                        if (TraceFiltering && !FilteredChars.Contains(ch))
                                            FilteredChars.Add(ch);
                                        break;
                                    default:
                                        filtered_char[count] = ch;
                                        count++;
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            return ((new string(filtered_char, 0, count)));
        }

        /// <summary>
        /// Each outer iteration either emits the text before the next '&lt;' or consumes one markup
        /// construct starting at '&lt;'. Target holds where the current piece began, and every
        /// chunk is passed as a start and a length in s. Each iteration moves at least one
        /// character forward, so the loop ends.
        /// </summary>
        private static void ConvertToPlainText(ref string s, TextChunkBuilder chunk)
        {
            int maxPosition = s.Length;
            int positionIndex = 0;
            while (positionIndex < maxPosition)
            {
                int Target = positionIndex;
                while (positionIndex < maxPosition && s[positionIndex] != '<')
                    positionIndex++;
                // Nothing was skipped, so positionIndex is at a '<'; otherwise the else branch
                // emits the text run from Target. Example: in "ab<p>", the first pass emits "ab"
                // (Target 0, length 2) and the second handles "<p>".
                if (positionIndex <= Target)
                {
                    Target = positionIndex;
                    positionIndex++;

                    // Comments and CDATA sections are skipped together with their content and emit
                    // nothing. Other declarations, such as a doctype, are skipped to the next '>'.
                    if (positionIndex < maxPosition && s[positionIndex] == '!')
                    {
                        positionIndex++;

                        // An unterminated comment or CDATA section makes FindNext return the end
                        // of the string, which ends parsing.
                        if (positionIndex + 1 < maxPosition && s[positionIndex] == '-' && s[positionIndex + 1] == '-')
                        {
                            positionIndex += 2;
                            positionIndex = FindNext(s, positionIndex, '-', '-', '>');
                        }
                        else if (positionIndex + 6 < maxPosition && s[positionIndex] == '[' && s[positionIndex + 1] == 'C' && s[positionIndex + 2] == 'D' && s[positionIndex + 3] == 'A' && s[positionIndex + 4] == 'T' && s[positionIndex + 5] == 'A' && s[positionIndex + 6] == '[')
                        {
                            positionIndex += 7;
                            positionIndex = FindNext(s, positionIndex, ']', ']', '>');
                        }
                        else
                        {
                            positionIndex = FindNext(s, positionIndex, '>');
                        }
                    }
                    else if (positionIndex < maxPosition && s[positionIndex] == '?')
                    {
                        // Processing instructions are skipped up to the first '>' and emit
                        // nothing.
                        positionIndex++;
                        positionIndex = FindNext(s, positionIndex, '>');
                    }
                    else
                    {
                        bool isClosingTag = false;

                        if (positionIndex < maxPosition && s[positionIndex] == '/')
                        {
                            isClosingTag = true;
                            positionIndex++;
                        }

                        // TAG
                        string tagName;

                        positionIndex = SkipWhiteSpaces(s, positionIndex);
                        // ReadName stops at the first character that is not a letter, digit, ':'
                        // or '_'. The name may therefore be empty, and for "<my-tag>" it is just
                        // "my". The rest of the tag is then passed over by the attribute loop or
                        // by FindNext.
                        positionIndex = ReadName(s, positionIndex, out tagName);            // tagName

                        // For an element whose content is dropped, everything up to its matching
                        // end tag is skipped and nothing is emitted. Comments inside are jumped
                        // over whole, so an end tag written inside a comment does not end the
                        // element. Without a matching end tag, parsing stops at the end of s.
                        if (!isClosingTag && ElementsTagsAttribute.IsCloseOpenTags(tagName))
                        {
                            positionIndex = FindNext(s, positionIndex, '>');

                            while (positionIndex < maxPosition)
                            {
                                // FindNext leaves positionIndex just after the '<', so the checks
                                // below look at the character that follows it.
                                positionIndex = FindNext(s, positionIndex, '<');

                                if (positionIndex + 2 < maxPosition && s[positionIndex] == '!' && s[positionIndex + 1] == '-' && s[positionIndex + 2] == '-')
                                {
                                    positionIndex = FindNext(s, positionIndex, '-', '-', '>');
                                }
                                else if (positionIndex < maxPosition && s[positionIndex] == '/')
                                {
                                    string tagIdentifier;
                                    positionIndex++;

                                    positionIndex = SkipWhiteSpaces(s, positionIndex);
                                    positionIndex = ReadName(s, positionIndex, out tagIdentifier);

                                    // Any other end tag inside is ignored, so nested elements of a
                                    // different name do not end the skip.
                                    if (ElementsTagsAttribute.IsEqual(tagName, tagIdentifier))
                                    {
                                        positionIndex = FindNext(s, positionIndex, '>');
                                        break;
                                    }
                                }
                                else
                                    if (positionIndex < maxPosition)
                                    positionIndex++;
                            }
                        }
                        // START-TAG
                        else if (ElementsTagsAttribute.IsHaveOpenCloseTags(tagName))
                        {
                            // This first chunk covers '<', an optional '/' and the name, and
                            // carries isClosingTag. The later chunks of this tag pass tagName but
                            // not that flag.
                            chunk.AddChunk(s, Target, positionIndex - Target, tagName, isClosingTag);

                            // Each iteration starts a new Target at the current position. So each
                            // attribute chunk spans from the whitespace before it to the end of
                            // its value, and the last chunk runs from there through '>'.
                            while (positionIndex < maxPosition)      // parse attributes
                            {
                                Target = positionIndex;

                                positionIndex = SkipWhiteSpaces(s, positionIndex);

                                // A '/' is consumed here so that a self-closing "/>" ends the tag
                                // the same way as ">".
                                if (positionIndex < maxPosition && s[positionIndex] == '/')
                                {
                                    positionIndex++;
                                }

                                if (positionIndex < maxPosition && s[positionIndex] == '>')
                                {
                                    positionIndex++;

                                    chunk.AddChunk(s, Target, positionIndex - Target, tagName);
                                    break;
                                }
                                // Attribute names must start with a letter or digit. A leading '_'
                                // or ':' is stepped over by the branch below, and the name is then
                                // read from the next character.
                                if (positionIndex < maxPosition && Char.IsLetterOrDigit(s, positionIndex))
                                {
                                    string attribute;
                                    string value = null;
                                    // i and j bound the value inside s, quotes excluded. Both stay
                                    // 0 for an attribute without '=', and AddChunk receives those
                                    // zeros.
                                    int i = 0;
                                    int j = 0;

                                    positionIndex = ReadName(s, positionIndex, out attribute);
                                    positionIndex = SkipWhiteSpaces(s, positionIndex);

                                    if (positionIndex < maxPosition && s[positionIndex] == '=')
                                    {
                                        positionIndex++;
                                        positionIndex = SkipWhiteSpaces(s, positionIndex);

                                        i = positionIndex;

                                        // A quoted value runs to the next quote of the same kind,
                                        // so it may contain '>' and spaces. An unclosed quote runs
                                        // to the end of s.
                                        if (positionIndex < maxPosition && (s[positionIndex] == '\'' || s[positionIndex] == '"'))
                                        {
                                            // starting by ' or ", reading until end char
                                            int TagStart;
                                            char InitialChar;

                                            TagStart = positionIndex;
                                            positionIndex = TagStart + 1;
                                            InitialChar = s[TagStart];
                                            i = positionIndex;

                                            while (positionIndex < maxPosition && s[positionIndex] != InitialChar)
                                                positionIndex++;

                                            j = positionIndex;

                                            if (positionIndex < maxPosition && s[positionIndex] == InitialChar)
                                                positionIndex++;
                                        }
                                        else
                                        {
                                            // An unquoted value ends at '>', whitespace or a
                                            // control character. Example: in "width=50>", i points
                                            // at '5' and j at '>'.
                                            while (positionIndex < maxPosition && s[positionIndex] != '>' && !Char.IsWhiteSpace(s, positionIndex) && !Char.IsControl(s, positionIndex))
                                                positionIndex++;

                                            j = positionIndex;
                                        }

                                        // A value whose first 11 chars match "javascript:" clears
                                        // the attribute name, so IsTagAttribute is expected to
                                        // reject it and the value is not emitted. Leading spaces
                                        // and control chars inside quotes are skipped before this check.
                                        int k = SkipWhiteSpaces(s, i);
                                        if (j - k >= 11 && ElementsTagsAttribute.IsEqual(s.Substring(k, 11), "javascript:"))
                                            attribute = string.Empty;
                                    }

                                    // add chunk for attribute
                                    if (ElementsTagsAttribute.IsTagAttribute(tagName, attribute))
                                        chunk.AddChunk(s, Target, positionIndex - Target, tagName, attribute, i, j);
                                }
                                else if (positionIndex < maxPosition && s[positionIndex] != '>')
                                {
                                    // Advancing here keeps the attribute loop moving past stray
                                    // characters, such as '=' or quotes, that start no attribute.
                                    positionIndex++;
                                }
                            }
                        }
                        else
                        {
                            // Tags that are neither emitted nor content-dropped are skipped to
                            // just past '>', so the text inside them is still emitted by later
                            // iterations.
                            positionIndex = FindNext(s, positionIndex, '>');
                        }
                    }
                }
                else
                {
                    // chunk of text
                    chunk.AddChunk(s, Target, positionIndex - Target);
                }
            }
        }

        /// <summary>
        /// Returns the index just past the name, or i itself when no name character is there.
        /// </summary>
        private static int ReadName(string s, int i, out string name)
        {
            int maxPosition = s.Length;

            int j = i;
            while (i < maxPosition && (Char.IsLetterOrDigit(s, i) || s[i] == ':' || s[i] == '_')) i++;
            name = s.Substring(j, i - j);

            return i;
        }

        /// <summary>
        /// Returns the index just past the first c at or after i, or s.Length when there is none.
        /// Example: s = "ab&gt;c", i = 0 returns 3.
        /// </summary>
        private static int FindNext(string s, int i, char c)
        {
            int maxPosition = s.Length;

            while (i < maxPosition && s[i++] != c) ;

            return i;
        }

        /// <summary>
        /// Looks for the sequence c, c2, c3 and returns the index just past it. It returns s.Length
        /// when no match is found or fewer than three characters remain. Example: s = "x--&gt;y", i
        /// = 0 matches at 1 and returns 4.
        /// </summary>
        private static int FindNext(string s, int i, char c, char c2, char c3)
        {
            int maxPosition = s.Length;

            while (i + 2 < maxPosition && (s[i] != c || s[i + 1] != c2 || s[i + 2] != c3))
                i++;

            if (i + 2 >= maxPosition)
                i = maxPosition;
            else
                i += 3;

            return i;
        }

        /// <summary>
        /// Control characters are skipped along with whitespace, so they never start a name or a
        /// value.
        /// </summary>
        private static int SkipWhiteSpaces(string s, int i)
        {
            int maxPosition = s.Length;

            while (i < maxPosition && (Char.IsWhiteSpace(s, i) || Char.IsControl(s, i)))
                i++;

            return i;
        }
    }
}

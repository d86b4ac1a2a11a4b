/*
 * Cuts e-mail bodies at the earliest reply or separator marker and turns HTML into plain text.
 * CutEmailBySeperator asks FindSeperatorIndex for the earliest marker across the custom, fixed
 * header and CRM lists. It then either truncates the string there, or rescans the HTML up to that
 * point with a tag stack so each non-root element left open gets a closing tag. RemoveTagsFromHtml
 * is a one-pass character scanner that drops tags and comments, decodes a few entities and turns
 * bare p and br tags into line breaks; RemoveTagsViaWebBrowser instead hands the HTML to a
 * WebBrowser control on its own STA thread and takes its selected text. The separator lists, the
 * line-break limit and the lock are static and shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using mshtml;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class EmailTools
    {
        /// <summary>
        /// Separators added at run time through AddCustomSeperator; entries are stored lower-cased
        /// and without duplicates.
        /// </summary>
        private static List<string> customSeperators;
        /// <summary>
        /// Counts as a separator only when it occurs twice close together; see the CRM branch of
        /// FindSeperatorIndex.
        /// </summary>
        private static List<string> crmSeperators;
        private static List<string> exchangeSeperators;
        /// <summary>
        /// Tag names that are never pushed on the closing stack, so CutEmailBySeperator neither
        /// tracks nor closes them.
        /// </summary>
        private static List<string> rootTags;
        /// <summary>
        /// Char 0, the value of unfilled slots in strStack; RemoveTagsFromHtml filters it out when
        /// building the tag text.
        /// </summary>
        private static Char nullChar;
        /// <summary>
        /// eCRM is zero, so a flag test against it is true for every value, and eAll does not
        /// include it.
        /// </summary>
        [Flags]
        public enum eBodySeperators
        {
            eCRM = 0x00000000,
            eExchange = 0x00000001,
            eCustom = 0x00000002,
            eAll = eExchange | eCustom
        }
        /// <summary>
        /// Number of trailing two-char slots RemoveTagsFromHtml checks before adding another CRLF
        /// for a p or br tag.
        /// </summary>
        public static int maxEmptySucceedingLines;
        /// <summary>
        /// Serialises RemoveTagsViaWebBrowser so only one browser thread runs at a time.
        /// </summary>
        private static object lockObject;
        static EmailTools()
        {
            customSeperators = new List<String>();
            crmSeperators = new List<String> { "crm_item_new_control" };
            exchangeSeperators = new List<string> { "-----urspr" + "u" + "ngliche mitteilung-----", "-----original message-----" };
            rootTags = new List<String> { "root", "html" };
            nullChar = Convert.ToChar(0);
            maxEmptySucceedingLines = 2;
            lockObject = new object();
        }
        /// <summary>
        /// Lower-cases before the duplicate check, so 'Foo' and 'FOO' share one entry; a null
        /// argument throws from ToLower.
        /// </summary>
        public static void AddCustomSeperator(string inSeperator)
        {
            if (!customSeperators.Contains(inSeperator.ToLower()))
                customSeperators.Add(inSeperator.ToLower());
        }
        /// <summary>
        /// Extracts the tag name from the first len chars and returns it through outString even
        /// when the result is false.
        /// </summary>
        private static bool IsRootTag(char[] array, int len, out string outString)
        {
            outString = GetTagName(array, len);
            foreach (string item in rootTags)
            {
                if (item.Eq(outString))
                {
                    return true;
                }
            }
            return false;
        }
        private static bool IsRootTag(string input)
        {
            foreach (string item in rootTags)
            {
                if (item.Eq(input))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies the first len chars minus '&lt;', '&gt;', space and '/', so a buffer holding
        /// "&lt;/div" yields "div"; such chars in the middle are dropped too.
        /// </summary>
        private static string GetTagName(char[] array, int len)
        {
            char[] ptr = new char[len];
            int index = 0;
            {
                for (int i = 0; i < len; i++)
                {
                    if (array[i] != '<' && array[i] != '>' && array[i] != ' ' && array[i] != '/')
                    {
                        ptr[index] = array[i];
                        index++;
                    }
                }
                return new string(ptr, 0, index);
            }
        }
        /// <summary>
        /// Returns the smallest index at which any selected separator is found, or -1. index is
        /// overwritten on every search; only end keeps the running minimum, and int.MaxValue stands
        /// for nothing found. body is passed by ref but not changed.
        /// </summary>
        private static int FindSeperatorIndex(ref string body, eBodySeperators choice)
        {
            string seperator;
            int index;
            index = -1;
            int end = int.MaxValue;
            if ((choice & eBodySeperators.eCustom) == eBodySeperators.eCustom)
            {
                foreach (var item in customSeperators)
                {
                    seperator = item;
                    index = body.IndexOf(seperator, StringComparison.OrdinalIgnoreCase);
                    if (index < 0)
                        continue;
                    if (index < end)
                        end = index;
                }
            }
            if ((choice & eBodySeperators.eExchange) == eBodySeperators.eExchange)
            {
                foreach (var item in exchangeSeperators)
                {
                    seperator = item;
                    index = body.IndexOf(seperator, StringComparison.OrdinalIgnoreCase);
                    if (index < 0)
                        continue;
                    if (index < end)
                        end = index;
                }
            }
            // Since eCRM is 0, (choice & 0) == 0 holds for every choice, so this branch always
            // runs.
            if ((choice & eBodySeperators.eCRM) == eBodySeperators.eCRM)
            {
                foreach (var item in crmSeperators)
                {
                    seperator = item;
                    // A CRM separator counts only if it first appears above index 0 and appears
                    // again starting less than 80 chars after the first hit began. For example,
                    // hits at 100 and 150 differ by 50 and yield 100, while hits at 100 and 300
                    // are ignored.
                    int indexF = body.IndexOf(seperator, StringComparison.OrdinalIgnoreCase);
                    int indexS = -1;
                    if(indexF > 0)
                        indexS = body.IndexOf(seperator, indexF + seperator.Length, StringComparison.OrdinalIgnoreCase);
                    if (indexF > 0 && indexS > 0 && indexS - indexF < 80)
                    {
                        index = indexF;
                        if (index < 0)
                            continue;
                        if (index < end)
                            end = index;
                    }
                }
            }
            return (end == int.MaxValue) ? -1 : end;
        }

        /// <summary>
        /// Cuts inContent at the earliest separator and returns true. It returns false and leaves
        /// the text unchanged when inContent is null, no separator is found, or the separator sits
        /// at index 0. With inCloseTags false the text is simply truncated; otherwise the prefix is
        /// rebuilt char by char, with closing tags appended.
        /// </summary>
        public static bool CutEmailBySeperator(ref string inContent, bool inCloseTags = true, bool preserveMetaData = true)
        {
            if (inContent == null)
                return false;
            
            int positionToNullTerminate = FindSeperatorIndex(ref inContent, EmailTools.eBodySeperators.eAll);

            if (positionToNullTerminate > 0)
            {

                if (inCloseTags)
                {
                    Stack<String> tags = new Stack<string>();
                    bool isTag = false,
                        storeConsecutive = false,
                        closeBrokenTags = false;
                    // Shift binds looser than addition, so the capacity is (Length / 1048576 + 2)
                    // << 20; a 500,000-char body gives 2 << 20 = 2,097,152 chars.
                    char[] destBuffer = new char[inContent.Length / (1024 * 1024) + 1 + 1 << 20/* two to power of 20  -> equal to multiply with  (1024 * 1024*/];
                    int destBufferPos = 0;
                    // Collects the chars of the tag being read; a tag run longer than 512 chars
                    // overflows it, and the catch below flushes what was gathered.
                    char[] tempBuffer = new char[512];
                    int consecutiveIndex = 0;
                    // previousChar lets '>' recognise a '/>' ending; prevPrevChar spots a '/'
                    // right after '<'.
                    char previousChar = ' ', prevPrevChar = ' ';

                    int iterations = 0;
                    String testStuff;
                    foreach (char c in inContent)
                    {
                        bool purgeLastTag = false;
                        // iterations equals the char's index at this check, so indexes 0 through
                        // positionToNullTerminate are processed, including the char at the
                        // separator index.
                        if (iterations > positionToNullTerminate)
                            break;
                        iterations++;
                        try
                        {
                            // The '<' then falls into the tag branch below, which clears
                            // storeConsecutive at once because c is '<', so '<' and the chars
                            // after it collect in tempBuffer.
                            if (c == '<')
                            {
                                isTag = true;
                                storeConsecutive = true;
                            }
                            else if (c == '>')
                            {
                                string consecutiveString = GetTagName(tempBuffer, consecutiveIndex);
                                isTag = false;
                                storeConsecutive = false;

                                // A '/' just before '>' that purgeLastTag did not turn into 'x'
                                // marks a self-closing tag with attributes such as '<br />'. Its
                                // name was pushed at the space, so it is popped here.
                                if (previousChar == '/')
                                {
                                    if (tags.Count > 0)
                                        tags.Pop();
                                }
                                else if (closeBrokenTags)
                                {
                                    // Closing tag whose name is below the stack top: each tag
                                    // above it is popped and written as '</name>', then the name
                                    // itself is popped. For example, stack div, span, b (b on top)
                                    // and '</div' write '</b></span>' before '</div'. A name not
                                    // on the stack is copied without popping.
                                    if (tags.Count > 0 && tags.Peek() != consecutiveString)
                                    {
                                        string nextTag;
                                        if (tags.Contains(consecutiveString))
                                        {
                                            nextTag = string.Empty;
                                            if (tags.Count > 0)
                                                nextTag = tags.Pop();
                                            while (!consecutiveString.Equals(nextTag, StringComparison.OrdinalIgnoreCase))
                                            {
                                                string path = "</" + nextTag + ">";
                                                for (int i = 0; i < path.Length; i++)
                                                {
                                                    var ch = path[i];
                                                    destBuffer[destBufferPos] = ch;
                                                    destBufferPos += 1;
                                                }
                                                if (tags.Count > 0)
                                                    nextTag = tags.Pop();
                                            }
                                        }
                                        for (int i = 0; i < consecutiveIndex; i++)
                                        {
                                            destBuffer[destBufferPos] = tempBuffer[i];
                                            destBufferPos += 1;
                                        }
                                    }
                                    else
                                    {
                                        // Stack top matches, or the stack is empty: the tag text
                                        // is copied and one entry is popped if any.
                                        for (int i = 0; i < consecutiveIndex; i++)
                                        {
                                            destBuffer[destBufferPos] = tempBuffer[i];
                                            destBufferPos += 1;
                                        }
                                        if (tags.Count > 0)
                                            tags.Pop();
                                    }
                                    tempBuffer = new char[512];
                                    consecutiveIndex = 0;
                                    closeBrokenTags = false;
                                }
                                else
                                {
                                    // Opening tag without attributes, such as '<div': the name is
                                    // pushed unless it is empty or a root tag, and the buffered
                                    // text is written; the '>' itself is written below as a
                                    // non-tag char.
                                    if (!String.IsNullOrEmpty(consecutiveString) && !IsRootTag(consecutiveString))
                                        tags.Push(consecutiveString);
                                    for (int i = 0; i < consecutiveIndex; i++)
                                    {
                                        destBuffer[destBufferPos] = tempBuffer[i];
                                        destBufferPos += 1;

                                    }
                                    tempBuffer = new char[512];
                                    consecutiveIndex = 0;
                                }
                            }
                            else if (c == ' ' && isTag && !storeConsecutive)
                            {
                                // The first space inside a tag ends the name. The name is pushed
                                // (root tags excepted) and the buffered '<name' is written. With
                                // isTag cleared, the attributes and '>' pass straight to the
                                // output, and that '>' then finds an empty buffer.
                                isTag = false;
                                string consecutiveString;
                                if (!IsRootTag(tempBuffer, consecutiveIndex, out consecutiveString))
                                {
                                    tags.Push(consecutiveString);
                                }
                                for (int i = 0; i < consecutiveIndex; i++)
                                {
                                    destBuffer[destBufferPos] = tempBuffer[i];
                                    destBufferPos += 1;
                                }
                                tempBuffer = new char[512];
                                consecutiveIndex = 0;
                            }
                            else if (c == '/')
                            {
                                // A '/' right after '<' starts a closing tag. A '/' met while
                                // isTag holds sets purgeLastTag as well, so previousChar becomes
                                // 'x' and the later '>' is not taken for the '/>' case.
                                if (prevPrevChar == '<')
                                    closeBrokenTags = true;
                                if (!storeConsecutive & isTag)
                                {
                                    closeBrokenTags = true;
                                    purgeLastTag = true;
                                }
                            }

                            // Outside a tag chars go straight to the output; inside one they wait
                            // in tempBuffer until '>' or a space decides what happens to them.
                            if (!isTag)
                            {
                                destBuffer[destBufferPos] = c;
                                destBufferPos++;
                            }
                            else
                            {
                                if (storeConsecutive)
                                {
                                    storeConsecutive = c != '<' && c != ' ' && c != '/';
                                }
                                if (!storeConsecutive)
                                {
                                    tempBuffer[consecutiveIndex] = c;
                                    consecutiveIndex++;
                                }
                            }
                            if (c != '<' && c != ' ')
                            {
                                previousChar = c;
                            }
                            if (c != ' ')
                            {
                                prevPrevChar = c;
                            }
                            if (purgeLastTag)
                            {
                                previousChar = 'x';
                            }
                        }
                        catch
                        {
                            // An exception in the step above, such as tempBuffer running out of
                            // room, flushes the pending tag text and leaves tag mode so the scan
                            // can continue.
                            for (int i = 0; i < consecutiveIndex; i++)
                            {
                                destBuffer[destBufferPos] = tempBuffer[i];
                                destBufferPos++;
                            }
                            tempBuffer = new char[512];
                            consecutiveIndex = 0;
                            isTag = false;
                            closeBrokenTags = false;
                        }
                    }

                    // Tags still open at the cut are closed in reverse order of opening, so stack
                    // div, p gives '</p></div>'.
                    if (tags.Count > 0)
                    {
                        do
                        {
                            string popped = tags.Pop();
                            testStuff = "</" + popped + ">";
                            foreach (char ch in (testStuff))
                            {
                                destBuffer[destBufferPos] = ch;
                                destBufferPos++;
                            }

                        } while (tags.Count > 0);
                    }

                    if (preserveMetaData)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append(destBuffer, 0, destBufferPos);
                        List<String> metaData = new List<string>();
                        // The pattern matches whole tags or comment text across the full original
                        // body, not just the kept part.
                        foreach (Match item in Regex.Matches(inContent, "(<)(\\/?)([a-zA-z0-9])(.*?)(>)|((?<=<!--)(.+?)(?=-->))"))
                        {
                            // Index is compared with destBuffer.Length, the allocated capacity of
                            // at least 2 << 20, not with the written length destBufferPos, so only
                            // matches lying beyond that capacity are kept.
                            if (item.Value.ToLower().Contains("meta") && (item.Index > destBuffer.Length))
                            {
                                metaData.Add(item.Value);
                            }
                        }
                        // Each item is inserted at position 0, so the items end up before the body
                        // in reverse order of appearance.
                        foreach (string data in metaData)
                        {
                            stringBuilder.Insert(0, data);
                        }
                        inContent = stringBuilder.ToString();
                    }
                    else
                        inContent = new string(destBuffer, 0, destBufferPos);
                }
                else
                {
                    // Plain truncation keeps the chars before the separator and leaves any open
                    // tags unclosed.
                    inContent = inContent.Substring(0, positionToNullTerminate);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when search, from position offset on, equals data starting at selection, with data
        /// lower-cased char by char; search must therefore already be lower case. selection +
        /// search.Length must be strictly below length, so a match touching the end fails. In
        /// 'x&amp;lt;' (length 5), the slice 't;' at selection 3 gives 3 + 2 = 5 and is not
        /// matched.
        /// </summary>
        private static bool MatchesAt(ref string search, int selection, ref string data, int length, int offset)
        {
            int searchPos = offset;
            if (selection + search.Length < length)
            {
                for (int i = selection; i < (selection + search.Length - offset); i++)
                {
                    if (search[searchPos] != Char.ToLower(data[i]))
                    {
                        return false;
                    }
                    searchPos++;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the WebBrowser conversion on a new STA thread, which the control needs, and
        /// exchanges data through a two-slot array: slot 0 holds the HTML in and the text out, slot
        /// 1 the result flag. Join waits at most 120 seconds, and the slots are then read as they
        /// stand. Any exception yields false.
        /// </summary>
        public static bool RemoveTagsViaWebBrowser(ref String source)
        {
            try
            {
                lock (lockObject)
                {
                    bool isValid;
                    
                    object[] transferArray = { source, false };
                    var t = new Thread(RemoveTagsThreadProc);
                    t.SetApartmentState(ApartmentState.STA);
                    t.Start(transferArray);
                    t.Join(120000);
                    source = (string)transferArray[0];
                    isValid = (bool)transferArray[1];
                    return isValid;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Makes up to nine attempts. Each loads the HTML into a new WebBrowser and pumps messages
        /// until it reports Complete. If the control's DocumentText differs from the input, it
        /// sleeps 1000 * i ms (0 s, 1 s, up to 8 s) and retries. On a match it selects the whole
        /// document and takes the selection's plain text. If every attempt fails, the array stays
        /// as passed; an exception sets slot 1 to false.
        /// </summary>
        [STAThread]
        private static void RemoveTagsThreadProc(object transfer)
        {
            object[] myArray = (object[])transfer;
            try
            {
                for (int i = 0; i < 9; i++)
                {
                    using (WebBrowser browser = new WebBrowser())
                    {
                        browser.DocumentText = (string)myArray[0];
                        while (browser.ReadyState != WebBrowserReadyState.Complete)
                        {
                            Thread.Sleep(200);
                            Application.DoEvents();
                        }
                        if (browser.DocumentText != (string)myArray[0])
                        {
                            Thread.Sleep(1000 * i);
                            continue;
                        }
                        IHTMLDocument2 doc2 = browser.Document.DomDocument as IHTMLDocument2;
                        //Mark complete document for copy
                        browser.Document.ExecCommand("SelectAll", false, null);

                        //copy selected text to textRange obeject
                        IHTMLTxtRange txtRange = doc2.selection.createRange() as IHTMLTxtRange;

                        // Line breaks in the extracted text become spaces, so the result is a
                        // single line.
                        String replacedBody = (txtRange?.text ?? string.Empty).Replace(Environment.NewLine, " ");
                        // The flag reports whether the text differs from the input HTML, not
                        // whether any tags were found.
                        myArray[1] = (string)myArray[0] != replacedBody;
                        myArray[0] = replacedBody;
                        break;
                    }
                }
            }
            catch
            {
                myArray[1] = false;
            }            
        }

        /// <summary>
        /// One pass over source that writes text outside tags to destBuffer. It returns whether an
        /// entity was decoded or a '&lt;' was met. source is replaced only after the loop
        /// completes, so an exception leaves it as it was, while the return value may already be
        /// true. Null or empty input returns false.
        /// </summary>
        public static bool RemoveTagsFromHtml(ref String source)
        {
            if (string.IsNullOrEmpty(source))
                return false;

            int positionToNullTerminate;
            int destIndex;
            char[] destBuffer;
            int consecutiveIndex;
            bool isTag,
                storeConsecutive,
                isComment;
            char[] strStack;
            int i;
            int iterations;
            string slice;
            Dictionary<char, Dictionary<string, char>> specialCharacters;
            bool hasChanged = false;
            string HTML_Comment = "!--";

            // Entities grouped by the letter after '&'; each key holds the rest of the entity in
            // lower case, as MatchesAt requires.
            specialCharacters = new Dictionary<char, Dictionary<string, char>>
            {
                {
                    'a', new Dictionary<string, char>
                    {
                        {"uml;", 'ä' }
                    }
                },
                {
                    'g', new Dictionary<string, char>
                    {
                        {"t;", '>' }
                    }
                },
                {
                    'l', new Dictionary<string, char>
                    {
                        {"t;", '<' }
                    }
                },
                {
                    'n', new Dictionary<string, char>
                    {
                        {"bsp;", ' ' }
                    }
                },
                {
                    'o', new Dictionary<string, char>
                    {
                        {"uml;", 'ö' }
                    }
                },
                {
                    'q', new Dictionary<string, char>
                    {
                        {"uot;", '"' }
                    }
                },
                {
                    'u', new Dictionary<string, char>
                    {
                        {"uml;", 'ü' }
                    }
                }
            };

            try
            {
                // Same capacity rule as in CutEmailBySeperator: (Length / 1048576 + 2) << 20
                // chars.
                destBuffer = new char[source.Length / (1024*1024) + 1 + 1 << 20];
                destIndex = 0;
                consecutiveIndex = 0;
                // Holds up to five chars of the current tag's text for the p/br test; later resets
                // allocate 64 slots.
                strStack = new char[16];

                isTag = false;
                isComment = false;
                bool variant = false;
                positionToNullTerminate = source.Length;
                int posIsIteration;
                // Last index that still has a char after it, so source[iterations + 1] below stays
                // in range.
                int end = source.Length - 1;
                for (iterations = 0; iterations < positionToNullTerminate; iterations++)
                {
                    char c = source[iterations];

                    // An entity is decoded only outside tags and comments, when the char after '&'
                    // is a known key and the rest matches. For example "&uuml;" becomes 'ü' and
                    // the index moves past the whole entity. Unknown entities are copied as they
                    // are.
                    if (!isComment && !isTag && c == '&' && iterations < end)
                    {
                        variant = false;
                        if (specialCharacters.ContainsKey(source[iterations + 1]))
                        {
                            foreach (var kvp in specialCharacters[source[iterations + 1]])
                            {
                                slice = kvp.Key;
                                // slice.Length + 1 added to the loop's own ++ skips the '&', the
                                // key letter and the slice. For "nbsp;" that is 2 + 4 skips, which
                                // lands after ';'.
                                if (MatchesAt(ref slice, iterations + 2, ref source, positionToNullTerminate, 0))
                                {
                                    destBuffer[destIndex] = kvp.Value;
                                    destIndex++;
                                    iterations += (slice.Length + 1);
                                    variant = true;
                                    break;
                                }
                            }
                        }
                        if (variant)
                        {
                            hasChanged = true;
                            continue;
                        }
                    }
                    // A '<' followed by '!--' opens a comment; while isComment holds, a '>' that
                    // does not close the comment is skipped.
                    if (c == '<')
                    {
                        isTag = true;
                        posIsIteration = iterations + 1;
                        if (!isComment)
                        {
                            isComment = MatchesAt(ref HTML_Comment, posIsIteration, ref source, positionToNullTerminate, 0);
                        }
                        hasChanged = true;
                    }
                    else if (c == '>')
                    {
                        if (isComment && iterations > 2)
                        {
                            // The comment ends at a '>' when either of the two preceding chars is
                            // '-', so both '-->' and '->' qualify.
                            if (source[iterations - 1] != '-' && source[iterations - 2] != '-')
                                continue;
                            isComment = false;
                            strStack = new char[4 * 16];
                            consecutiveIndex = 0;
                        }
                        isTag = false;
                        string cmp = null;
                        try
                        {
                            cmp = new string(strStack.Where(el => el != nullChar).ToArray());
                        }
                        catch
                        {

                        }
                        // Only bare tag text matches, since strStack holds the chars after '<'.
                        // '<br>' gives 'br'; '<br />' gives 'br /' and '<p class=x>' gives 'p cla'
                        // (five chars kept), so these two add no break.
                        if (cmp == "p" || cmp == "br" || cmp == "br/")
                        {
                            bool replaceBR = false;
                            // Needs more than maxEmptySucceedingLines * 2 - 1 written chars (at
                            // least 4 by default). A CRLF is added when any of the last
                            // maxEmptySucceedingLines two-char slots has neither '\r' first nor
                            // '\n' second. Output 'Hello' has 'lo' in its last slot and gets a
                            // break, while 'Hi' is too short and gets none.
                            if (destIndex > maxEmptySucceedingLines * 2 - 1)
                            {
                                for (i = 0; i < maxEmptySucceedingLines; i++)
                                {
                                    if (destBuffer[destIndex - 2 - i * 2] != '\r' && destBuffer[destIndex - 1 - i * 2] != '\n')
                                    {
                                        replaceBR = true;
                                        break;
                                    }
                                }
                                if (replaceBR)
                                {
                                    destBuffer[destIndex] = '\r';
                                    destIndex++;
                                    destBuffer[destIndex] = '\n';
                                    destIndex++;
                                }
                            }
                        }
                        strStack = new char[4 * 16];
                        consecutiveIndex = 0;
                    }
                    else
                    {
                        if (!isTag)
                        {
                            // Outside tags a CR or LF is dropped if the output already ends in
                            // CRLF, so '\r\n\r\n' in the text comes out as one '\r\n'.
                            if ((c == '\r' || c == '\n') && (destIndex > 1 && destBuffer[destIndex - 2] == '\r' && destBuffer[destIndex - 1] == '\n'))
                            {
                            }
                            else
                            {
                                destBuffer[destIndex] = c;
                                destIndex++;
                            }
                        }
                        else
                        {
                            // Only the first five tag chars are stored; consecutiveIndex keeps
                            // counting, but nothing beyond index 4 is written.
                            if (consecutiveIndex < 5/*strMaxLength*/)
                            {
                                strStack[consecutiveIndex] = c;
                            }
                            consecutiveIndex++;
                        }
                    }
                }
                // Assigned only after the whole scan has finished without an exception.
                source = new string(destBuffer, 0, destIndex);
            }
            catch (Exception)
            {
            }
            return hasChanged;
        }
    }
}

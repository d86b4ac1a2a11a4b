/*
 * Escapes strings for JavaScript and JSON output and defines a few small shared types.
 * JavaScriptUtils builds three 128-entry tables in its static constructor, marking which ASCII
 * characters need escaping for single-quoted, double-quoted and HTML-safe output. WriteEscaped
 * walks a string, copies each run of plain characters in one write and emits an escape sequence
 * for each flagged character. Escape wraps WriteEscaped to return a string. CultureHolder exposes
 * the invariant culture, DynamicNode keeps a parent link and a depth, and SetMemberBinderWrapper
 * binds through an inner binder and rewrites the result.
 */
using System;
using System.IO;

internal static class JavaScriptUtils
{
    /// <summary>
    /// Indexed by character code below 128. A true entry means the character must be escaped in
    /// single-quoted output.
    /// </summary>
    internal static readonly bool[] SingleQuoteEscapes;
    internal static readonly bool[] DoubleQuoteEscapes;
    internal static readonly bool[] HtmlEscapes;

    static JavaScriptUtils()
    {
        System.Collections.Generic.IList<char> escapeChars;
        int code;
        System.Collections.Generic.IEnumerable<char> singleQuoteChars;
        System.Collections.Generic.IEnumerable<char> doubleQuoteChars;
        System.Collections.Generic.IEnumerable<char> htmlChars;

        SingleQuoteEscapes = new bool[128];
        DoubleQuoteEscapes = new bool[128];
        HtmlEscapes = new bool[128];
        escapeChars = new System.Collections.Generic.List<char>() { '\n', '\r', '\t', '\\', '\f', '\b' };
        // Adds control codes 0 to 31, which repeat most of the initializer's entries. Union drops
        // the repeats, and backslash is the only non-control base entry.
        for (code = 0; code < 32; code = (code + 1))
            escapeChars.Add(((char)code));
        singleQuoteChars = System.Linq.Enumerable.Union(escapeChars, new char[] { '\'' });
        foreach (char ch in singleQuoteChars)
            JavaScriptUtils.SingleQuoteEscapes[((int)ch)] = true;
        doubleQuoteChars = System.Linq.Enumerable.Union(escapeChars, new char[] { '"' });
        foreach (char ch in doubleQuoteChars)
            JavaScriptUtils.DoubleQuoteEscapes[((int)ch)] = true;
        // HTML mode also flags both quotes and '<', '>' and '&'.
        htmlChars = System.Linq.Enumerable.Union(escapeChars, new char[] { '"', '\'', '<', '>', '&' });
        foreach (char ch in htmlChars)
            JavaScriptUtils.HtmlEscapes[((int)ch)] = true;
    }
    /// <summary>
    /// The buffer is passed by ref so callers can reuse it across calls. It is grown only when a
    /// run or tail is longer than it.
    /// </summary>
    public static void WriteEscaped(System.IO.TextWriter writer, string text, char quoteChar, bool appendDelimiters, bool[] charEscapeFlags, Newtonsoft.Json.StringEscapeHandling escapeHandling, ref char[] buffer)
    {
        int lastWritePosition;
        int index;

        if (appendDelimiters)
            writer.Write(quoteChar);
        if (text != null)
        {
            lastWritePosition = 0;
            for (index = 0; index < text.Length; index = (index + 1))
            {
                char current;
                string escaped;

                current = text[index];
                // Characters whose code is charEscapeFlags.Length or more always enter the switch.
                // In the default case they are escaped only under EscapeNonAscii; otherwise
                // escaped stays null and the character is copied with the next run.
                if ((current >= charEscapeFlags.Length) || charEscapeFlags[((int)current)])
                {
                    {
                        switch (current)
                        {
                            case '\t':
                                escaped = ResourceLookup.ars(-1282608095);
                                break;
                            case '\n':
                                escaped = ResourceLookup.ars(-1282608082);
                                break;
                            case '\r':
                                escaped = ResourceLookup.ars(-1282608073);
                                break;
                            case '\f':
                                escaped = ResourceLookup.ars(-1282608068);
                                break;
                            case '\b':
                                escaped = ResourceLookup.ars(-1282608123);
                                break;
                            case '\\':
                                escaped = ResourceLookup.ars(-1282608110);
                                break;
                            case '\x0085':
                                escaped = ResourceLookup.ars(-1282608101);
                                break;
                            case '\x2028':
                                escaped = ResourceLookup.ars(-1282607900);
                                break;
                            case '\x2029':
                                escaped = ResourceLookup.ars(-1282607887);
                                break;
                            default:
                                if ((current < charEscapeFlags.Length) || (escapeHandling == Newtonsoft.Json.StringEscapeHandling.EscapeNonAscii))
                                {
                                    // Quotes get their short escape unless EscapeHtml is set, in
                                    // which case they take the unicode escape path.
                                    if ((current == '\'') && (escapeHandling != Newtonsoft.Json.StringEscapeHandling.EscapeHtml))
                                        escaped = ResourceLookup.ars(-1282607934);
                                    else if ((current == '"') && (escapeHandling != Newtonsoft.Json.StringEscapeHandling.EscapeHtml))
                                        escaped = ResourceLookup.ars(-1282607925);
                                    else
                                    {
                                        // The first six buffer slots receive the unicode escape
                                        // from FormatHelper.WriteUnicodeEscape. Escaped is set to
                                        // a marker string that is compared below.
                                        if ((buffer == null) || (buffer.Length < 6))
                                            buffer = new char[6];
                                        FormatHelper.WriteUnicodeEscape(current, buffer);
                                        escaped = ResourceLookup.ars(-1282607920);
                                    }
                                }
                                else
                                    escaped = null;
                                break;
                        };
                    };
                    if (escaped != null)
                    {
                        bool isUnicode;

                        // A match with that marker means the escape text sits in buffer[0..5]
                        // rather than in escaped.
                        isUnicode = string.Equals(escaped, ResourceLookup.ars(-1282607920));
                        if (index > lastWritePosition)
                        {
                            int length;
                            int start;

                            // For a unicode escape the pending run is copied after the six escape
                            // slots so it does not overwrite them. For example, index 10 and
                            // lastWritePosition 4 give length 12 and a run of 6 characters written
                            // from buffer[6].
                            length = ((index - lastWritePosition) + (isUnicode ? 6 : 0));
                            start = isUnicode ? 6 : 0;
                            if ((buffer == null) || (buffer.Length < length))
                            {
                                char[] newBuffer;

                                newBuffer = new char[length];
                                // When the buffer grows, the six escape characters are carried
                                // into the new array.
                                if (isUnicode)
                                    System.Array.Copy(buffer, newBuffer, 6);
                                buffer = newBuffer;
                            };
                            text.CopyTo(lastWritePosition, buffer, start, (length - start));
                            writer.Write(buffer, start, (length - start));
                        };
                        // The escaped character is consumed, so the next run starts after it.
                        lastWritePosition = (index + 1);
                        if (!isUnicode)
                            writer.Write(escaped);
                        else
                            writer.Write(buffer, 0, 6);
                    };
                };
            };
            // LastWritePosition stays 0 only when nothing was escaped, so the text is written
            // whole.
            if (lastWritePosition == 0)
                writer.Write(text);
            else
            {
                int remaining;

                // Writes the tail after the last escape. Remaining is 0 when the text ends with an
                // escaped character.
                remaining = (text.Length - lastWritePosition);
                if ((buffer == null) || (buffer.Length < remaining))
                    buffer = new char[remaining];
                text.CopyTo(lastWritePosition, buffer, 0, remaining);
                writer.Write(buffer, 0, remaining);
            };
        };
        if (appendDelimiters)
            writer.Write(quoteChar);
    }
    /// <summary>
    /// Uses the double-quote table only for '"' and the single-quote table for any other quote
    /// character. Under StringEscapeHandling.Default, non-ASCII characters pass through except
    /// U+0085, U+2028 and U+2029, which the switch always escapes.
    /// </summary>
    public static string Escape(string text, char quoteChar, bool appendDelimiters)
    {
        char[] buffer;
        int? capacity;
        bool[] escapeFlags;

        // Falls back to a capacity of 16 when GetLengthOrNull gives no value.
        capacity = FormatHelper.GetLengthOrNull(text);
        // Falls back to a capacity of 16 when FormatHelper.GetLengthOrNull gives no value.
        using (System.IO.StringWriter writer = FormatHelper.CreateStringWriter(capacity.HasValue ? capacity.GetValueOrDefault() : 16))
        {
            buffer = null;
            escapeFlags = quoteChar == '"' ? JavaScriptUtils.DoubleQuoteEscapes : JavaScriptUtils.SingleQuoteEscapes;
            JavaScriptUtils.WriteEscaped(writer, text, quoteChar, appendDelimiters, escapeFlags, Newtonsoft.Json.StringEscapeHandling.Default, ref buffer);
            return writer.ToString();
        }
    }
}

internal sealed class CultureHolder
{
    /// <summary>
    /// Set once in the static constructor to CultureInfo.InvariantCulture.
    /// </summary>
    public static readonly System.Globalization.CultureInfo Invariant;

    static CultureHolder()
    {
        Invariant = System.Globalization.CultureInfo.InvariantCulture;
    }
}

/// <summary>
/// Nothing here keeps depth consistent with the parent chain; callers set both values through the
/// setters.
/// </summary>
internal abstract class DynamicNode
{
    private DynamicNode parent;
    private int depth;
    /// <summary>
    /// Each subclass supplies its own BsonType.
    /// </summary>
    public abstract BsonType GetMetaObject();

    public DynamicNode GetParent()
    {
        DynamicNode node = this;

        DynamicNode result;

        result = node.parent;
        return result;
    }
    public void SetParent(DynamicNode value)
    {
        this.parent = value;
    }
    public int GetDepth()
    {
        DynamicNode node = this;

        int result;

        result = node.depth;
        return result;
    }
    public void SetDepth(int value)
    {
        this.depth = value;
    }
}


internal sealed class SetMemberBinderWrapper : System.Dynamic.SetMemberBinder
{
    private readonly System.Dynamic.SetMemberBinder innerBinder;
    /// <summary>
    /// Copies the inner binder's Name and IgnoreCase so the wrapper matches the same member.
    /// </summary>
    public SetMemberBinderWrapper(System.Dynamic.SetMemberBinder binder)
        : base(binder.Name, binder.IgnoreCase)
    {
        this.innerBinder = binder;
    }
    /// <summary>
    /// Ignores errorSuggestion and binds through the inner binder. The bound expression then goes
    /// through ExpressionRewriter.Visit, and the inner restrictions are kept unchanged.
    /// </summary>
    public override System.Dynamic.DynamicMetaObject FallbackSetMember(System.Dynamic.DynamicMetaObject target, System.Dynamic.DynamicMetaObject value, System.Dynamic.DynamicMetaObject errorSuggestion)
    {
        System.Dynamic.DynamicMetaObject bound;

        bound = innerBinder.Bind(target, new System.Dynamic.DynamicMetaObject[] { value });
        return new System.Dynamic.DynamicMetaObject(new ExpressionRewriter().Visit(bound.Expression), bound.Restrictions);
    }
}

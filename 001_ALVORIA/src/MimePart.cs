/*
 * Holds a boundary string and a header dictionary and renders them as multipart text in ToString.
 * Each dictionary entry becomes one part whose block embeds the entry's value. Parts are separated
 * by boundary lines, and the text ends with a closing boundary marker.
 */
using System.Text;


internal sealed class MimePart {
    private string boundary;
    private System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>();
    public MimePart(string boundary) {
        SetBoundary(boundary);
    }
    /// <summary>
    /// Entries are copied, so later changes to the passed dictionary don't reach this part; a null
    /// dictionary fails at the foreach.
    /// </summary>
    public MimePart(string boundary, System.Collections.Generic.Dictionary<string, string> headers) {
        SetBoundary(boundary);
        foreach (System.Collections.Generic.KeyValuePair<string, string> header in headers) {
            this.headers.Add(header.Key, header.Value);
        }
    }
    public string GetBoundary() {
        return boundary;
    }
    public void SetBoundary(string boundary) {
        this.boundary = boundary;
    }
    /// <summary>
    /// Overwrites an existing key instead of throwing as Dictionary.Add would on a duplicate.
    /// </summary>
    public void SetHeader(string key, string value) {
        if (headers.ContainsKey(key)) {
            headers[key] = value;
        } else {
            headers.Add(key, value);
        }
    }
    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.AppendLine(ResourceLookup.GetString(-1282668563) + GetBoundary());
        builder.AppendLine();
        // The opening boundary is already written, so separators go only before the second and
        // later parts; with no headers the output is just the opening boundary, blank lines and
        // the closing marker.
        bool first = true;
        foreach (System.Collections.Generic.KeyValuePair<string, string> header in headers) {
            if (!first) {
                builder.AppendLine(ResourceLookup.GetString(-1282668563) + GetBoundary());
            }
            first = false;
            builder.AppendLine(ResourceLookup.GetString(-1282877008));
            builder.AppendLine(ResourceLookup.GetString(-1282877035));
            builder.AppendLine();
            builder.AppendLine(ResourceLookup.GetString(-1282877315) + header.Value);
            builder.AppendLine(ResourceLookup.GetString(-1282877368));
            builder.AppendLine(ResourceLookup.GetString(-1282877397));
            builder.AppendLine();
        }
        builder.AppendLine();
        builder.AppendLine(ResourceLookup.GetString(-1282668563) + GetBoundary() + ResourceLookup.GetString(-1282668563));
        return builder.ToString();
    }
}

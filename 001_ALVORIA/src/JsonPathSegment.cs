/*
 * Represents one level of a JSON path, either an object property or an array or constructor index,
 * and joins a sequence of levels into a path string. For example, an object segment "items", an
 * array segment with index 2 and an object segment "name" build items[2].name. FormatErrorMessage
 * appends such a path to an error message, and also the line and position when they are known,
 * using format text read from ResourceLookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;

internal struct JsonPathSegment
{
    #region Fields

    internal JsonTokenKind containerType;
    internal int index;
    internal string propertyName;
    internal bool isContainer;

    #endregion Fields

    #region Constructors

    public JsonPathSegment(JsonTokenKind containerType)
    {
        this.containerType = containerType;
        isContainer = IsIndexedType(containerType);
        // Index starts at -1 and the property name at null; AppendTo writes them exactly as they
        // are stored.
        index = -1;
        propertyName = null;
    }

    #endregion Constructors

    #region Methods

    internal void AppendTo(StringBuilder builder)
    {
        switch (containerType)
        {
            case JsonTokenKind.Object:
                // A dot is written only when something precedes the property, so a path never
                // starts with a dot.
                if (builder.Length > 0)
                    builder.Append('.');
                builder.Append(propertyName);
                break;

            // Segments of any other container kind add nothing to the path.
            case JsonTokenKind.Array:
            case JsonTokenKind.Constructor:
                builder.Append('[');
                builder.Append(index);
                builder.Append(']');
                break;
        }
    }

    internal static bool IsIndexedType(JsonTokenKind containerType)
    {
        return containerType == JsonTokenKind.Array || containerType == JsonTokenKind.Constructor;
    }

    internal static string BuildPath(IEnumerable<JsonPathSegment> segments)
    {
        var builder = new StringBuilder();
        foreach (JsonPathSegment segment in segments)
        {
            segment.AppendTo(builder);
        }

        return builder.ToString();
    }

    internal static string FormatErrorMessage(IJsonLineInfo lineInfo, string path, string message)
    {
        // A message that already ends in a newline is left as is; any other message is trimmed and
        // given closing text before the path is added.
        if (!message.EndsWith(Environment.NewLine))
        {
            message = message.Trim();

            if (!message.EndsWith(ResourceLookup.ars(-1282627813)))
                message += ResourceLookup.ars(-1282627813);

            message += ResourceLookup.ars(-1282668594);
        }

        message += FormatHelper.FormatWith(ResourceLookup.ars(-1282627613), CultureInfo.InvariantCulture, path);

        // Position details are added only when lineInfo is non-null and reports that it has line
        // info.
        if (lineInfo != null && lineInfo.HasLineInfo())
        {
            message += FormatHelper.FormatWith(ResourceLookup.ars(-1282627600), CultureInfo.InvariantCulture, lineInfo.LineNumber, lineInfo.LinePosition);
        }

        message += ResourceLookup.ars(-1282627813);

        return message;
    }

    #endregion Methods
}

/*
 * Holds a value as string-typed serialized content, plus an enabled flag set by the constructor
 * and an integer limit that stays zero until set.
 */
using System;

internal sealed class ConfigValue : SerializedContent
{
    private int limit;
    private bool enabled;

    public ConfigValue(object value, bool enabled)
        : base(value, BsonType.String)
    {
        Enabled(enabled);
    }

    public int Limit()
    {
        return limit;
    }

    public void Limit(int value)
    {
        limit = value;
    }

    public bool Enabled()
    {
        return enabled;
    }

    public void Enabled(bool value)
    {
        enabled = value;
    }
}

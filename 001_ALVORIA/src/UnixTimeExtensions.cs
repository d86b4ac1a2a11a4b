/*
 * Converts between DateTime and Unix-epoch seconds, and builds a time relative to now.
 */
using System;


internal static class UnixTimeExtensions {
    public static System.DateTime ToDateTimeFromNow(this System.TimeSpan span) {
        return new System.DateTime((System.DateTime.Now + span).Ticks);
    }
    public static System.DateTime ToLocalDateTime(this long seconds) {
        // The epoch has Kind Unspecified, which ToLocalTime treats as UTC before shifting to local
        // time.
        System.DateTime result = new System.DateTime(1970, 1, 1);
        result = result.AddSeconds((double)seconds);
        return result.ToLocalTime();
    }
    public static long ToUnixSeconds(this System.DateTime value) {
        return (long)(value - new System.DateTime(1970, 1, 1)).TotalSeconds;
    }
}

namespace PerfectLinq
{
    /// <summary>
    /// Separators handed to the ToCSV extensions.
    /// </summary>
    public static class Delimiter
    {
        public const string Comma = ",";
    }
}

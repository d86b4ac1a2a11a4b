namespace ALVORIA.MSGraphAPI.Properties
{
    /// <summary>
    /// The texts the team member cache reports through its message sink.
    /// </summary>
    internal static class Resources
    {
        internal static string StrDirectoryUpdated => "The directory membership was updated on";
        internal static string StrDirectoryNotUpdated => "The directory membership could not be updated.";
        internal static string StrCacheExpiredMessage => "The cached membership has expired.";
    }
}

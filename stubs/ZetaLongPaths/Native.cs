// Stand-in for ZetaLongPaths (not served on NuGet): the native enums the template library passes to
// ZlpFileInfo.CreateHandle, valued so that they map onto System.IO.
namespace ZetaLongPaths.Native
{
    public enum CreationDisposition
    {
        // Same value as System.IO.FileMode.Open.
        OpenExisting = 3,
    }

    [System.Flags]
    public enum FileAccess : uint
    {
        GenericRead = 0x80000000,
    }

    [System.Flags]
    public enum FileShare
    {
        // Same values as System.IO.FileShare.
        None = 0,
        Read = 1,
    }
}

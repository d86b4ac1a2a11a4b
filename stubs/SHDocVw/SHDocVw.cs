// Stand-in for the SHDocVw COM interop (Internet Explorer automation; Windows COM, not served on
// NuGet): the members the code calls. Nothing here starts a browser.
namespace SHDocVw
{
    public interface InternetExplorer
    {
        string LocationURL { get; }
        bool Visible { get; set; }
        void Navigate(string URL);
        void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }
}

// Stand-in for the mshtml COM interop (the Internet Explorer document model; Windows COM, not
// served on NuGet): the members the code calls.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLSelectionObject selection { get; }
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string text { get; }
    }
}

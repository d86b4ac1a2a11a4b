using System.Windows.Forms;

/// <summary>
/// An item of an AlternatingItemPanel: it hears the values its siblings broadcast through the
/// panel, as a plain value, as a named value to set, or as a named value to clear.
/// </summary>
public abstract class PanelItem : UserControl
{
    public abstract void ReceiveBroadcast(object value);

    public abstract void ReceiveBroadcast(string name, object value);

    public abstract void ReceiveClear(string name, object value);
}

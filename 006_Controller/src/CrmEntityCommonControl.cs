using System.Windows.Forms;

/// <summary>
/// A control that edits one value of a CRM entity: it gives and takes its value and the items it
/// chooses from.
/// </summary>
public abstract class CrmEntityCommonControl : UserControl
{
    public abstract object GetValue();

    public abstract void SetValue(object value);

    public abstract void AddItem(string key, object value);

    public abstract void RemoveItem(string key, object value);
}

namespace CrmDataProvider.UserControls
{
    /// <summary>
    /// Called when a change-aware control's value changes, with the old and the new value.
    /// </summary>
    public delegate void ControlChanged(object sender, object oldValue, object newValue);

    /// <summary>
    /// A control that reports the changes of its value through OnControlChanged.
    /// </summary>
    public interface IChangeAwareControl
    {
        event ControlChanged OnControlChanged;
    }
}

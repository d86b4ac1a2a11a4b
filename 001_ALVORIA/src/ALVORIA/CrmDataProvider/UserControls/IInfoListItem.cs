using System;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// An entry of InfoListItemContainer (InfoListItem, InfoListItem2013): its tag, its check box and
    /// the event raised when the user changes the check.
    /// </summary>
    public interface IInfoListItem
    {
        object Tag { get; set; }
        bool IsChecked { get; set; }
        event EventHandler OnCheckedChanged;
    }
}

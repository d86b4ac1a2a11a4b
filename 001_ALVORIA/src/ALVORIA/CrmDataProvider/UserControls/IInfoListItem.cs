using System;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// An entry of an InfoListItemContainer: a control with a check box whose changes the container
    /// relays.
    /// </summary>
    public interface IInfoListItem
    {
        event EventHandler OnCheckedChanged;

        bool IsChecked { get; set; }

        object Tag { get; set; }
    }
}

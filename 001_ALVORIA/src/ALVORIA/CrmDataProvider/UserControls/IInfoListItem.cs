using System;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// An item of an InfoListItemContainer: it can be checked, tells when that changes, and
    /// carries a value.
    /// </summary>
    public interface IInfoListItem
    {
        event EventHandler OnCheckedChanged;
        bool IsChecked { get; set; }
        object Tag { get; set; }
    }
}

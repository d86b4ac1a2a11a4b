/*
 * Exposes an OnControlClicked event of the ListMenuItem.ClickEvent type.
 */
namespace ALVORIA.CrmDataProvider.ListMenuControl.Interfaces
{
    public interface IClickable
    {
        event ListMenuItem.ClickEvent OnControlClicked;
    }
}

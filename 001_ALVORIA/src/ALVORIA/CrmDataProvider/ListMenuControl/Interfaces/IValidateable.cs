/*
 * Exposes an OnValidateControl event of the ListMenuItem.ValidateEvent type.
 */
namespace ALVORIA.CrmDataProvider.ListMenuControl.Interfaces
{
    public interface IValidateable
    {
        event ListMenuItem.ValidateEvent OnValidateControl;
    }
}

/*
 * Input tray option that adds a custom_label_id to SimpleOption, which is read and written only
 * through this class's private methods.
 */
namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class InputTrayUnit : SimpleOption
    {
        long custom_label_id;
        private long GetCustom_label_id()
        {
            return this.custom_label_id;
        }
        private void SetCustom_label_id(long value)
        {
            this.custom_label_id = value;
        }
    }
}

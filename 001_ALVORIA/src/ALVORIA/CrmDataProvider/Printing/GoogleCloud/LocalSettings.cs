/*
 * Holds the current object of a printer's local_settings entry in the printer JSON.
 */
namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class LocalSettings
    {
        Current _current;
        public Current current {
            get
            {
                return this._current;
            }
            set
            {
                this._current = value;
            }
        }
    }
}

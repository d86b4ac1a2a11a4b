/*
 * Holds one Deferred9 value, exposed through __deferred with no checks.
 */
namespace NORVIRA
{
    public class Folder
    {
        private Deferred9 deferredField;

        public Deferred9 __deferred
        {
            get { return this.deferredField; }
            set { this.deferredField = value; }
        }
    }
}

/*
 * Holds a single Deferred5 value, read and written unchecked through __deferred.
 */
namespace NORVIRA
{
    public class ModifiedBy
    {
        private Deferred5 deferredField;

        public Deferred5 __deferred
        {
            get { return this.deferredField; }
            set { this.deferredField = value; }
        }
    }
}

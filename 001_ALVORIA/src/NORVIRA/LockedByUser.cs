/*
 * Holds a single Deferred4 value, read and written unchecked through __deferred.
 */
namespace NORVIRA{
    public class LockedByUser
    {
        private Deferred4 deferredField;

        public Deferred4 __deferred
        {
            get { return this.deferredField; }
            set { this.deferredField = value; }
        }
    }
}

/*
 * Holds a single Deferred3 value, read and written unchecked through __deferred.
 */
namespace NORVIRA
{
   public class ListItemAllFields
    {
        private Deferred3 deferredField;

        public Deferred3 __deferred
        {
            get { return this.deferredField; }
            set { this.deferredField = value; }
        }
    }
}

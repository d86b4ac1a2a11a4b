/*
 * Plain holder for one Deferred value, read and written through __deferred without checks.
 */
namespace NORVIRA
{
    public class FirstUniqueAncestorSecurableObject
    {
        private Deferred deferredField;

        public Deferred __deferred
        {
            get { return this.deferredField; }
            set { this.deferredField = value; }
        }
    }
}

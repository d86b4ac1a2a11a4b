/*
 * Carries one string, type, that stays null until set.
 */
namespace NORVIRA
{
    public class Metadata2
    {
        private string typeField;

        public string type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }
    }
}

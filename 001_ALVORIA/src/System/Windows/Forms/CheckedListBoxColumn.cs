/*
 * Defines a grid column whose CellTemplate setter refuses templates that are not
 * CheckedListBoxCell instances.
 */
namespace System.Windows.Forms
{
    public class CheckedListBoxColumn : DataGridViewColumn
    {
        private CheckedListBox.CheckedItemCollection privCheckedItems;
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }

            set
            {
                // Ensure that the cell used for the template is a CheckedListBoxCell.
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(CheckedListBoxCell)))
                {
                    // Reached when the value's runtime type is neither CheckedListBoxCell nor a
                    // base of it, so a class derived from CheckedListBoxCell also throws here;
                    // null skips the check and is stored.
                    throw new InvalidCastException("Must be a CheckedListBoxCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}

/*
 * Shows a CheckedListBox inside a DataGridView cell. Each cell builds one list box the first time
 * ListBox is read and keeps it. Paint draws a picture of that list box into the cell. A click
 * starts editing, and then InitializeEditingControl copies the list box's items, checked states,
 * size and colours into the grid's editing control, leaving the cell's own list box in that
 * control's Tag. Value and formatted value are typed as ICollection, and a null value formats as
 * an empty list.
 */
namespace System.Windows.Forms
{
    public class CheckedListBoxCell : DataGridViewCell
    {
        private CheckedListBox privListBox;

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The cell's list box is passed to the base in place of initialFormattedValue, which
            // this method does not otherwise use.
            base.InitializeEditingControl(rowIndex, this.ListBox, dataGridViewCellStyle);
            // EditType makes the grid supply this control type; if the cast still yielded null,
            // UpdateListBoxItems would throw on its first line.
            CheckedListBoxColumnEditingControl control = this.DataGridView.EditingControl as CheckedListBoxColumnEditingControl;

            this.UpdateListBoxItems(control, this.ListBox);
        }

        /// <summary>
        /// Clears pListBox, sizes it to the column width and row height, and colours it by row
        /// parity. It then copies the items before the checked states, because SetItemChecked
        /// indexes the items that were just added in source order.
        /// </summary>
        private void UpdateListBoxItems(CheckedListBox pListBox, CheckedListBox nListBox)
        {
            //Clear the items
            pListBox.Items.Clear();
            pListBox.Width = OwningColumn.Width;
            pListBox.Height = this.DataGridView.Rows[RowIndex].Height;
            // Row 4 gives 4 % 2 == 0 and takes RowsDefaultCellStyle, while row 5 takes
            // AlternatingRowsDefaultCellStyle.
            if (RowIndex % 2 == 0)
            {
                pListBox.BackColor = this.DataGridView.RowsDefaultCellStyle.BackColor;
            }
            else
            {
                pListBox.BackColor = this.DataGridView.AlternatingRowsDefaultCellStyle.BackColor;
            }

            pListBox.BorderStyle = BorderStyle.None;
            pListBox.Font = this.DataGridView.Font;

            //add the new items
            foreach (var item in nListBox.Items)
            {
                pListBox.Items.Add(item);
            }

            //Update checked items
            for (int i = 0; i < nListBox.Items.Count; i++)
            {
                // If the source has only its third item checked, index 2 is set to checked and
                // every other index to unchecked.
                pListBox.SetItemChecked(i, nListBox.CheckedIndices.Contains(i));
            }

            pListBox.Tag = nListBox;
        }

        public override Type EditType
        {
            get
            {
                return typeof(CheckedListBoxColumnEditingControl);
            }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // A null value becomes a new empty List<object>, which matches FormattedValueType; any
            // other value goes through the base formatting.
            if (value != null)
            {
                return base.GetFormattedValue(value, rowIndex, ref cellStyle,
                    valueTypeConverter, formattedValueTypeConverter, context);
            }
            return new System.Collections.Generic.List<object>();
        }

        public override Type FormattedValueType
        {
            get
            {
                return typeof(System.Collections.ICollection);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(System.Collections.ICollection);
            }
        }

        /// <summary>
        /// The first access reads OwningColumn and DataGridView, so it must happen while the cell
        /// belongs to a grid. The width is taken only then, so a later column resize does not reach
        /// this list box.
        /// </summary>
        public CheckedListBox ListBox
        {
            get
            {
                if (privListBox == null)
                {
                    privListBox = new CheckedListBox();
                    privListBox.Width = OwningColumn.Width;
                    if (RowIndex % 2 == 0)
                    {
                        privListBox.BackColor = this.DataGridView.RowsDefaultCellStyle.BackColor;
                    }
                    else
                    {
                        privListBox.BackColor = this.DataGridView.AlternatingRowsDefaultCellStyle.BackColor;
                    }

                    privListBox.Font = this.DataGridView.Font;
                    privListBox.BorderStyle = BorderStyle.None;
                }
                return privListBox;
            }
        }

        /// <summary>
        /// value and formattedValue reach only the base call. What appears is the list box's
        /// current items, drawn over a white fill and the row colour, inside a gridline border.
        /// </summary>
        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {

            //Clears the area of the cell where the check box is going to be drawn
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), cellBounds.X - 1, cellBounds.Y - 1, 1 + cellBounds.Width, 1 + cellBounds.Height);
            System.Drawing.Brush brush = null;

            if (RowIndex % 2 == 0)
            {
                brush = new System.Drawing.SolidBrush(this.DataGridView.RowsDefaultCellStyle.BackColor);
                this.ListBox.BackColor = this.DataGridView.RowsDefaultCellStyle.BackColor;
            }
            else
            {
                brush = new System.Drawing.SolidBrush(this.DataGridView.AlternatingRowsDefaultCellStyle.BackColor);
                this.ListBox.BackColor = this.DataGridView.AlternatingRowsDefaultCellStyle.BackColor;
            }
            //Fill the cell area with the color from the datagridview
            graphics.FillRectangle(brush, cellBounds);

            //Draws the checkboxes to the cell
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(cellBounds.Width, cellBounds.Height);
            // The bitmap has the cell's size, so list box content beyond the cell's width or
            // height is cut off.
            this.ListBox.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height));
            graphics.DrawImage(bitmap, cellBounds.Location);
            bitmap.Dispose();
            

            //Draw the cell border with the datagridview gridline color
            graphics.DrawRectangle(new System.Drawing.Pen(this.DataGridView.GridColor, 1f), cellBounds.X - 1, cellBounds.Y - 1, cellBounds.Width, cellBounds.Height);

        }

        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            // Editing begins before the base handler runs, so a single click opens the editing
            // control; false means the contents are not all selected.
            this.DataGridView.BeginEdit(false);
            base.OnClick(e);
        }
    }
}

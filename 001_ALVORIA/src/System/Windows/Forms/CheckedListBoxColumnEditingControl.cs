namespace System.Windows.Forms
{
    /// <summary>
    /// The editor a CheckedListBoxCell hosts: a CheckedListBox whose Tag is the cell's own list;
    /// checking an item checks it in the cell's list too and marks the cell dirty.
    /// </summary>
    public class CheckedListBoxColumnEditingControl : CheckedListBox, IDataGridViewEditingControl
    {
        public CheckedListBoxColumnEditingControl()
        {
            this.CheckOnClick = true;
            this.ItemCheck += (sender, e) =>
            {
                CheckedListBox source = this.Tag as CheckedListBox;
                if (source != null && e.Index < source.Items.Count)
                    source.SetItemCheckState(e.Index, e.NewValue);
                this.EditingControlValueChanged = true;
                if (this.EditingControlDataGridView != null)
                    this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            };
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get { return this.CheckedItems; }
            set { }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Space:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }
    }
}

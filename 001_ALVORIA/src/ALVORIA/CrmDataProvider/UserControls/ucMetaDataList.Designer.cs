
namespace ALVORIA.CrmDataProvider.UserControls
{
    partial class ucMetaDataList
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucMetaDataList));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            selEntAddButton = new System.Windows.Forms.Button();
            imageList = new System.Windows.Forms.ImageList(components);
            entityComboBox = new System.Windows.Forms.ComboBox();
            _selListItemColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            _selListDelColumn = new System.Windows.Forms.DataGridViewImageColumn();
            toolTip = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.Controls.Add(selEntAddButton, 1, 0);
            tableLayoutPanel1.Controls.Add(entityComboBox, 0, 0);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = dx.ars(-1282684133);
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(172, 67);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // selEntAddButton
            // 
            selEntAddButton.BackColor = System.Drawing.Color.White;
            selEntAddButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            selEntAddButton.ImageIndex = 1;
            selEntAddButton.ImageList = imageList;
            selEntAddButton.Location = new System.Drawing.Point(150, 1);
            selEntAddButton.Margin = new System.Windows.Forms.Padding(1);
            selEntAddButton.Name = dx.ars(-1282874606);
            selEntAddButton.Size = new System.Drawing.Size(21, 21);
            selEntAddButton.TabIndex = 1;
            toolTip.SetToolTip(selEntAddButton, dx.ars(-1282629902));
            selEntAddButton.UseVisualStyleBackColor = false;
            selEntAddButton.Click += new System.EventHandler(SelEntAdd_OnClick);
            // 
            // imageList
            // 
            imageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject(dx.ars(-1282874398));
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, dx.ars(-1282874374));
            imageList.Images.SetKeyName(1, dx.ars(-1282874450));
            // 
            // entityComboBox
            // 
            entityComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            entityComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            entityComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            entityComboBox.FormattingEnabled = true;
            entityComboBox.Location = new System.Drawing.Point(0, 1);
            entityComboBox.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            entityComboBox.Name = dx.ars(-1282874469);
            entityComboBox.Size = new System.Drawing.Size(149, 21);
            entityComboBox.TabIndex = 0;
            entityComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(EntityComboBox1_OnKeyDown);
            // 
            // _selListItemColumn
            // 
            _selListItemColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            _selListItemColumn.DataPropertyName = "DisplayName";
            _selListItemColumn.FillWeight = 179.6954F;
            _selListItemColumn.HeaderText = dx.ars(-1282459000);
            _selListItemColumn.Name = "DisplayName";
            _selListItemColumn.ReadOnly = true;
            _selListItemColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _selListDelColumn
            // 
            _selListDelColumn.FillWeight = 20.30457F;
            _selListDelColumn.HeaderText = string.Empty;
            _selListDelColumn.Image = (System.Drawing.Image)resources.GetObject(dx.ars(-1282874772));
            _selListDelColumn.Name = dx.ars(-1282874814);
            _selListDelColumn.ReadOnly = true;
            _selListDelColumn.ToolTipText = dx.ars(-1282874802);
            // 
            // ucMetaDataList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(tableLayoutPanel1);
            this.Name = dx.ars(-1282874785);
            this.Size = new System.Drawing.Size(172, 67);
            tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        protected System.Windows.Forms.ComboBox entityComboBox;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button selEntAddButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn _selListItemColumn;
        private System.Windows.Forms.DataGridViewImageColumn _selListDelColumn;
    }
}

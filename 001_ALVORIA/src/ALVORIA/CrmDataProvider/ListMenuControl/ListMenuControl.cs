using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.ListMenuControl
{
    /// <summary>
    /// Side menu: a caption strip over a scrolling WorkingArea that holds the ListMenuItems. Items
    /// take the control's colours when added; without MultiSelect, selecting one deselects the others.
    /// </summary>
    [Designer(typeof(Designers.ListMenuControlParentDesigner))]
    public class ListMenuControl : UserControl
    {
        public enum eBorder { None, Left, Top, Right, Bottom }

        private readonly ListMenuHeader header = new ListMenuHeader();
        private readonly ContentContainerControl workingArea = new ContentContainerControl();
        private eBorder border = eBorder.None;
        private Color borderColor = Color.Gray;

        public ListMenuControl()
        {
            workingArea.Name = "WorkingArea";
            header.Dock = DockStyle.Top;
            header.Caption = null;
            Controls.Add(workingArea);
            Controls.Add(header);
            AlignTextWithImage = true;
            PreferredItemSize = 34;
            IndicatorColor = Color.FromArgb(0xD5, 0xE1, 0xF2);
            SelectedColor = Color.FromArgb(0xA3, 0xBD, 0xE3);
            IndicatorTextColor = ForeColor;
            SelectedTextColor = ForeColor;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ContentContainerControl WorkingArea { get { return workingArea; } }

        public bool AlignTextWithImage { get; set; }
        public bool DisableIcons { get; set; }
        public bool FullRowSelect { get; set; }
        public bool MultiSelect { get; set; }
        public bool RequiresValidation { get; set; }
        public bool SelectOnMouseUp { get; set; }
        public int PreferredItemSize { get; set; }
        public Color IndicatorColor { get; set; }
        public Color IndicatorTextColor { get; set; }
        public Color SelectedColor { get; set; }
        public Color SelectedTextColor { get; set; }

        public string Caption
        {
            get { return header.Caption; }
            set { header.Caption = value; }
        }

        public ContentAlignment CaptionAlignment
        {
            get { return header.TextAlign; }
            set { header.TextAlign = value; }
        }

        public Color CaptionBackground
        {
            get { return header.BackGround; }
            set { header.BackGround = value; }
        }

        public Color CaptionForeColor
        {
            get { return header.ForeColor; }
            set { header.ForeColor = value; }
        }

        public eBorder Border
        {
            get { return border; }
            set { border = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        /// <summary>Adds the item below the ones already there.</summary>
        public void AddItem(ListMenuItem item)
        {
            item.Dock = DockStyle.Top;
            item.FullRowSelect = FullRowSelect;
            item.IndicatorColor = IndicatorColor;
            item.IndicatorTextColor = IndicatorTextColor;
            item.SelectedColor = SelectedColor;
            item.SelectedTextColor = SelectedTextColor;
            item.OnControlSelected += Item_OnControlSelected;
            workingArea.Controls.Add(item);
            workingArea.Controls.SetChildIndex(item, 0);
        }

        private void Item_OnControlSelected(Interfaces.ISelectable control)
        {
            if (MultiSelect)
                return;
            foreach (Control c in workingArea.Controls)
            {
                Interfaces.ISelectable other = c as Interfaces.ISelectable;
                if (other != null && other != control)
                    other.IsSelected = false;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            UserControls.CustomBorderPanel.DrawBorder(e.Graphics, ClientRectangle, (int)border, borderColor);
        }
    }
}

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// A button with a drop-down arrow area at its right edge; derived buttons decide what the
    /// arrow opens.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitSectionWidth = 18;

        protected bool showSplit;
        protected bool isMouseEntered;
        protected bool skipNextOpen;
        protected bool isSplitMenuVisible;
        protected Rectangle dropDownRectangle;
        private PushButtonState _state = PushButtonState.Normal;

        /// <summary>Whether the arrow area is shown and handled.</summary>
        [DefaultValue(false)]
        public bool ShowSplit
        {
            get { return showSplit; }
            set
            {
                if (value == showSplit) return;
                showSplit = value;
                Invalidate();
            }
        }

        /// <summary>The menu shown below the button when its arrow area is pressed.</summary>
        public ContextMenu SplitMenu
        {
            get { return _splitMenu; }
            set { _splitMenu = value; ShowSplit = value != null; }
        }
        private ContextMenu _splitMenu;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_splitMenu != null && showSplit && e.Button == MouseButtons.Left && dropDownRectangle.Contains(e.Location))
                _splitMenu.Show(this, new Point(0, Height));
            else
                base.OnMouseDown(e);
        }

        protected PushButtonState State
        {
            get { return _state; }
            set
            {
                if (_state == value) return;
                _state = value;
                Invalidate();
            }
        }

        /// <summary>Returns to the hot or normal look, depending on whether the mouse is over the button.</summary>
        protected void SetButtonDrawState()
        {
            if (!Enabled) State = PushButtonState.Disabled;
            else if (Bounds.Contains(Parent == null ? Point.Empty : Parent.PointToClient(Cursor.Position))) State = PushButtonState.Hot;
            else State = PushButtonState.Normal;
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            isMouseEntered = true;
            if (State != PushButtonState.Pressed) State = PushButtonState.Hot;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            isMouseEntered = false;
            if (State != PushButtonState.Pressed) State = PushButtonState.Normal;
            base.OnMouseLeave(e);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            dropDownRectangle = new Rectangle(ClientRectangle.Right - SplitSectionWidth, 0, SplitSectionWidth, ClientRectangle.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showSplit) return;
            dropDownRectangle = new Rectangle(ClientRectangle.Right - SplitSectionWidth, 0, SplitSectionWidth, ClientRectangle.Height);
            int x = dropDownRectangle.Left + dropDownRectangle.Width / 2, y = dropDownRectangle.Top + dropDownRectangle.Height / 2;
            using (var pen = new Pen(SystemColors.ControlDark))
                e.Graphics.DrawLine(pen, dropDownRectangle.Left, 4, dropDownRectangle.Left, ClientRectangle.Height - 4);
            Point[] arrow = { new Point(x - 3, y - 1), new Point(x + 4, y - 1), new Point(x, y + 3) };
            e.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.ButtonShadow, arrow);
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Button with a drop-down arrow area on its right (the base of SplitButtonForm). It keeps the
    /// pressed/hot state, the arrow rectangle and the mouse-enter flag that the subclass reads.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitSectionWidth = 18;
        private PushButtonState state = PushButtonState.Normal;

        protected bool showSplit;
        protected bool isMouseEntered;
        protected bool skipNextOpen;
        protected bool isSplitMenuVisible;
        protected Rectangle dropDownRectangle;

        [DefaultValue(false)]
        public bool ShowSplit
        {
            get { return showSplit; }
            set
            {
                if (value != showSplit)
                {
                    showSplit = value;
                    Invalidate();
                }
            }
        }

        protected PushButtonState State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    Invalidate();
                }
            }
        }

        protected void SetButtonDrawState()
        {
            if (!Enabled)
                State = PushButtonState.Disabled;
            else if (Bounds.Contains(Parent == null ? Point.Empty : Parent.PointToClient(Cursor.Position)))
                State = PushButtonState.Hot;
            else
                State = Focused ? PushButtonState.Default : PushButtonState.Normal;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            isMouseEntered = true;
            if (state != PushButtonState.Pressed && state != PushButtonState.Disabled)
                State = PushButtonState.Hot;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            isMouseEntered = false;
            if (state != PushButtonState.Pressed && state != PushButtonState.Disabled)
                State = Focused ? PushButtonState.Default : PushButtonState.Normal;
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            SetButtonDrawState();
            base.OnEnabledChanged(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            dropDownRectangle = new Rectangle(Width - SplitSectionWidth, 0, SplitSectionWidth, Height);
            base.OnSizeChanged(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (!showSplit)
                return;
            int x = dropDownRectangle.Left + dropDownRectangle.Width / 2;
            int y = dropDownRectangle.Top + dropDownRectangle.Height / 2;
            using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                pevent.Graphics.FillPolygon(brush, new[] { new Point(x - 3, y - 1), new Point(x + 4, y - 1), new Point(x, y + 3) });
            using (Pen pen = new Pen(SystemColors.ButtonShadow))
                pevent.Graphics.DrawLine(pen, dropDownRectangle.Left, 4, dropDownRectangle.Left, Height - 5);
        }
    }
}

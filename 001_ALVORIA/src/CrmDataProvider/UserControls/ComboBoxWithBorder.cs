using System.Drawing;
using System.Windows.Forms;

namespace CrmDataProvider.UserControls
{
    public class ComboBoxWithBorder : ComboBox
    {
        private Color _borderColor = Color.Black;
        private ButtonBorderStyle _borderStyle = ButtonBorderStyle.Solid;
        private int _borderSize = 1;

        public ComboBoxWithBorder() { }

        private const int WM_PAINT = 0x0F; //15
        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so the native drop-down painting finishes before the
            // border is drawn; drawing earlier would be painted over.
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT)
            {
                var graphics = Graphics.FromHwnd(this.Handle);
                // DrawBorder draws inward from this rectangle's edges, so a width of 3 on a 120x21
                // box covers the outermost 3 pixels on each side.
                var rect = new Rectangle(0, 0, this.Width, this.Height);

                ControlPaint.DrawBorder(graphics, rect,
                    this._borderColor, _borderSize, _borderStyle,
                    this._borderColor, _borderSize, _borderStyle,
                    this._borderColor, _borderSize, _borderStyle,
                    this._borderColor, _borderSize, _borderStyle);
            }
        }

        [System.ComponentModel.Category("Appearance")]
        public System.Drawing.Color BorderColor
        {
            get { return this._borderColor; }
            // Invalidate queues a WM_PAINT, which makes WndProc redraw the border with the new
            // value.
            set { this._borderColor = value; this.Invalidate(); }
        }

        [System.ComponentModel.Category("Appearance")]
        public ButtonBorderStyle BorderStyle
        {
            get { return this._borderStyle; }
            set { this._borderStyle = value; this.Invalidate(); }
        }

        [System.ComponentModel.Category("Appearance")]
        public int BorderWidth
        {
            get { return this._borderSize; }
            set { this._borderSize = value; this.Invalidate(); }
        }
    }
}

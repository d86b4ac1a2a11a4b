using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Panel that draws a one-pixel line on one side; the designer's Padding keeps the children off it.
    /// </summary>
    public class CustomBorderPanel : Panel
    {
        public enum eBorder { None, Left, Top, Right, Bottom }

        private eBorder border = eBorder.None;
        private Color borderColor = Color.Gray;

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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawBorder(e.Graphics, ClientRectangle, (int)border, borderColor);
        }

        /// <summary>side: 1 left, 2 top, 3 right, 4 bottom (the order of this eBorder and ListMenuControl.eBorder); 0 draws nothing.</summary>
        internal static void DrawBorder(System.Drawing.Graphics g, Rectangle r, int side, Color color)
        {
            using (Pen pen = new Pen(color))
            {
                switch (side)
                {
                    case 1: g.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom - 1); break;
                    case 2: g.DrawLine(pen, r.Left, r.Top, r.Right - 1, r.Top); break;
                    case 3: g.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1); break;
                    case 4: g.DrawLine(pen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1); break;
                }
            }
        }
    }
}

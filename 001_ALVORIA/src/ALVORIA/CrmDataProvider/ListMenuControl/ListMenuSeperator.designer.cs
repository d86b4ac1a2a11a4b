namespace ALVORIA.CrmDataProvider.ListMenuControl
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Designers;

    [Designer(typeof(ListMenuItemDesigner))]
    public class ListMenuSeperator : UserControl
    {
        #region Instance Variables (3)

        private System.Drawing.Color color;
        private System.Drawing.Color gradient;

        // required by designer
        private IContainer components;

        #endregion Instance Variables

        #region Constructors (1)

        public ListMenuSeperator()
        {
            this.InitializeComponent();
            this.Color = System.Drawing.Color.DarkGray;
            this.Gradient = System.Drawing.Color.LightGray;
            this.TabStop = false;
        }

        #endregion Constructors

        #region Properties (2)

        public Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                this.color = value;
            }
        }

        public Color Gradient
        {
            get
            {
                return this.gradient;
            }

            set
            {
                this.gradient = value;
            }
        }

        #endregion Properties

        #region Methods (3)

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var focusPen = new SolidBrush(this.Color);
            var gradientPen = new SolidBrush(this.Gradient);
            int seperatorPadding = 3;
            if (this.Width > 6)
            {
                g.DrawLine(new Pen(focusPen), new Point(seperatorPadding, 2), new Point(this.Width - seperatorPadding, 2));
                g.DrawLine(new Pen(gradientPen), new Point(seperatorPadding, 3), new Point(this.Width - seperatorPadding, 3));
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // ListMenuSeperator
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = dx.ars(-1282848863);
            this.Size = new System.Drawing.Size(726, 4);
            this.ResumeLayout(false);
        }

        #endregion Methods
    }
}

using System;
using System.Drawing;

namespace System.Windows.Forms
{

    /// <summary>
    /// A specialized TextBox that supports the concept of
    /// a watermark (ghosted text in the control area)
    /// </summary>
    public class WaterMarkTextBox : TextBox
    {
        #region Declarations
        private Font textFont;
        private Color waterMarkColor = Color.LightGray;
        private string waterMarkText = string.Empty;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public WaterMarkTextBox()
        {
            //Set up events to trap various actions
            this.TextChanged += new System.EventHandler(OnTextOrFocusChanged);
            // LostFocus shares the text handler, so the watermark state is checked again when
            // focus leaves.
            this.LostFocus += new System.EventHandler(OnTextOrFocusChanged);
            this.FontChanged += new System.EventHandler(OnFontChanged);
        }

        #region Public Properties
        /// <summary>
        /// Controls the color of the watermark text
        /// </summary>
        public System.Drawing.Color WaterMarkColor
        {
            get { return waterMarkColor; }
            set
            {
                // Repaints only on a real change, so no extra flicker.
                if (waterMarkColor != value)
                {
                    waterMarkColor = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text that will appear as a watermark when the 
        /// control doesn't have the focus
        /// </summary>
        public string WaterMarkText
        {
            get { return waterMarkText; }
            set
            {
                if (waterMarkText != value)
                {
                    waterMarkText = value;
                    this.Refresh();
                }
            }
        }
        #endregion

        #region Disposing stuff
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Make sure we unsubscribe from events
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The handlers are detached here, then base.Dispose releases the control resources.
            if (disposing)
            {
                this.TextChanged -= new System.EventHandler(OnTextOrFocusChanged);
                this.LostFocus -= new System.EventHandler(OnTextOrFocusChanged);
                this.FontChanged -= new System.EventHandler(OnFontChanged);
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Events of importance to this control
        /// <summary>
        /// Called by the base class when the control is "shown" (made visible)
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            //Make sure things are initialized
            OnTextOrFocusChanged(null, null);
        }

        /// <summary>
        /// Draw our control
        /// </summary>
        /// <param name="args"></param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
        {
            //since we set the 'UserPaint' style before we might lose
            //the original font - so keep a copy
            Font font = new Font(
                this.Font.FontFamily,
                this.Font.Size,
                this.Font.Style,
                this.Font.Unit);

            //Use a brush to send the watermark to the control
            SolidBrush brush = new SolidBrush(this.WaterMarkColor);

            //draw the text
            args.Graphics.DrawString(
                string.IsNullOrEmpty(this.WaterMarkText) ? this.Text : this.WaterMarkText,
                font, brush, new PointF(0.0F, 0.0F));
            font.Dispose();
            brush.Dispose();

            //let others handle as well
            base.OnPaint(args);
        }

        /// <summary>
        /// Check changes and control runtime formatting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="evArgs"></param>
        private void OnTextOrFocusChanged(object sender, System.EventArgs evArgs)
        {
            // Empty text: the current font is saved and the control switches to its own painting,
            // so the watermark can be drawn.
            if (this.Text.Length <= 0)
            {
                textFont = new Font(this.Font.FontFamily,
                    this.Font.Size,
                    this.Font.Style,
                    this.Font.Unit);

                //Set the 'UserPaint' so that the control will not draw any text
                //and we can play with fonts
                this.SetStyle(ControlStyles.UserPaint, true);

                this.Refresh();
            }
            else
            {
                //Let the control handle all painting
                this.SetStyle(ControlStyles.UserPaint, false);

                //Did we modify fonts (check first just to be safe)
                if (textFont != null)
                    this.Font = new Font(
                        textFont.FontFamily,
                        textFont.Size,
                        textFont.Style,
                        textFont.Unit);
            }
        }

        private void OnFontChanged(object sender, EventArgs args)
        {
            //Check to see if we need to monitor font changes
            if (!string.IsNullOrEmpty(this.WaterMarkText))
            {
                textFont = new Font(
                    this.Font.FontFamily,
                    this.Font.Size,
                    this.Font.Style,
                    this.Font.Unit);

                this.Refresh();
            }
        }
        #endregion

    }
}

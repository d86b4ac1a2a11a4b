using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Label that restores its height from the last rescale whenever it is resized at run time.
    /// </summary>
    public class LabelDPI : Label
    {
        #region Attributes

        private SizeF scaleFactor;
        private int originalHeight;
        private bool useSpecialDPIFix;

        #endregion

        #region Constructors/Destructors

        public LabelDPI()
        {
            this.UseSpecialDPIFix = true; // Needed by default
        }

        #endregion

        #region Properties

        public bool UseSpecialDPIFix
        {
            get { return this.useSpecialDPIFix; }
            set { this.useSpecialDPIFix = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Records the height right after a new scale factor is applied, so that later size changes
        /// can go back to it.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Perform default scale operations first
            base.ScaleControl(factor, specified);

            // Check if the scale factor changed...if so, store the height for use in OnSizeChanged
            if (this.scaleFactor != factor)
                this.originalHeight = this.Height;

            // Store the scale factor last
            this.scaleFactor = factor;
        }
        /// <summary>
        /// Skipped in the designer so that design-time resizing is not undone.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            // Perform default size change operations first
            base.OnSizeChanged(e);

            if (!this.DesignMode)
            {
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                {                  
                    // A zero factor means no scaling has happened yet, and a zero height means
                    // none was recorded; in either case no height is forced.
                    if (this.UseSpecialDPIFix && this.scaleFactor.Height != 0 && this.originalHeight > 0)
                        this.Height = this.originalHeight;
                }
            }
        }

        #endregion
    }
}

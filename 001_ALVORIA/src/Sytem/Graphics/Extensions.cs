namespace Sytem.Graphics
{
    #region Using Directives

    using System.Drawing;

    #endregion Using Directives

    /// <summary>
    /// Image helpers that draw one image over another on a new bitmap, leaving both inputs
    /// unchanged.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        ///     Overlaps two image
        /// </summary>
        /// <param name="imageBackground">
        ///     The background image
        /// </param>
        /// <param name="superImpose">
        ///     The image to be drawn on top of the background image
        /// </param>
        /// <returns>
        ///     An instance of Image class.
        /// </returns>
        public static Image OverlayWith(this Image imageBackground , Image superImpose)
        {
            // Same as the overload below, with the overlay placed at the top-left corner.
            return (imageBackground.OverlayWith(superImpose , new Point(0 , 0)));
        }

        /// <summary>
        ///     Overlaps two image specifying position of superimposed image
        /// </summary>
        /// <param name="imageBackground">
        ///     The background image
        /// </param>
        /// <param name="superImpose">
        ///     The image to be drawn on top of the background image.
        /// </param>
        /// <param name="overlayPosition">
        ///     The position of the superimposed image relative to the
        ///     background image.
        /// </param>
        /// <returns>An instance of Image class.</returns>
        public static Image OverlayWith(this Image imageBackground , Image superImpose , Point overlayPosition)
        {
            // The result has the background's size; overlay parts outside it are clipped. The
            // caller owns the new image and must dispose it.
            Image newImage = new Bitmap(imageBackground.Width , imageBackground.Height);

            using (Graphics graphics = Graphics.FromImage(newImage))
            {
                graphics.DrawImage(imageBackground , new Point(0 , 0));
                graphics.DrawImage(superImpose , overlayPosition);
            }

            return (newImage);
        }
    }
}

#region Using Directives

using System;

#endregion Using Directives

namespace System.Windows.Forms
{
    public static class Extensions
    {
        /// <summary>
        ///     Retrieves the text value of a control (if it contains text) with
        ///     the leading and trailing white spaces removed.
        /// <para/>
        ///     Before calling this method make sure of the existence of the
        ///     control. If the given control does not contains any text as
        ///     null will be returned.
        /// </summary>
        /// <param name="inControl">
        ///     The control whose 'Text' value should be retrieved.
        /// </param>
        public static String TextTrimmed(this TextBox inControl)
        {
            // A null control or null Text gives null, not an empty string.
            if (inControl == null || inControl.Text == null)
                return (null);
            else
                return (inControl.Text.Trim());
        }

        /// <summary>
        /// detects if the label text will be truncated
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public static bool IsShowingEllipsis(this Label label)
        {
            // Without AutoEllipsis the label never shows an ellipsis, so the answer is false
            // whatever the width.
            if (!label.AutoEllipsis)
                return false;

            // True when the text needs more width than the label has.
            return label.PreferredWidth > label.Width;
        }
    }
}

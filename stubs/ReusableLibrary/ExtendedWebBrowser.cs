// Stand-in for ReusableLibrary.Controls.ExtendedWebBrowser (outside control library, not served on
// NuGet): the WinForms WebBrowser with a Closing event, raised when the page's window closes.
using System;
using System.Windows.Forms;

namespace ReusableLibrary.Controls
{
    public class ExtendedWebBrowser : WebBrowser
    {
        private const int WM_PARENTNOTIFY = 0x0210;
        private const int WM_DESTROY = 0x0002;

        public event EventHandler Closing;

        /// <summary>No address means the blank page (Mono's WebBrowser fails on null).</summary>
        public new Uri Url
        {
            get { return base.Url; }
            set { base.Url = value ?? new Uri("about:blank"); }
        }

        protected override void WndProc(ref Message m)
        {
            // The page's window.close() destroys the browser's child window, announced to its parent.
            if (m.Msg == WM_PARENTNOTIFY && (m.WParam.ToInt32() & 0xFFFF) == WM_DESTROY)
                Closing?.Invoke(this, EventArgs.Empty);
            base.WndProc(ref m);
        }
    }
}

using System;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.ADFS
{
    /// <summary>
    /// Shows the identity server's answer to a sign-in request: a browser window opened on the
    /// request URL.
    /// </summary>
    internal class ADFSBrowserResponse : Form
    {
        private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };

        public ADFSBrowserResponse(string requestUrl)
        {
            Text = requestUrl;
            Width = 800;
            Height = 600;
            Controls.Add(browser);
            browser.Navigate(new Uri(requestUrl));
        }

        public Uri Url { get { return browser.Url; } }
    }
}

using System;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// The proxy page of the login dialog: whether a web proxy is used, its address (or the PAC
    /// script address), and how to sign in at it.
    /// </summary>
    public class ucProxyConfiguration : UserControl
    {
        private readonly CheckBox chkUseProxy = new CheckBox { Text = "Use a web proxy", AutoSize = true };
        private readonly CheckBox chkDisableDefaultProxy = new CheckBox { Text = "No default proxy", AutoSize = true };
        private readonly Label lblUrl = new Label { Text = "Proxy address", AutoSize = true };
        private readonly TextBox txtUrl = new TextBox();
        private readonly CheckBox chkPac = new CheckBox { Text = "Address is a PAC script", AutoSize = true };
        private readonly CheckBox chkIntegrated = new CheckBox { Text = "Sign in as the current Windows user", AutoSize = true };
        private readonly Label lblUser = new Label { Text = "User name", AutoSize = true };
        private readonly TextBox txtUser = new TextBox();
        private readonly Label lblPassword = new Label { Text = "Password", AutoSize = true };
        private readonly TextBox txtPassword = new TextBox { UseSystemPasswordChar = true };
        private readonly Label lblDomain = new Label { Text = "Domain", AutoSize = true };
        private readonly TextBox txtDomain = new TextBox();
        private bool loading;

        public ucProxyConfiguration()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.Controls.Add(chkUseProxy, 0, 0);
            layout.Controls.Add(chkDisableDefaultProxy, 1, 0);
            layout.Controls.Add(lblUrl, 0, 1);
            layout.Controls.Add(txtUrl, 1, 1);
            layout.Controls.Add(chkPac, 1, 2);
            layout.Controls.Add(chkIntegrated, 1, 3);
            layout.Controls.Add(lblUser, 0, 4);
            layout.Controls.Add(txtUser, 1, 4);
            layout.Controls.Add(lblPassword, 0, 5);
            layout.Controls.Add(txtPassword, 1, 5);
            layout.Controls.Add(lblDomain, 0, 6);
            layout.Controls.Add(txtDomain, 1, 6);
            foreach (TextBox box in new[] { txtUrl, txtUser, txtPassword, txtDomain })
            {
                box.Dock = DockStyle.Fill;
                box.TextChanged += OnChanged;
            }
            foreach (CheckBox box in new[] { chkUseProxy, chkDisableDefaultProxy, chkPac, chkIntegrated })
                box.CheckedChanged += OnChanged;
            Controls.Add(layout);
        }

        /// <summary>True once the user changed a value since Initialize.</summary>
        public bool HasChanged { get; private set; }

        private void OnChanged(object sender, EventArgs e)
        {
            if (!loading)
                HasChanged = true;
            txtUser.Enabled = txtPassword.Enabled = txtDomain.Enabled = !chkIntegrated.Checked;
        }

        /// <summary>Shows the proxy settings of the profile (none for a new one).</summary>
        public void Initialize(InitParameters inIP)
        {
            loading = true;
            try
            {
                chkUseProxy.Checked = inIP != null && inIP.UseWebProxy;
                chkDisableDefaultProxy.Checked = inIP != null && inIP.DisableDefaultProxy;
                txtUrl.Text = inIP?.ProxyURL ?? string.Empty;
                chkPac.Checked = inIP != null && inIP.ProxyWPAC;
                chkIntegrated.Checked = inIP != null && inIP.ProxyIntegratedSecurity;
                txtUser.Text = inIP?.ProxyUserName ?? string.Empty;
                txtPassword.Text = inIP == null ? string.Empty : inIP.ProxyUserPassword.bkb();
                txtDomain.Text = inIP?.ProxyUserDomain ?? string.Empty;
                HasChanged = false;
            }
            finally
            {
                loading = false;
            }
        }

        /// <summary>Puts the proxy settings shown into the parameters and returns them.</summary>
        public InitParameters PopulateInitParameters(InitParameters inIP)
        {
            inIP.UseWebProxy = chkUseProxy.Checked;
            inIP.DisableDefaultProxy = chkDisableDefaultProxy.Checked;
            inIP.ProxyURL = txtUrl.Text.Trim();
            inIP.ProxyWPAC = chkPac.Checked;
            inIP.ProxyIntegratedSecurity = chkIntegrated.Checked;
            inIP.ProxyUserName = txtUser.Text.Trim();
            inIP.ProxyUserPassword = txtPassword.Text;
            inIP.ProxyUserDomain = txtDomain.Text.Trim();
            return inIP;
        }
    }
}

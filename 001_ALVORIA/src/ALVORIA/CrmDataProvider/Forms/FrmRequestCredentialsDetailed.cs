using System;
using System.Drawing;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.WebService;

namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// Asks the user again for the CRM credentials after a sign-in failed: user name (DOMAIN\user
    /// or user@domain) and password, under the message that tells why.
    /// </summary>
    public class FrmRequestCredentialsDetailed : Form
    {
        private readonly Label _lblMessage = new Label();
        private readonly Label _lblUserName = new Label();
        private readonly TextBox _txtUserName = new TextBox();
        private readonly Label _lblPassword = new Label();
        private readonly TextBox _txtPassword = new TextBox();
        private readonly Button _btnOk = new Button();
        private readonly Button _btnCancel = new Button();

        private FrmRequestCredentialsDetailed(InitParameters inIP, string inMessage, string inUserName, string inPassword)
        {
            Text = inIP == null || string.IsNullOrEmpty(inIP.CrmServerName) ? "CRM" : inIP.CrmServerName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 150);

            _lblMessage.SetBounds(12, 9, 336, 36);
            _lblMessage.Text = inMessage;
            _lblUserName.SetBounds(12, 52, 90, 20);
            _lblUserName.Text = "User name";
            _txtUserName.SetBounds(108, 50, 240, 20);
            _txtUserName.Text = inUserName;
            _lblPassword.SetBounds(12, 80, 90, 20);
            _lblPassword.Text = "Password";
            _txtPassword.SetBounds(108, 78, 240, 20);
            _txtPassword.UseSystemPasswordChar = true;
            _txtPassword.Text = inPassword;
            _btnOk.SetBounds(192, 114, 75, 25);
            _btnOk.Text = "OK";
            _btnOk.DialogResult = DialogResult.OK;
            _btnCancel.SetBounds(273, 114, 75, 25);
            _btnCancel.Text = "Cancel";
            _btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = _btnOk;
            CancelButton = _btnCancel;
            Controls.AddRange(new Control[] { _lblMessage, _lblUserName, _txtUserName, _lblPassword, _txtPassword, _btnOk, _btnCancel });
        }

        /// <summary>
        /// The credentials the user entered (password encoded as profiles keep it), or null when
        /// the dialog was cancelled.
        /// </summary>
        public static CredentialsContainer GetLogin(InitParameters inIP, IWin32Window inOwner, string inMessage, string inUserName, string inPassword)
        {
            using (var form = new FrmRequestCredentialsDetailed(inIP, inMessage, inUserName, inPassword))
            {
                if (form.ShowDialog(inOwner) != DialogResult.OK)
                    return null;

                var credentials = new CredentialsContainer { UserName = form._txtUserName.Text.Trim(), Password = form._txtPassword.Text.bjy() };
                int separator = credentials.UserName.IndexOf('\\');
                if (separator > 0)
                {
                    credentials.Domain = credentials.UserName.Substring(0, separator);
                    credentials.UserName = credentials.UserName.Substring(separator + 1);
                }
                return credentials;
            }
        }
    }
}

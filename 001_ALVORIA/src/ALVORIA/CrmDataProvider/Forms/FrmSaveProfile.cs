using System;
using System.Drawing;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.Forms
{
    /// <summary>
    /// Asks for the name a new connection profile is saved under. SaveAsFileName stays empty when
    /// the user cancels; "Continue without saving" is offered only when the caller allows it.
    /// </summary>
    public class FrmSaveProfile : Form
    {
        private readonly TextBox txtName = new TextBox();
        private readonly Label lblMessage = new Label();

        public FrmSaveProfile(bool inAllowContinueWithoutSavedProfile, InitParameters inProfile)
        {
            Text = "Save profile";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 120);

            var lblName = new Label { Text = "Profile name", AutoSize = true, Location = new Point(12, 15) };
            txtName.SetBounds(108, 12, 240, 20);
            txtName.Text = inProfile?.ProfileName ?? inProfile?.OrganisationName ?? string.Empty;
            lblMessage.SetBounds(12, 42, 336, 30);
            lblMessage.ForeColor = Color.DarkRed;

            var btnSave = new Button { Text = "Save" };
            btnSave.SetBounds(108, 84, 75, 25);
            btnSave.Click += this.btnSave_Click;
            var btnContinue = new Button { Text = "Continue without saving", Visible = inAllowContinueWithoutSavedProfile };
            btnContinue.SetBounds(189, 84, 159, 25);
            btnContinue.Click += (sender, e) => { SaveAsFileName = string.Empty; DialogResult = DialogResult.Ignore; };
            AcceptButton = btnSave;
            Controls.AddRange(new Control[] { lblName, txtName, lblMessage, btnSave, btnContinue });
        }

        /// <summary>The name the profile is saved under; empty when none was given.</summary>
        public string SaveAsFileName { get; private set; } = string.Empty;

        private void btnSave_Click(object sender, EventArgs e)
        {
            string name = txtName.Text.Trim();
            if (name.Length == 0)
            {
                lblMessage.Text = "Please enter a profile name.";
                return;
            }
            SaveAsFileName = name;
            DialogResult = DialogResult.OK;
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Licensing;

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Shows one licence check result (product, state, licence model, counts, dates, message) and
    /// asks its host for a new check through OnRefreshRequired.
    /// </summary>
    public class ucLicenseInfo : UserControl
    {
        public event EventHandler OnRefreshRequired;

        private readonly TableLayoutPanel tblInfo = new TableLayoutPanel();
        private readonly Label lblProduct = new Label();
        private readonly Button btnRefresh = new Button();
        private LicenseResult licenseResult;
        private Translation.Translation localTranslator;

        public ucLicenseInfo()
        {
            lblProduct.Name = "lblProduct";
            lblProduct.Dock = DockStyle.Top;
            lblProduct.Height = 32;
            lblProduct.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);
            tblInfo.Name = "tblInfo";
            tblInfo.Dock = DockStyle.Fill;
            tblInfo.ColumnCount = 2;
            tblInfo.AutoScroll = true;
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Dock = DockStyle.Bottom;
            btnRefresh.Click += (sender, e) => OnRefreshRequired?.Invoke(this, EventArgs.Empty);
            Controls.Add(tblInfo);
            Controls.Add(btnRefresh);
            Controls.Add(lblProduct);
            ShowResult();
        }

        public LicenseResult LicenseResult
        {
            get { return licenseResult; }
            set
            {
                licenseResult = value;
                ShowResult();
            }
        }

        public Translation.Translation LocalTranslator
        {
            get { return localTranslator; }
            set
            {
                localTranslator = value;
                ShowResult();
            }
        }

        private string T(string inName, string inDefault)
        {
            return localTranslator == null ? inDefault : localTranslator.TranslateString(inName, inDefault);
        }

        private void ShowResult()
        {
            btnRefresh.Text = T("btnRefresh", "Refresh");
            tblInfo.SuspendLayout();
            tblInfo.Controls.Clear();
            tblInfo.RowCount = 0;
            if (licenseResult == null)
            {
                lblProduct.Text = T("lblNoLicense", "No licence checked");
                tblInfo.ResumeLayout();
                return;
            }
            lblProduct.Text = licenseResult.ProductName;
            AddRow("State", T("lblState", "State"), licenseResult.LicenseState.ToString());
            AddRow("Type", T("lblLicenseType", "Licence model"), licenseResult.LicenseType.ToString());
            AddRow("Organization", T("lblOrganization", "Organization"), licenseResult.GrantedLicensedBUFriendlyName);
            AddRow("Licences", T("lblLicences", "Licences granted / required"), licenseResult.GrantedLicences + " / " + licenseResult.RequiredLicences);
            if (licenseResult.LicenseState == LicenseResult.eLicenseStates.trial || licenseResult.TrialExpired)
            {
                AddRow("TrialEnd", T("lblTrialEnd", "Trial ends"), licenseResult.ApplicationDirectoryTS.ToShortDateString());
            }
            else
            {
                AddRow("Expiration", T("lblExpiration", "Licence expires"), licenseResult.LicenseExpirationDate.ToShortDateString());
                AddRow("Maintenance", T("lblMaintenance", "Maintenance expires"), licenseResult.MaintainanceExpirationDate.ToShortDateString());
            }
            AddRow("Message", T("lblMessage", "Message"), licenseResult.LicenseMessage);
            tblInfo.ResumeLayout();
        }

        private void AddRow(string inName, string inCaption, string inValue)
        {
            tblInfo.RowCount++;
            tblInfo.Controls.Add(new Label { Name = "lbl" + inName, Text = inCaption, AutoSize = true }, 0, tblInfo.RowCount - 1);
            tblInfo.Controls.Add(new Label { Name = "val" + inName, Text = inValue, AutoSize = true, MaximumSize = new Size(400, 0) }, 1, tblInfo.RowCount - 1);
        }
    }
}

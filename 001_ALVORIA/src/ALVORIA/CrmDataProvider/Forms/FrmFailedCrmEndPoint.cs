/*
 * Shows the CRM endpoints that failed and lets the user try another organization URL. The
 * constructor writes the first failed URL into the header label, lists the rest and puts the
 * organisation name into the endpoint suffix label. A check joins the typed base address with that
 * suffix and builds an OrganizationServiceProxy, using the security token when one was given and
 * the stored login credentials otherwise. If construction succeeds, the URL is kept and the dialog
 * closes with OK; if it throws, the URL joins the failed list and the user is asked to retry. The
 * static ShowDialog returns the kept URL, or null.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Forms
{
    public partial class FrmFailedCrmEndPoint : Form
    {
        /// <summary>
        /// A non-null token selects the token-based proxy in btnCheck_Click; null selects the
        /// credential-based one.
        /// </summary>
        private SecurityTokenResponse _kavtoken;

        private SecurityTokenResponse Kavtoken
        {
            get { return _kavtoken; }
            set { _kavtoken = value; }
        }
        private OrganizationServiceProxy _xrmSvc;

        private OrganizationServiceProxy XrmSvc
        {
            get { return _xrmSvc; }
            set { _xrmSvc = value; }
        }
        private InitParameters _initParams;

        private InitParameters InitParams
        {
            get { return _initParams; }
            set { _initParams = value; }
        }
        /// <summary>
        /// Set only after a proxy was built without an exception, so it stays null if the user
        /// closes the dialog any other way.
        /// </summary>
        private string _finalCrmUrl;

        public string FinalCrmUrl
        {
            get { return _finalCrmUrl; }
            set { _finalCrmUrl = value; }
        }


        private FrmFailedCrmEndPoint()
        {
            this.InitializeComponent();
        }

        internal FrmFailedCrmEndPoint(List<string> inFailedUrls, SecurityTokenResponse token, InitParameters inInitParams)
            : this()
        {
            this.Kavtoken = token;
            this.InitParams = inInitParams;
            if (inFailedUrls.Count > 0)
            {
                lblGetOrguri.Text = string.Format(lblGetOrguri.Text, inFailedUrls[0]);
            }

            // Connection types other than crmStandard replace the designer's suffix before the
            // organisation name is formatted into it.
            if (this.InitParams.CrmConnectionType != Definitions.eCrmConnectionType.crmStandard)
            {
                lblOrg.Text = Strings.FailWebServiceDisplayText;
            }

            this.lblOrg.Text = string.Format(this.lblOrg.Text, this.InitParams.OrganisationName);
            // Starts at 1 because the first failed URL is already shown in the header label.
            for (int i = 1; i < inFailedUrls.Count; i++)
            {
                lbUrls.Items.Add(inFailedUrls[i]);
            }
        }

        /// <summary>
        /// Any exception while building or showing the form is swallowed, and null is returned.
        /// </summary>
        public static string ShowDialog(List<string> inFailedUrls, SecurityTokenResponse token, InitParameters inInitParams)
        {
            try
            {
                FrmFailedCrmEndPoint frm = new FrmFailedCrmEndPoint(inFailedUrls, token, inInitParams);
                frm.ShowDialog();
                return frm.FinalCrmUrl;

            }
            catch { }
            return null;
        }


        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            string url = null;
            try
            {
                // The typed base address is joined with the suffix label text, which already holds
                // the organisation name.
                url = this.txtOrgName.Text.Trim() + this.lblOrg.Text;
                this.Cursor = Cursors.WaitCursor;
                if (this.Kavtoken != null)
                {
                    this.XrmSvc = new OrganizationServiceProxy(ServiceConfigurationFactory.
                        CreateConfiguration<IOrganizationService>(new Uri(url)), this.Kavtoken);

                }
                else
                {
                    this.XrmSvc = new OrganizationServiceProxy(new Uri(url), null, this.InitParams.LoginCredentials, null);
                }
                this.FinalCrmUrl = url;
                // The result ends ShowDialog and hides the form, which stays readable for
                // FinalCrmUrl.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                if (PerfectCoding.Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(Strings.AnErrorTrying + ex.Message);
                }
                // The rejected URL is listed with the other failures and the input is cleared for
                // a new attempt.
                this.lbUrls.Items.Add(url);
                this.txtOrgName.Text = string.Empty;
                this.lblMsg.Text = Strings.RetryAgainMessage;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void txtOrgName_Leave(object sender, EventArgs e)
        {
            // The comparison is made on lowercase text, so a prefix in any letter case is kept; an
            // empty box also gets the prefix.
            if (!this.txtOrgName.Text.ToLower().StartsWith(Strings.HttpsProtocol))
            {
                this.txtOrgName.Text = Strings.HttpsProtocolWebUrl + this.txtOrgName.Text;
            }
        }

        private void txtOrgName_TextChanged(object sender, EventArgs e)
        {
            // Editing clears the retry message from the last failed check.
            this.lblMsg.Text = string.Empty;
        }
    }
}

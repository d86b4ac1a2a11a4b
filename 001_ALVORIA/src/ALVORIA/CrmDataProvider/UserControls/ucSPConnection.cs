/*
 * Lets the user test a connection to a SharePoint site. Initialize stores the site address, shows
 * its scheme-and-authority part, and sets which authentication choices are open: hosts ending in
 * ".sharepoint.com" get only the Other choice, and every other host gets NTLM or IDP. While Other
 * is checked, edits to the user name or domain restart a two-second timer. When it fires,
 * authentication discovery runs on a worker thread, and its result is posted back to the UI thread
 * to fill or clear the identity provider fields. The Check button passes the typed values to
 * ADFSCookieController and reports an empty cookie container or any exception in a message box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Threading;
 

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>
    /// Connection control between SP and Dynamics CRM
    /// </summary>
    public partial class ucSPConnection : UserControl
    {
        #region Delegates

        /// <summary>
        /// Signature for the connection-changed event, carrying the authentication type as a
        /// HomeRealmClaimsHelper.AuthenticationTypeMSO value.
        /// </summary>
        internal delegate void SPConnectionChanged(Helper.HomeRealmClaimsHelper.AuthenticationTypeMSO connection);

        #endregion

        #region Fields

        internal event SPConnectionChanged OnSPConnectionChanged;

        /// <summary>
        /// Null until Initialize runs. The timer tick reads its authority, so Initialize must be
        /// called before any edit can start the timer.
        /// </summary>
        private System.Uri sharepointUri;

        #endregion

        #region Constructor

        /// <summary>
        /// Public constructor
        /// </summary>
        public ucSPConnection()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// SharePoint url
        /// </summary>
        private System.Uri SharepointUri
        {
            get { return this.sharepointUri; }
            set { this.sharepointUri = value; }
        }

        #endregion

        #region Control Event

        /// <summary>
        /// On username changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSP2010username_TextChanged(object sender, EventArgs e)
        {
            // The user name and domain boxes share one handler, so typing in either restarts the
            // same delay.
            this.CheckIfCanChangeButtonState();
        }

        /// <summary>
        /// On domain changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSP2010DOMAIN_TextChanged(object sender, EventArgs e)
        {
            this.CheckIfCanChangeButtonState();
        }

        /// <summary>
        /// On online SSO changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxSP2010onlineSSO_CheckedChanged(object sender, EventArgs e)
        {
            // The receiver box can be edited only while the online SSO box is checked.
            this.textBoxSP2010idpReceiver.Enabled = this.checkBoxSP2010onlineSSO.Checked;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the ucSPConnection with the corresponding application
        /// </summary>
        /// <param name="inSharepointUrl"></param>
        public void Initialize(string inSharepointUrl)
        {
            // A string that is not an absolute URI makes the Uri constructor throw before any
            // control is changed.
            Uri uriSP = new Uri(inSharepointUrl);
            this.Initialize(uriSP);
        }

        /// <summary>
        /// Initialize the ucSPConnection with the corresponding application
        /// </summary>
        /// <param name="inSharepointUrl">SharePoint url</param>
        public void Initialize(Uri inSharepointUrl)
        {
            this.SharepointUri = inSharepointUrl;
            
            this.textBoxSP2010url.Text = this.SharepointUri.GetLeftPart(UriPartial.Authority);

            // Lower-casing makes the suffix test case-insensitive, so "Team.SharePoint.COM" takes
            // the online branch. Unchecking detection there fires its CheckedChanged handler,
            // which enables the three credential boxes. The else branch leaves the detection box
            // checked or unchecked as it was.
            if (inSharepointUrl.Host.ToLower().EndsWith(".sharepoint.com"))
            {
                this.radioButtonAuthenticationNTLM.Enabled = false;
                this.radioButtonAuthenticationIDP.Enabled = false;
                this.radioButtonAuthenticationOther.Enabled = true;

                this.radioButtonAuthenticationOther.Checked = true;
                this.checkBoxTryToDetectConnectionType.Checked = false;
                this.checkBoxTryToDetectConnectionType.Enabled = false;
            }
            else
            {
                this.radioButtonAuthenticationNTLM.Enabled = true;
                this.radioButtonAuthenticationIDP.Enabled = true;
                this.radioButtonAuthenticationOther.Enabled = false;
                this.radioButtonAuthenticationOther.Checked = false;
                this.checkBoxTryToDetectConnectionType.Enabled = true;

            }
        }

        /// <summary>
        /// On control change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxTryToDetectConnectionType_CheckedChanged(object sender, EventArgs e)
        {
            // A checked detection box locks all three manual credential boxes, and an unchecked
            // one unlocks them.
            this.textBoxSP2010username.Enabled = !this.checkBoxTryToDetectConnectionType.Checked;
            this.textBoxSP2010password.Enabled = !this.checkBoxTryToDetectConnectionType.Checked;
            this.textBoxSP2010DOMAIN.Enabled = !this.checkBoxTryToDetectConnectionType.Checked;
        }

        /// <summary>
        /// Debounce for credential edits, active only while Other is checked. Start on a WinForms
        /// timer that is already running does not restart its countdown, so the timer is stopped
        /// first. The tick then fires 2000 ms after the last keystroke, not after the first.
        /// </summary>
        private void CheckIfCanChangeButtonState()
        {
            if (this.radioButtonAuthenticationOther.Checked)
            {
                if (this.timerRefresh.Enabled)
                {
                    this.timerRefresh.Stop();
                }

                this.timerRefresh.Start();
            }
        }

        /// <summary>
        /// On connection check timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            // Stopping at once makes each pause in typing trigger one check, not a repeat every
            // two seconds.
            this.timerRefresh.Stop();

           
            // Something changed
            string user = this.textBoxSP2010username.Text;
            string domain = this.textBoxSP2010DOMAIN.Text;

            if (user.Contains(@"\"))
            {
                string[] tab = user.Split(@"\".ToCharArray());
                user = tab[1];
                domain = tab[0];
            }
            if (user.Contains("@"))
            {
                string[] tab = user.Split("@".ToCharArray());
                user = tab[0];
                domain = tab[1];
            }

            // The WinForms timer ticks on the UI thread, so the context captured here lets the
            // worker thread post back to it. The thread gets an array holding the combined name
            // (e.g. "bob\DOM"), the site authority and this context, in that order.
            SynchronizationContext context = SynchronizationContext.Current;
            System.Threading.Thread thread = new System.Threading.Thread(CheckAuthentication);
            thread.Start(new object[] { user + @"\" + domain, this.SharepointUri.GetLeftPart(UriPartial.Authority), context });
        }

        /// <summary>
        /// Check authentication
        /// </summary>
        /// <param name="sender"></param>
        /// <remarks></remarks>
        private void CheckAuthentication(object sender)
        {
            Helper.HomeRealmClaimsHelper.AuthenticationTypeMSO result;
            Uri test;

            // Discovery runs with an empty Guid and the combined name. It returns the mode and
            // sets the out parameter to a URL that OnModeFind reads.
            result = Helper.HomeRealmClaimsHelper.AuthenticationDiscovery(Guid.Empty, ((object[])sender)[0].ToString(), out test);

            SynchronizationContext context = (SynchronizationContext)((object[])sender)[2];
            // Post queues OnModeFind on the UI thread without waiting, because these controls may
            // only be changed on the thread that created them.
            context.Post(new SendOrPostCallback(OnModeFind), new object[] { test, result });
        }

        /// <summary>
        /// On authentication mode found
        /// </summary>
        /// <param name="sender"></param>
        /// <remarks></remarks>
        private void OnModeFind(object sender)
        {
            #region Fields

            // The "as" cast yields null if the element is not a Uri. The URL is read only in the
            // federated branch.
            Uri url = ((object[])sender)[0] as Uri;
            ALVORIA.CrmDataProvider.Helper.HomeRealmClaimsHelper.AuthenticationTypeMSO mode = (Helper.HomeRealmClaimsHelper.AuthenticationTypeMSO)((object[])sender)[1];
            #endregion

            // We get back results
            if (mode == Helper.HomeRealmClaimsHelper.AuthenticationTypeMSO.federated)
            {
                // In federated mode the IdP box gets the authority of the discovered URL and stays
                // editable, while SSO is cleared and locked. Any other mode clears and locks every
                // IdP field.
                this.textBoxSP2010idp.Text = url.GetLeftPart(UriPartial.Authority);
                this.checkBoxSP2010onlineSSO.Checked = false;
                this.checkBoxSP2010onlineSSO.Enabled = false;
                this.textBoxSP2010idpReceiver.Enabled = false;
                this.textBoxSP2010idp.Enabled = true;
            }
            else
            {
                this.textBoxSP2010idp.Text = string.Empty;
                this.textBoxSP2010idpReceiver.Text = string.Empty;
                this.checkBoxSP2010onlineSSO.Checked = false;
                this.checkBoxSP2010onlineSSO.Enabled = false;
                this.textBoxSP2010idpReceiver.Enabled = false;
                this.textBoxSP2010idp.Enabled = false;
            }
        }

        /// <summary>
        /// On click Check button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSPCheck_Click(object sender, EventArgs e)
        {
            // Splits the typed name the same way as the timer tick, so both send the same
            // user-and-domain string.
            string user = this.textBoxSP2010username.Text;
            string domain = this.textBoxSP2010DOMAIN.Text;

            if (user.Contains(@"\"))
            {
                string[] tab = user.Split(@"\".ToCharArray());
                user = tab[1];
                domain = tab[0];
            }
            if (user.Contains("@"))
            {
                string[] tab = user.Split("@".ToCharArray());
                user = tab[0];
                domain = tab[1];
            }

            try
            {
                // Every click asks for a controller under a newly generated GUID string.
                Helper.ADFSCookieController cookieController = ALVORIA.CrmDataProvider.Helper.ADFSCookieController.Instance(Guid.NewGuid().ToString());

                // The URL box text is passed twice, followed by the IdP and receiver texts, the
                // combined name and the password. The remaining arguments are nulls, an empty
                // Guid? and false.
                cookieController.Initialize(
this.textBoxSP2010url.Text,
this.textBoxSP2010url.Text,
this.textBoxSP2010idp.Text,
this.textBoxSP2010idpReceiver.Text,
user + @"\" + domain,
this.textBoxSP2010password.Text, null, null, new Guid?(), null, null, false);
                CookieContainer result = cookieController.GetCookies(ALVORIA.CrmDataProvider.Helper.ADFSCookieController.eCookieType.SharePoint);
                // A null or empty container is reported to the user as no cookies; any
                // exception is reported with its message.
                if ((result == null) || (result.Count == 0))
                {
                    MessageBox.Show("No cookies");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}

/*
 * Shows a modal consent dialog and returns a string taken from the consent round trip. A click on
 * the button in the Default state resolves a tenant GUID from the text box and passes it to the
 * caller's URI factory. It then enlarges the form, shows the embedded browser on that URI and
 * switches to ShowFrame, where the next click closes the form. The Navigated handler watches for a
 * host matching Strings.HostComponentName, reads key/value pairs from the query string or the
 * path, stores the access token on success and closes the form. The three static entry points
 * differ only in their texts, in isGraph, and in whether the first click is made before the dialog
 * shows.
 */
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using System;
using System.Drawing;
using System.Net;
using System.Web;
using System.Windows.Forms;

namespace ALVORIA.CrmDataProvider.Forms
{
    public partial class FrmEnableMsGraph : Form
    {
        /// <summary>
        /// Default means the tenant entry is shown and a click starts the grant; ShowFrame means
        /// the browser is shown and a click closes the form.
        /// </summary>
        internal enum State
        {
            Default = 0,
            ShowFrame = 1
        }

        private Func<Guid, Uri> _consentUriFactory;
        private Func<Guid, Uri> ConsentUriFactory
        {
            get { return _consentUriFactory; }
            set { _consentUriFactory = value; }
        }

        private State pageState = State.Default;

        internal State PageState
        {
            get { return pageState; }
            set { pageState = value; }
        }

        private string _consentMessage;

        internal string ConsentMessage
        {
            get { return _consentMessage; }
            set { _consentMessage = value; }
        }

        /// <summary>
        /// When true, ConsentMessage is cleared after the URI is built, so only a token from the
        /// redirect is returned; the SharePoint entry points set it to false, so the tenant GUID
        /// string survives if no redirect arrives.
        /// </summary>
        protected bool isGraph = true;

        /// <summary>
        /// A header or details text that is null or blank leaves the designer text in place.
        /// </summary>
        private FrmEnableMsGraph(Func<Guid, Uri> factory, string header = null, string details = null)
        {
            this.InitializeComponent();
            this.ConsentUriFactory = factory;
            this.PageState = State.Default;
            if (!string.IsNullOrWhiteSpace(header))
            {
                infoListItem21.Header = header;
            }
            if (!string.IsNullOrWhiteSpace(details))
            {
                infoListItem21.Details = details;
            }
            webBrowserConsent.Navigated += new WebBrowserNavigatedEventHandler(WebBrowserConsent_Navigated);
        }
        /// <summary>
        /// Returns null if the dialog closes before a matching redirect delivers a token.
        /// </summary>
        public static string GetConsent(Func<Guid, Uri> inConsentUriFactory, string inHeader = null, string inDetails = null)
        {
            FrmEnableMsGraph frm = new FrmEnableMsGraph(inConsentUriFactory, inHeader, inDetails);
            frm.ShowDialog();
            return frm.ConsentMessage;
        }
        public static string GetConsentSPHeadless(Func<Guid, Uri> inConsentUriFactory)
        {
            FrmEnableMsGraph frm = new FrmEnableMsGraph(inConsentUriFactory, Strings.AuthMsgSPHeader, Strings.AuthMsgSPBody) { isGraph = false };
            frm.ShowDialog();
            return frm.ConsentMessage;
        }
        public static string GetConsentSPKnownTenant(Func<Guid, Uri> inConsentUriFactory)
        {
            FrmEnableMsGraph frm = new FrmEnableMsGraph(inConsentUriFactory, Strings.AuthMsgSPKnownTenantHeader, Strings.AuthMsgSPKnownTenantBody) { isGraph = false };
            // Fills in the custom tenant value and makes the first click before the dialog is
            // shown, so the dialog opens directly on the consent page.
            frm.syncTenantId();
            frm.ShowDialog();
            return frm.ConsentMessage;
        }
        private void WebBrowserConsent_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Navigations to other hosts are left alone, so the consent pages load in the browser
            // until the redirect arrives.
            if (e.Url.Host.Like(Strings.HostComponentName))
            {
                webBrowserConsent.Visible = false;
                System.Collections.Specialized.NameValueCollection qscoll = null;
                if (!String.IsNullOrEmpty(e.Url.Query))
                {

                    qscoll = HttpUtility.ParseQueryString(e.Url.Query);
                }
                else
                {
                    // A redirect without a query carries its values as path segments, read as
                    // key/value pairs from the end; for segments "https:", "host", "k", "v", i=3
                    // adds k=v and i=1 adds "https:"=host.
                    qscoll = new System.Collections.Specialized.NameValueCollection();
                    string[] qsarray = e.Url.ToString().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = qsarray.Length - 1; i > 0; i -= 2)
                    {
                        qscoll.Add(qsarray[i - 1], qsarray[i]);
                    }
                }

                // A missing key gives null, which is turned into an empty string before the match.
                // The form closes on this host whether or not a token was found.
                if ((qscoll[Strings.ColleCurrentUrl] ?? string.Empty).Like(Strings.ConsentConfirmBrowserUrl))
                {
                    this.ConsentMessage = qscoll[Strings.ColleAccessToken];
                }
                else
                {
                    this.ConsentMessage = null;
                }
                this.Close();
            }
        }
        private void syncTenantId()
        {
            this.txtArbeitgeberKriminalitaetsbekaempfung.Text = Strings.GetTenantIDCustomValue;
            // The handler ignores sender and e, so null is passed for both.
            this.BtnAccept_Click(null, null);
        }

        private void BtnAccept_Click(object sender, EventArgs e)
        {
            Guid tenantid;
            if (this.pageState == State.Default)
            {
                // Blank text in the Default state does nothing, and the form stays open.
                if (!string.IsNullOrWhiteSpace(this.txtArbeitgeberKriminalitaetsbekaempfung.Text))
                {
                    TenantInfoObject tenantInfo;
                    if (this.txtArbeitgeberKriminalitaetsbekaempfung.Text != Strings.GetTenantIDCustomValue)
                    {
                        try
                        {
                            tenantInfo = TenantInformation.GetTenantInformation(this.txtArbeitgeberKriminalitaetsbekaempfung.Text?.Trim());
                            // In an https URL the slashes after the scheme are at indexes 6 and 7,
                            // so the search from index 9 finds the slash that ends the host. The
                            // 36 characters after it, the length of a hyphenated GUID, are taken
                            // as the tenant ID.
                            this.ConsentMessage = tenantInfo.authorization_endpoint.Substring(tenantInfo.authorization_endpoint.IndexOf('/', 9) + 1, 36);
                        }
                        catch (NullReferenceException)
                        {
                            // Each of these failures leaves ConsentMessage null, so the GUID check
                            // below shows the error message; other exception types are not caught
                            // here.
                            this.ConsentMessage = null;
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            this.ConsentMessage = null;
                        }
                        catch (WebException)
                        {
                            this.ConsentMessage = null;
                        }
                    }
                    else
                    {
                        // The custom value skips the tenant lookup and passes Guid.Empty to the
                        // factory.
                        tenantid = Guid.Empty;
                        this.ConsentMessage = tenantid.ToString();
                    }
                    // ConsentMessage holds the tenant GUID at this point and is parsed back; a
                    // value that is not a GUID is reported to the user.
                    if (!Guid.TryParse(this.ConsentMessage, out tenantid))
                    {
                        this.ConsentMessage = null;
                        MessageBox.Show(this, Strings.AuthConsentURLNullMesssage, Strings.EmptyDataCaptionMesssage);
                        return;
                    }
                    // A missing factory yields a null URI, which the check below reports.
                    Uri url = this.ConsentUriFactory?.Invoke(tenantid);
                    // A Graph consent hands back only a token, so the tenant GUID is cleared; the
                    // SharePoint dialogs return the tenant GUID when closed, as their callers expect.
                    if (this.isGraph)
                        this.ConsentMessage = null;
                    // On a missing URI the state stays Default, so the user can correct the text
                    // and click again.
                    if (url?.AbsoluteUri == null)
                    {
                        MessageBox.Show(this, Strings.AuthConsentURLNullMesssage, Strings.EmptyDataCaptionMesssage);
                        return;
                    }
                    this.btnAccept.Text = "Close";
                    this.Size = new Size(600, 800);
                    this.StartPosition = FormStartPosition.Manual;
                    this.Location = new Point(this.Location.X, 100);
                    this.panel1.Visible = false;
                    this.panel3.Visible = true;
                    this.webBrowserConsent.Url = url;
                    // From now on the button only closes the form; the result comes from the
                    // Navigated handler.
                    this.PageState = State.ShowFrame;
                    return;
                }
            }
            else if (this.pageState == State.ShowFrame)
            {
                this.Close();
            }
        }
    }
}

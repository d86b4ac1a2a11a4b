
/*
 * Sends a license usage email for one product, and the whole process is driven from the
 * constructor. The constructor reads SMTP and message settings from key:value arguments. When the
 * server has more than one organisation, it switches the connection to the named one, then calls
 * SendNotification. That method checks the license against the product assembly and decides
 * whether to mail and with which text. SendMail then configures a Chilkat MailMan from the parsed
 * fields and sends the message.
 */
namespace ALVORIA.LicenseManager
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Reflection;
    using global::System.IO;
    using ALVORIA.LicenseManager.Controller;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Query;
    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.Licensing;
    using ALVORIA.CrmDataProvider.Titan.Settings;
    using ALVORIA.CrmDataProvider.Translation;
    using Chilkat;
    using Microsoft.Xrm.Sdk.Metadata.Query;
    using Microsoft.Xrm.Sdk.Metadata;
    using Email = Chilkat.Email;
    using System.Xml;
    using ALVORIA.CrmDataProvider.DPController;

    public class LicenseNotification
    {
        /// <summary>
        /// Each of these fields is filled from one constructor argument. An empty string, or port
        /// 25, means SendMail applies no override.
        /// </summary>
        string SMTPServer = string.Empty;
        string Username = string.Empty;
        string Password = string.Empty;
        string LoginDomain = string.Empty;
        string AuthMethod = string.Empty;
        int Port = 25;
        string SSLTLS = string.Empty;
        string FromField = string.Empty;
        string ContainingMail = string.Empty;
        string OrganisationName = string.Empty;
        /// <summary>
        /// Cleared when a current-count argument is present. In that case the threshold checks and
        /// the informational or critical text apply; otherwise a generic mail is always sent.
        /// </summary>
        bool useDefaultMessage = true;
        /// <summary>
        /// The count from that argument. It is added to the required count in the threshold test
        /// and shown in the informational mail.
        /// </summary>
        private int _sentResult;
        private Translation Translation = new Translation();

        public LicenseNotification(string[] _parameter, SettingsEntity se)
        {
            // Replaces the default instance with one for the recipient language stored in the
            // settings.
            Translation = new Translation(se.GetValue(Strings.propNotific_LanguageRecipient));
            try
            {
                // Index 0 is skipped. Every other argument is split on ':' and only split[1] is
                // used, so a value of a:b stores just a.
                for (var i = 1; i < _parameter.Length; i++)
                {
                    var split = _parameter[i].Split(':');
                    switch (split[0])
                    {
                        case Strings.propNotific_SMTPServer:
                            SMTPServer = split[1];
                            break;
                        case Strings.propNotific_Username:
                            Username = split[1];
                            break;
                        case Strings.propNotific_Password:
                            Password = split[1];
                            break;
                        case Strings.propNotific_LoginDomain:
                            LoginDomain = split[1];
                            break;
                        case Strings.propNotific_AuthMethod:
                            AuthMethod = split[1];
                            break;
                        case Strings.propNotific_Port:
                            // Convert.ToInt16 throws for non-numeric text or values outside
                            // -32768..32767. So does split[1] for a matched key with no colon. The
                            // exception ends parsing: later arguments are ignored and the fields
                            // keep what was already set.
                            Port = Convert.ToInt16(split[1]);
                            break;
                        case Strings.propNotific_SSLTLS:
                            SSLTLS = split[1];
                            break;
                        case Strings.propNotific_FromField:
                            FromField = split[1];
                            break;
                        case Strings.propNotific_OrganisationName:
                            OrganisationName = split[1];
                            break; ;
                        case Strings.propNotific_CurrentLicenseCount:
                            useDefaultMessage = false;
                            _sentResult = Convert.ToInt16(split[1]);
                            break;
                        case Strings.propNotific_ContainingMailAddress:
                            ContainingMail = split[1];
                            break;

                    }
                }
            }
            catch (Exception e)
            {

            }

            var srv = ManagedConnection.Instance.CrmCommunicatorVolatile;
            // With several organisations, the connection is pointed at the one named in the
            // arguments before the license check. With one, it is used as is.
            bool hasMultipleOrgs = srv.CrmOrganisations(ManagedConnection.Instance.InitParameters).Count > 1;
            if (hasMultipleOrgs)
            {
                ManagedConnection.Instance.InitParameters.OrganisationName = OrganisationName;
                ManagedConnection.Instance.ResetConnection();
            }
            // Constructing the object sends the notification; there is no separate call.
            SendNotification(_sentResult,se);
        }

        public static bool msgBoxesOn = true;

        private void SendNotification(int sentResult,SettingsEntity se)
        {
            UIController.Instance.DefaultDebugger.Information("License Notification");
            var folder = DPRegistryController.ApplicationInstallationPathByProduct(se.Product, eProductType.Server).TrimEnd(new char[] {'\\'});
            System.Reflection.Assembly productAssembly =null;
            if (SettingsEntity.ProductVersionAssembliesRelativeLocation.ContainsKey(se.Product))
            {
                // The leading backslashes are trimmed because Path.Combine returns the second path
                // alone when it starts with one.
                productAssembly = Assembly.ReflectionOnlyLoadFrom(System.IO.Path.Combine(folder, SettingsEntity.ProductVersionAssembliesRelativeLocation[se.Product].TrimStart(new char[] { '\\' })));
            }
            else
            {
                // Products with no mapped assembly are checked against this assembly instead.
                productAssembly = Assembly.GetExecutingAssembly();
            }
            var license = UIController.Instance.CrmConnection.CheckLicense(se.Product, productAssembly);
            UIController.Instance.DefaultDebugger.Information("DLL Version: " + Assembly.GetExecutingAssembly().ToString());
            UIController.Instance.DefaultDebugger.Information("DLL Version: " + Assembly.GetExecutingAssembly().ToString());

            // Worked example with 100 licenses granted. If 105 are required, the critical mail is
            // sent. If 90 are required and the sent count is 10, then 100 >= 100 and the
            // informational mail is sent. With a sent count of 5 the sum is 95, so no mail goes
            // out.
            if(useDefaultMessage)
            {
                SendMail(ContainingMail, false,license);
            }
            else if(license.RequiredLicences > license.GrantedLicences)
            {
                SendMail(ContainingMail, true, license);
            }
            else if(license.RequiredLicences+sentResult>=license.GrantedLicences)
            {
                SendMail(ContainingMail, false, license);
            }
            
        }

        private void SendMail(string recipientMailAdress, bool aboveMax, LicenseResult result)
        {
            try
            {
                MailMan mailman = new MailMan();

                mailman.UnlockComponent("Anything for 30-day trial");

                Email email = new Email();


                if (!this.SMTPServer.Equals(string.Empty))
                {
                    mailman.SmtpHost = this.SMTPServer;
                }
                // Port 25 counts as not set and leaves the MailMan's own port unchanged.
                if (this.Port != 25)
                {
                    mailman.SmtpPort = this.Port;
                }
                if (!this.Username.Equals(string.Empty))
                {
                    mailman.SmtpUsername = this.Username;
                }
                if (!this.Password.Equals(string.Empty))
                {
                    mailman.SmtpPassword = this.Password;
                }
                if (!this.LoginDomain.Equals(string.Empty))
                {
                    mailman.SmtpLoginDomain = this.LoginDomain;
                }
                if (!this.AuthMethod.Equals(string.Empty))
                {
                    mailman.SmtpAuthMethod = this.AuthMethod;
                }
                // Matched case-insensitively: tls enables STARTTLS, ssl enables an implicit SSL
                // connection, and any other value, including empty, turns both off.
                if (this.SSLTLS.ToLower().Equals("tls"))
                {
                    mailman.StartTLS = true;
                }
                else if (this.SSLTLS.ToLower().Equals("ssl"))
                {
                    mailman.SmtpSsl = true;
                }
                else
                {
                    mailman.StartTLS = false;
                    mailman.SmtpSsl = false;
                }

                email.From = this.FromField;


                if (!useDefaultMessage) //informational
                {
                    if (!aboveMax)
                    {
                        email.Subject = string.Format(Translation.TranslateString("MailtextSubjectIlicense", "License count {0} undershot"), result.ProductName.ToString());
                        // These fill {0}, {1} and {2} of the translated body in order: sent count,
                        // granted licenses, required licenses.
                        string[] parameters = new string[3]
                        {
                            _sentResult.ToString(), result.GrantedLicences.ToString(), result.RequiredLicences.ToString()
                        };
                        email.Body = Translation.TranslateString("MailtextBodyIntro", "License count falls short");
                        email.Body = email.Body + string.Format(Translation.TranslateString("MailtextBodyContainingBelow", "\n\nNotice !!! Current Maximum usage of licences is at {0} from {1} for {2}"), parameters);
                    }
                    else  // critical
                    {
                        email.Subject = "!!!**!! Clientname:" + result.ProductName.ToString();
                        email.Body = Translation.TranslateString("MailtextBodyIntro", "License count falls short");
                        // The shortfall is required minus granted; for example, 105 required and
                        // 100 granted gives 5.
                        email.Body = email.Body + "\n\n CRITICAL !!! Amount of required licences for this client has fallen short by " + (result.RequiredLicences - result.GrantedLicences).ToString() + " up from last mail.";
                        email.Body = email.Body + "\n\nClient '" + result.ProductName.ToString().ToUpper();
                        email.Body += StringResolver.ResolveString(1977216415);
                        // Only the critical mail gets this extra header field.
                        email.AddHeaderField("Already Sent!!!!", "mail was sent, no normal notification");
                    }
                }
                else
                {
                    email.Subject = "License Notification";
                    email.Body = "License Notification from CRM";
                }
                // The recipient string may hold several comma-separated addresses.
                email.AddMultipleTo(recipientMailAdress);

                // Any failure while building or sending the mail is caught and ignored, so the
                // caller gets no sign of it.
                mailman.SendEmail(email);
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Return the required node and all relevant child nodes
        /// </summary>
        private XmlNode GetLoopingNode(string repOption, XmlNodeList nodes)
        {
            // Depth-first search: each node is compared before its children, so the first match in
            // document order is returned. Names compare case-insensitively, and null means no
            // match anywhere below.
            foreach (XmlNode node in nodes)
            {
                if (node.Name.ToLower() == repOption.ToLower())
                {
                    return node;
                }
                else
                {
                    XmlNode searchedNode = GetLoopingNode(repOption, node.ChildNodes);
                    if (searchedNode != null)
                    {
                        return searchedNode;
                    }
                }
            }

            return null;
        }

    }
}

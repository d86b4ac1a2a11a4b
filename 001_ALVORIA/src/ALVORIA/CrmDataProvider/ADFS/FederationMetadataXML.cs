using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;
using Microsoft.IdentityModel.Protocols.WSIdentity;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.IO;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml;
namespace ALVORIA.CrmDataProvider.ADFS
{
    /// <summary>
    /// Creates the federation metadata xml file used to establish federation with ADFS
    /// </summary>
    public static class FederationMetadataXML
    {

        /// <summary>
        /// Creates the metadata for the web application using the self-signed certificate
        /// </summary>
        /// <param name="siteUrl">The base URL of all the web services</param>
        /// <returns>An EntityDescriptor web service metadata</returns>
        internal static Microsoft.IdentityModel.Protocols.WSFederation.Metadata.MetadataBase GetMetadata(string siteUrl)
        {
            // just use the self-signed certificate created for this domain
            X509Certificate2 certificate = SharepointToCrmAccess.GetCertificateByThumbPrint();
            return GetMetadata(siteUrl, certificate, null);
        }

        /// <summary>
        /// Creates the metadata for the web application
        /// </summary>
        /// <param name="siteUrl">The base URL of all the web services</param>
        /// <param name="certificate">The certificate to use</param>
        /// <param name="logTarget">Log console</param>
        /// <returns>An EntityDescriptor web service metadata</returns>
        internal static MetadataBase GetMetadata(string siteUrl, X509Certificate2 certificate, TextBox logTarget)
        {
            // Used only to stamp log lines; every log entry is prepended, so the newest message
            // appears at the top of the text box.
            DateTime today;
            if (logTarget != null)
            {
                today = DateTime.Now;
                logTarget.Text = "***Test Trace***" + today.ToString() + "Creating metadata for site: " + siteUrl + System.Environment.NewLine + logTarget.Text;
            }
            /*-----------------------------------------------------
               SET UP THIS WEB APPLICATION AS A REPORTING SERVICE
            -------------------------------------------------------*/
            // localhost URLS don't work against the ADFS Root Trust
            EntityDescriptor entityDescriptor = new EntityDescriptor();
            // The site URL doubles as the entity id and, below, as the reply address, so one value
            // must be both a valid Uri and the identifier the identity server trusts.
            string entityDescriptorId = siteUrl;
            entityDescriptor.EntityId = new EntityId(entityDescriptorId);

            // copy the signing certificate from config
            // make sure the certificate was imported with "mark key as exportable" checkbox checked!
            X509Certificate2 signingCertificate = null;
            // A passed certificate wins; otherwise the thumbprint lookup is tried, and a null from
            // either path ends the method with null rather than throwing.
            if (certificate != null)
                signingCertificate = certificate;
            else
                signingCertificate = SharepointToCrmAccess.GetCertificateByThumbPrint();

            if (signingCertificate == null)
                return null;

            if (logTarget != null)
            {
                today = DateTime.Now;
                logTarget.Text = "***Test Trace***" + today.ToString() + "Using certificate: " + signingCertificate.FriendlyName + System.Environment.NewLine + logTarget.Text;
            }
            // The entity is signed with this certificate, so its private key must be usable by
            // this process or serialization will fail later.
            entityDescriptor.SigningCredentials = new X509SigningCredentials(signingCertificate);

            // Relying Party(RP) is service provider
            ApplicationServiceDescriptor serviceDescriptor = new ApplicationServiceDescriptor();

            /*----------------------------------------------------------------------------
            BEGIN WS-FED SERVICE PROVIDER 
            -----------------------------------------------------------------------------*/

            // support [WS-Fed] Passive Profiles - tell [ADFS 3.0] that we can recieve security tokens that have been rsturned via a browser (vs a proxy)
            serviceDescriptor.ProtocolsSupported.Add(new Uri("http://docs.oasis-open.org/wsfed/federation/200706"));

            if (logTarget != null)
            {
                today = DateTime.Now;
                logTarget.Text = "***Test Trace***" + today.ToString() + "Adding WSFED key descriptor" + System.Environment.NewLine + logTarget.Text;
            }
            // key descriptor built from the raw data of the certificate
            SecurityKeyIdentifier keyIdentifier = new SecurityKeyIdentifier
            (
                new X509SecurityToken(signingCertificate).CreateKeyIdentifierClause<X509RawDataKeyIdentifierClause>()
            );
            KeyDescriptor keyDescriptorSigning = new KeyDescriptor(keyIdentifier);

            // The same certificate is published for encryption, which lets the identity server
            // encrypt tokens to this site with its public key.
            keyDescriptorSigning.Use = KeyType.Encryption;
            serviceDescriptor.Keys.Add(keyDescriptorSigning);

            // The descriptor is attached before it is filled in; it is the same object, so the
            // endpoints and claims added afterwards still end up in the output.
            entityDescriptor.RoleDescriptors.Add(serviceDescriptor);

            string wreply = siteUrl;

            if (logTarget != null)
            {
                today = DateTime.Now;
                logTarget.Text = "***Test Trace***" + today.ToString() + "Creating audit endpoint W.Url as: " + wreply + System.Environment.NewLine + logTarget.Text;
            }

            // add a SAML audit endpoint this is where the signed SAML token gets sent back out... to the LOGOUT_URL on this site -- can be the same URL... the actually sign out process will listen for the signed token on that page it gets redirected to.
            EndpointAddress targetScope = new EndpointAddress(new Uri(wreply));
            // The reply address is listed both as a target scope and as a passive endpoint; new
            // Uri throws on a relative or malformed site URL, which the save method's catch turns
            // into a null result.
            serviceDescriptor.TargetScopes.Add(targetScope);
            
            // add the audit URL to this list so that when the reply token is split out from the post, the correct page can be loaded to handle it (it's really part of the standard and if you look in the serviceDescriptor you'll see that ADFS automatically conjures up the correct passive endpoints by looping over all the supported methods declared and building URLS
            serviceDescriptor.PassiveRequestorEndpoints.Add(targetScope);

            if (logTarget != null)
            {
                today = DateTime.Now;
                logTarget.Text = "***Test Trace***" + today.ToString() + "Generating metadata for default KeyUsage = Presigning, setting ClaimsTypeRequested = via IdentityProvider" + wreply + System.Environment.NewLine + logTarget.Text;
            }
            // create a claim for just emails -> only include email in the subject claim if you want to be unique between users, usernames are not always the same
            DisplayClaim emailAddressClaim = null;
            emailAddressClaim = new DisplayClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress");
            // Only the email claim is marked required; name and upn keep the default optional
            // setting.
            emailAddressClaim.Optional = false;
            serviceDescriptor.ClaimTypesRequested.Add(emailAddressClaim);

            // Add email,name,upn,role claims to the metadata, basically what attributes does this 
            // web app want from the IP (identitiy provider)
            emailAddressClaim = new DisplayClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name");
            serviceDescriptor.ClaimTypesRequested.Add(emailAddressClaim);

            emailAddressClaim = new DisplayClaim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn");
            serviceDescriptor.ClaimTypesRequested.Add(emailAddressClaim);

            if (logTarget != null)
            {
                today = DateTime.Now;
                logTarget.Text = "***Test Trace***" + today.ToString() + "Metadata created" + System.Environment.NewLine + logTarget.Text;
            }

            /*-----------------------------------------------------------
              SET UP THIS WEB APPLICATION AS A SERVICE PROVIDER FOR THE 
              SECURITY TOKEN AND ITS CLAIMS -- END
            -------------------------------------------------------------*/
            return entityDescriptor;
        }
        public static string SaveFederationMetaData(string siteUrl)
        {
            string metadataXmlFilePath = null;
            // A null path makes the full overload fall back to the default folder under the
            // installation path.
            return SaveFederationMetaData(metadataXmlFilePath, siteUrl, null, null);
        }
        public static string SaveFederationMetaData(string siteUrl, X509Certificate2 certificate, TextBox logTarget)
        {
            string metadataXmlFilePath = null;
            return SaveFederationMetaData(metadataXmlFilePath, siteUrl, certificate, logTarget);
        }
        /// <summary>
        /// Creates the metadata.xml file used by the Identity Provider during the token request by the web application. The Identity Provider (ADFS) will refer to this xml file
        /// to determine how to format the tokens, what claims to include, and how to send these tokens back to the web application.
        /// </summary>
        /// <param name="metadataXmlFilePath">The folder path to store the file. The file will be named metaddata.xml</param>
        /// <param name="siteUrl">The URL of the web application that wants to communicate with the IDP</param>
        /// <param name="logTarget">Log console</param>
        /// <returns>the file path if successful, otherwise null</returns>
        internal static string SaveFederationMetaData(string metadataXmlFilePath, string siteUrl, X509Certificate2 certificate, TextBox logTarget)
        {
            DateTime today;
            try
            {
                if (logTarget != null)
                {
                    today = DateTime.Now;
                    logTarget.Text = "***Test Trace***" + today.ToString() + " Saving Federation XML..." + System.Environment.NewLine + logTarget.Text;
                }
                // create the folder if it doesn't exist
                if (string.IsNullOrEmpty(metadataXmlFilePath))
                {
                    // Example: an installation path of C:\App gives C:\App\Federation
                    // Metadata\Generated\metadata.xml, and an existing file there is overwritten.
                    string metadataXmlDirectory = Path.Combine(DPRegistryController.ApplicationInstallationPath, "Federation Metadata", "Generated");
                    FileIO.CreateDirectoryTree(metadataXmlDirectory);
                    metadataXmlFilePath = Path.Combine(metadataXmlDirectory, "metadata.xml");
                }
                if (logTarget != null)
                {
                    today = DateTime.Now;
                    logTarget.Text = "***Test Trace***" + today.ToString() + " Metadata file path:" + metadataXmlFilePath + System.Environment.NewLine + logTarget.Text;
                }
                // create the metadata body
                MetadataBase metadataBase = GetMetadata(siteUrl, certificate, logTarget);
                if (metadataBase != null)
                {
                    // wash, rinse, repeat..  convert metadata to XML
                    MetadataSerializer metadataSerializer = new MetadataSerializer();
                    // A null encoding lets the writer use its default of UTF-8.
                    XmlWriter metadataXml = new XmlTextWriter(metadataXmlFilePath, null);
                    metadataSerializer.WriteMetadata(metadataXml, metadataBase);
                    // Close runs only on success; if WriteMetadata throws, the catch below leaves
                    // the writer open.
                    metadataXml.Close();
                    return metadataXmlFilePath;
                }
                else
                    return null;
            }
            catch (Exception exception)
            {
                if (logTarget != null)
                {
                    today = DateTime.Now;
                    // Any failure, including folder creation or certificate problems, is reported
                    // only through the log box and comes back as null, so callers must check for
                    // null.
                    logTarget.Text = "***Test Trace***" + today.ToString() + " " + exception.Message + " " + System.Environment.NewLine + logTarget.Text;
                }
            }
            return null;
        }
    }
}

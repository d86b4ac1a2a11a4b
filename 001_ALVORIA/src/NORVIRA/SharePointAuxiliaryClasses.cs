/*
 * Defines shapes for SharePoint REST responses in OData verbose JSON, where navigation properties
 * arrive as __deferred objects and collections carry __metadata and results. It also defines a
 * WebClient that prepares each HTTP request with the claims cookies or with fallback credentials.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.SharePoint.Client;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Tooling.Connector;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;

namespace NORVIRA
{
    public class AttachmentFiles
    {
        public Deferred3 __deferred { get; set; }
    }

   


    public class Author
    {
        public Deferred __deferred { get; set; }
    }

   


    public class CheckedOutByUser
    {
        public Deferred2 __deferred { get; set; }
    }

   


    public class Choices
    {
        public Metadata2 __metadata { get; set; }
        public List<string> results { get; set; }
    }

    


    public class ContentType
    {
        public Deferred4 __deferred { get; set; }
    }

   


    public class CookieAwareWebClient : WebClient
    {
        private MsOnlineClaimsHelper claimsHelper;
        /// <summary>
        /// This private field hides the inherited WebClient.Credentials property, so the value
        /// given to the constructor reaches requests only through GetWebRequest.
        /// </summary>
        private ICredentials Credentials;
        public CookieAwareWebClient(MsOnlineClaimsHelper inClaimsHelper, ICredentials credentials)
        {
            claimsHelper = inClaimsHelper;
            Credentials = credentials;
        }

        /// <summary>
        /// Cookie authentication wins when a claims helper exists. If reading its CookieContainer
        /// throws, or there is no helper, the stored credentials are set instead.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            HttpWebRequest webRequest = request as HttpWebRequest;
            if (webRequest != null)
            {
                // Buffering the body in memory lets the request be resent, and the 600000 ms
                // timeout allows ten minutes per request.
                webRequest.AllowWriteStreamBuffering = true;
                webRequest.Timeout = 600000;
                if (claimsHelper != null)

                    try

                    {
                        webRequest.CookieContainer = claimsHelper.CookieContainer;
                    }
                    catch
                    {
                        webRequest.Credentials = Credentials;
                    }
                else
                {
                    webRequest.Credentials = Credentials;
                }
            }
            else
            {
                // Non-HTTP requests are returned untouched.
                return request;
            }


            return request;
        }
    }
}

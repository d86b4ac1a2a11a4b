using System.Net;
using Microsoft.SharePoint.Client;

namespace NORVIRA
{
    /// <summary>
    /// Claims sign-in helper for SharePoint Online. The Microsoft Online sign-in that would fill its
    /// cookies is a sign-in service and is not rebuilt: this plain stand-in keeps the cookie
    /// container that a connection's requests share and hands it to each client request.
    /// </summary>
    public class MsOnlineClaimsHelper
    {
        public MsOnlineClaimsHelper(string inSharepointServerURL, string inUser, string inPassword, SharePointConnection inConnection)
        {
            SharepointServerURL = inSharepointServerURL;
            SharePointConnection = inConnection;
        }

        public string SharepointServerURL { get; }

        public SharePointConnection SharePointConnection { get; }

        public CookieContainer CookieContainer { get; } = new CookieContainer();

        public void clientContext_ExecutingWebRequest(object sender, WebRequestEventArgs e)
        {
            e.WebRequestExecutor.WebRequest.CookieContainer = CookieContainer;
        }
    }
}

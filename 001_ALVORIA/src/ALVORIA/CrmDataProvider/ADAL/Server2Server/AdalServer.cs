/*
 * Runs a browser sign-in for a CRM server-to-server connection kept in the ASP.NET session.
 * AdalWeb is an AdalCore that starts out needing external authentication, and it forwards any
 * value set on it into CustomAuthorizationData. On first load, AspxLoginTemplate stores an AdalWeb
 * built from the session's Tenant under "CrmS2SConnection", and on prerender it emits a script
 * that clicks the submit button. Its LoginRequest page method reads that connection's Proxy and
 * answers with an AjaxResult: the caller id, or the authorization and redirect URIs when sign-in
 * is still needed. AspxLandingTemplate later writes its own request URL into the same session
 * object's ExternalAuthenticationValue.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Windows.Forms;

using ALVORIA.CrmDataProvider.ADAL;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.WebServiceClient;
using System.Net.Http;
using Microsoft.Xrm.Sdk.Messages;
using System.Security.Principal;
using System.ServiceModel;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.Script.Services;
using System.Web.Services;
using System.Runtime.Serialization.Json;

namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    public class AdalWeb : AdalCore
    {
        /// <summary>
        /// Both constructors leave the value null while requiring external authentication, so it
        /// has to arrive later through ExternalAuthenticationValue, as the landing page does.
        /// </summary>
        public AdalWeb(Uri inCrmAddress) : base(inCrmAddress) 
        {
          _externalAuthenticationRequired = true;
          _externalAuthenticationValue = null;
        }

        //
        // Cria o objeto a partir de uma string.
        //
        public AdalWeb(string inDataCenter) : base(inDataCenter) 
        {
          _externalAuthenticationRequired = true;
          _externalAuthenticationValue = null;
        }

        //
        // Caregar o objeto a partir de uma string.
        //
        public static new AdalWeb Load(string inData)
        {
          return LoadConnection<AdalWeb>(inData);
        }

        public string ExternalAuthenticationValue
        {
          get { return _externalAuthenticationValue; }
          // Writes the value to the field and to CustomAuthorizationData, so both hold the same
          // value.
          set { _externalAuthenticationValue = value; CustomAuthorizationData.ExternalAuthenticationValue = _externalAuthenticationValue; }
        }
    }

    public class AspxLandingTemplate : System.Web.UI.Page
    {
      /// <summary>
      /// Reuses the login page's key so both pages reach the same AdalWeb in the session.
      /// </summary>
      private const string SessionKeyCrmS2SConnection = AspxLoginTemplate.SessionKeyCrmS2SConnection;

      protected void Page_Load(object sender, EventArgs e)
      {
        // Nothing happens if no connection is stored yet, for example when this page is reached
        // before the login page has loaded.
        if (Page.Session[SessionKeyCrmS2SConnection] != null)
        {
          ((AdalWeb)this.Page.Session[SessionKeyCrmS2SConnection]).ExternalAuthenticationValue = this.Page.Request.Url.ToString();
          OrganizationWebProxyClient prx = ((AdalWeb)this.Page.Session[SessionKeyCrmS2SConnection]).OrganizationWebProxyClient;
        }
      }
    }

    public class AspxLoginTemplate : System.Web.UI.Page
    {
      /// <summary>
      /// Internal so the landing page can share this key.
      /// </summary>
      internal const string SessionKeyCrmS2SConnection = "CrmS2SConnection";
      private const string SessionKeyTenantUri = "TenantUri";
      private const string SessionKeySubmitButtonId = "SubmitButtonId";

      protected override void OnPreRender(EventArgs e)
      {
        base.OnPreRender(e);
        this.Page.ClientScript.RegisterClientScriptInclude("JS_INCLUDE_CRM", "http://clientscript.local.microsoftcrmlabs.com/_static/_common/scripts/crmcommon.js");
        // The script clicks the element whose id is held in SubmitButtonId, so that session entry
        // must be set before prerender.
        string strJS = @"<script type='text/javascript' language='javascript'> 
                         document.getElementById('" + this.SubmitButtonId + @"').click(); 
                         </script>";
        // strJS already holds its own script tags, so the last argument does not add them.
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "JS_REGISTER_CLICK_LOGIN", strJS, false);
      }

      public Uri Tenant
      {
        get
        {
          // Yields null when no tenant has been stored in the session.
          return (Uri)this.Page.Session[SessionKeyTenantUri];
        }
        set
        {
          this.Page.Session[SessionKeyTenantUri] = value;
        }
      }

      public string SubmitButtonId 
      {
        get
        {
          return this.Page.Session[SessionKeySubmitButtonId].ToString();
        }
        set
        {
          this.Page.Session[SessionKeySubmitButtonId] = value;
        }
      }

      /// <summary>
      /// Creates the session connection lazily from Tenant on first access, so Tenant must already
      /// be set.
      /// </summary>
      private AdalWeb _crms2s
      {
        get
        {
          if (Page.Session[SessionKeyCrmS2SConnection] == null)
          {
            this.Page.Session[SessionKeyCrmS2SConnection] = new AdalWeb(this.Tenant);
            // Reading the property again finds the entry just stored, so the log handler is
            // attached to that same instance.
            _crms2s.LogHandler = new Action<string>(this.Log);
          }
          return (AdalWeb)this.Page.Session[SessionKeyCrmS2SConnection];
        }
      }

      public void Log(string inMsg)
      {
      }

      protected void Page_Load(object sender, EventArgs e)
      {
        // The read is kept for its effect: it makes sure the session connection exists before
        // LoginRequest is called.
        AdalWeb crmS2SWas = _crms2s;
      }

      /// <summary>
      /// Callable by GET from page script, with session access so it can reach the stored
      /// connection.
      /// </summary>
      [System.Web.Script.Services.ScriptMethod(UseHttpGet = true)]
      [System.Web.Services.WebMethod(EnableSession = true)]
      public static object LoginRequest()
      {
        try
        {
          // If no connection is stored, this is null and the resulting exception is reported by
          // the general catch.
          AdalWeb crmS2SWas = (AdalWeb)HttpContext.Current.Session[SessionKeyCrmS2SConnection];
          OrganizationWebProxyClient prx = crmS2SWas.Proxy;
          return new AjaxResult { Success = true, PayLoad = prx.CallerId.ToString() };
        }
        catch (ExternalAuthenticationRequiredException aarx)
        {
          // Sign-in is still required, so the client gets the request id and the URIs it needs to
          // send the user to authenticate.
          return new AjaxResult
          {
            Success = false,
            PayLoad = aarx.Message,
            AdalInstanceId = aarx.AdalRequestId,
            AuthenticationUri = aarx.AuthorizationUri.ToString(),
            RedirectUri = aarx.RedirectUri.ToString(),
          };
        }
        catch (Exception x)
        {
          // Any other failure returns only its message.
          return new AjaxResult { Success = false, PayLoad = x.Message };
        }
      }
    }

    /// <summary>
    /// Result shape returned to the page script; PayLoad holds the caller id on success or the
    /// error message otherwise.
    /// </summary>
    public class AjaxResult
    {
      public bool Success { get; set; }
      public string AuthenticationUri { get; set; }
      public string RedirectUri { get; set; }
      public Guid AdalInstanceId { get; set; }
      public string PayLoad { get; set; }
    }

    public class AdalWebAppUserRoleException : AdalException
    {
        public AdalWebAppUserRoleException(string message, Exception innerException) : 
            base(AdalErrors[retrievePrivilegeForUserError] + Environment.NewLine + message, innerException) 
        {
            // Copies the CRM fault's error code only when the inner exception is an organization
            // service fault; otherwise ErrorCode keeps its default.
            if (innerException is FaultException<OrganizationServiceFault>)
            {
            ErrorCode = (innerException as FaultException<OrganizationServiceFault>).Detail.ErrorCode;
            }
        }

        private string forWebAppId;
        public string WebAppId
        {
            get { return forWebAppId; }
            set { forWebAppId = value; }
        }
    }
}

/*
 * Supports CRM document management on SharePoint in three ways: it trades ADFS credentials for
 * sign-in cookies at a relying party, creates sharepointdocumentlocation records through the CRM
 * communicator, and creates SharePoint folders. Folder creation first goes through the shared
 * SPConnection built by NORVIRA.SharePointConnection.HookToNORVIRA. It falls back to a CSOM
 * ClientContext loop only if that path throws or leaves no connection; the loop retries, picks a
 * free "(n)" name, and on the last attempt strips an ampersand and recurses. Every method traces
 * the same way: a member tracer starts only when debugging is active, errors and their inner chain
 * are logged, Debugger.ThrowOnException chooses between rethrowing and returning a default, and
 * the finally block stops the tracer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using Microsoft.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Tokens;
using System.ServiceModel.Channels;
using System.Web;
using ALVORIA.CrmDataProvider.SPHelper;
using Microsoft.Xrm.Sdk.Messages;
using System.Net;
using System.IO;
using System.Threading;
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.WebService;
using System.Linq.Expressions;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.PerfectCoding;
using NORVIRA;
using ALVORIA.CrmDataProvider.CrmSOAPSchema;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider
{
    public partial class DirectoryInfo
    {
        #region Classes & Enums & Virtuals

        /// <summary>
        /// Pairs a location's display name with its SharePoint URL. Both values are fixed in the
        /// constructor through private setters, so an instance never changes afterwards, and
        /// converting one to a string gives just the name.
        /// </summary>
        public class CrmSharePointLocation
        {
            private string _LocationName;
            private string _SharePointUrl;

            public CrmSharePointLocation(string locationName, string sharePointUrl)
            {
                this.SetLocationName(locationName);
                this.SetSharePointUrl(sharePointUrl);
            }
            public string LocationName
            {
                get { return this._LocationName; }
            }

            private void SetLocationName(string value)
            {
                this._LocationName = value;
            }

            public string SharePointUrl
            {
                get { return this._SharePointUrl; }
            }

            private void SetSharePointUrl(string value)
            {
                this._SharePointUrl = value;
            }

            public override string ToString()
            {
                return LocationName;
            }
        }
        public enum ReturnType { PathWithoutDocLib, PathWithDocLib }
        #endregion

        /// <summary>
        /// Signs in to a relying party through ADFS and returns the cookies it sets. A bearer token
        /// is issued over WS-Trust with username credentials, wrapped in a
        /// RequestSecurityTokenResponse and posted to inEndPoint as a wsignin1.0 form. If anything
        /// before the post fails, it returns null (or rethrows when ThrowOnException is set). A
        /// failing post is ignored, and the container is returned holding whatever cookies it got.
        /// </summary>
        [MethodName("GetCookieforADFSAuth")]
        public System.Net.CookieContainer GetCookieforADFSAuth(string inADFSURL, string inEndPoint, string inUsername, string inpassword)
        {
            IDebugger _classtracer = null;
            if (Debugger.DebuggingIsActive)
            {
                _classtracer = (IDebugger)Debugger.UserDebugger.StartMemberDebugging("GetCookieforADFSAuth", null);

            }


            GenericXmlSecurityToken genToken = null;
            // The WS-Trust metadata path is appended straight to the ADFS base, so a trailing
            // slash on inADFSURL would give a doubled slash before "issue".
            string issueUrl = inADFSURL + "/issue/wstrust/mex";
            if (Debugger.DebuggingIsActive)
            {
                if (_classtracer != null)
                    _classtracer.Information("GetCookieforADFSAuth - Trying to retrieve token");

            }

            string validFrom;

            string validTo = "";

            RequestSecurityToken rst = new RequestSecurityToken();
            System.Net.HttpWebRequest httpRequest = null;

            // ret only carries the closing message passed to StopMemberDebugging in the finally
            // block; it never affects the returned value.
            string ret = string.Empty;


            System.Net.CookieContainer cookieContainer = null;
            try
            {

                //***ADFS AUTHENTICATION : GETTING TOKEN FOR ADFS

                string adfsEndPoint;


                adfsEndPoint = issueUrl;


                // TransportWithMessageCredential sends the username and password as message
                // credentials over an HTTPS transport, so the ADFS address has to be https.
                Binding bind = new Microsoft.IdentityModel.Protocols.WSTrust.Bindings.UserNameWSTrustBinding(SecurityMode.TransportWithMessageCredential);
                var wsTrustFactory = new WSTrustChannelFactory(bind, new EndpointAddress(adfsEndPoint));
                wsTrustFactory.Credentials.UserName.UserName = inUsername;
                wsTrustFactory.Credentials.UserName.Password = inpassword;

                var requestChannel = wsTrustFactory.CreateChannel();

                rst.RequestType = RequestTypes.Issue;
                // AppliesTo names the relying party the token is issued for. The same inEndPoint
                // is later the post target and the wctx value, so the token audience matches the
                // address the token is presented to.
                rst.AppliesTo = new EndpointAddress(inEndPoint);
                // A bearer token carries no proof key, which is what allows it to be presented
                // simply by embedding it in the posted form below.
                rst.KeyType = KeyTypes.Bearer;



                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        _classtracer.Information("GetCookieforADFSAuth - Calling WSTrustChannelFactory.Issue");

                }
                // The result is cast to GenericXmlSecurityToken because its raw TokenXml and its
                // ValidFrom and ValidTo values are all needed to build the response posted below.
                genToken = (GenericXmlSecurityToken)requestChannel.Issue(rst);

                // ValidFrom and ValidTo are written in the sortable form and then suffixed with
                // "Z", as the Created and Expires values of the posted lifetime are read as UTC
                // date-times whatever the thread culture.
                validFrom = string.Format("{0:s}", genToken.ValidFrom) + "Z";

                validTo = string.Format("{0:s}", genToken.ValidTo) + "Z";

                // This rebuilds a RequestSecurityTokenResponse (lifetime, AppliesTo, the raw
                // token XML as the requested token) to post as wresult.
                string SOAPBody = string.Format(@"<t:RequestSecurityTokenResponse xmlns:t=""http://schemas.xmlsoap.org/ws/2005/02/trust""><t:Lifetime><wsu:Created xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">{0}</wsu:Created><wsu:Expires xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">{1}</wsu:Expires></t:Lifetime><wsp:AppliesTo xmlns:wsp=""http://schemas.xmlsoap.org/ws/2004/09/policy""><wsa:EndpointReference xmlns:wsa=""http://www.w3.org/2005/08/addressing""><wsa:Address>{2}</wsa:Address></wsa:EndpointReference></wsp:AppliesTo><t:RequestedSecurityToken>{3}</t:RequestedSecurityToken></t:RequestSecurityTokenResponse>", validFrom, validTo, inEndPoint, genToken.TokenXml.OuterXml);

                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        _classtracer.Information("GetCookieforADFSAuth - receieved token.");

                }

                httpRequest = System.Net.WebRequest.Create(inEndPoint) as System.Net.HttpWebRequest;
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";

                // A fresh container is attached before sending; HttpWebRequest stores the
                // response's cookies into it, and this same object is what the method returns.
                httpRequest.CookieContainer = new System.Net.CookieContainer();
                // Redirects are not followed, so GetResponse returns the sign-in response itself
                // and the cookies it sets are captured here.
                httpRequest.AllowAutoRedirect = false;

                Stream requestStream = httpRequest.GetRequestStream();
                // The form fields follow WS-Federation passive sign-in: wa names the action, wctx
                // carries the endpoint and wresult carries the token response. Each value is
                // URL-encoded because the SOAP body contains characters such as '<', '&' and '='.
                string request = string.Format("wa=wsignin1.0&wctx={0}&wresult={1}", HttpUtility.UrlEncode(inEndPoint), HttpUtility.UrlEncode(SOAPBody));
                byte[] buffer = UTF8Encoding.UTF8.GetBytes(request);
                requestStream.Write(buffer, 0, buffer.Length);
                requestStream.Close();


                // This inner try only keeps a failing post from reaching the outer catch; the
                // container is returned either way, possibly empty.
                try
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("GetCookieforADFSAuth - Posting");
                    }

                    // we call getResponse, so that cookies can be extracted
                    System.Net.HttpWebResponse webResponse = httpRequest.GetResponse() as System.Net.HttpWebResponse;
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("GetCookieforADFSAuth - Post complete, Cookie Count=" + webResponse.Cookies.Count.ToString());
                    }
                    webResponse.Close();
                }
                catch (Exception)
                {

                }
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        _classtracer.Information("GetCookieforADFSAuth - Posting Response Final Count=" + httpRequest.CookieContainer.Count.ToString());
                }

                cookieContainer = httpRequest.CookieContainer;

                #region Debug Information
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                    {
                        if (cookieContainer != null)
                        {
                            ret = "Returning cookie container with " + cookieContainer.ToString();
                        }
                        else
                            ret = "Returning no cookie container";
                    }
                }
                #endregion

                return cookieContainer;
            }
            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                    {
                        _classtracer.Error(exc);
                        for (Exception e = exc.InnerException; e != null; e = e.InnerException)
                        {
                            _classtracer.InnerError(e);
                        }
                        _classtracer.LastException = exc;
                    }
                }

                // With ThrowOnException set the error goes to the caller; otherwise failure is
                // reported by returning null.
                if (Debugger.ThrowOnException)
                {
                    throw exc;
                }
                #region Debug Information
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                    {
                        if (cookieContainer != null)
                        {
                            ret = "Returning default cookie container";
                        }
                        else
                            ret = "Returning no cookie container";
                    }
                }
                #endregion
                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                    {
                        _classtracer.StopMemberDebugging(ret);

                    }
                }
            }
        }
        /// <summary>
        /// Creates a sharepointdocumentlocation record through fek.CrmCommunicator and returns its
        /// new id, or Guid.Empty when creation fails and ThrowOnException is off. The record points
        /// to its regarding record, an Incident when regardingobject is true and another document
        /// location when it is false, only when regardingobjectid is not empty. The parent is set
        /// only when locationtype is non-empty.
        /// </summary>
        [MethodName("CreateDocumentLocation")]
        private Guid CreateDocumentLocation(string locationtype, Guid parentsiteorlocation, bool regardingobject, Guid regardingobjectid, string name, string relativeurl)
        {

            #region Tracer Code
            IDebugger _classtracer = null;
            if (Debugger.DebuggingIsActive)
            {
                _classtracer = (IDebugger)Debugger.UserDebugger.StartMemberDebugging("CreateDocumentLocation", null);

            }
            #endregion
            string ret = string.Empty;
            try
            {
                #region Debug Information
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        _classtracer.Information("Creating Document Location : Type : " + locationtype + ";parameter ID : " + parentsiteorlocation.ToString() + ";Name : " + name + ";Relative URL : " + relativeurl);
                }
                #endregion
                Microsoft.Xrm.Sdk.Entity doclocation = new Microsoft.Xrm.Sdk.Entity();

                doclocation.LogicalName = Sharepointdocumentlocation.EntityLogicalName;// "sharepointdocumentlocation";
                doclocation.Attributes.Add("name", name);
                // locationtypecode is an option set and always takes the SharePointSite option,
                // whatever locationtype says.
                doclocation.Attributes.Add("locationtypecode", new Microsoft.Xrm.Sdk.OptionSetValue((int)Sharepointdocumentlocation.Locationtypecode.SharePointSite));

                // Guid.Empty means no regarding record, so the attribute is left out entirely
                // instead of being set to an empty reference.
                if (regardingobjectid != Guid.Empty)
                {
                    if (regardingobject)
                    {
                        doclocation.Attributes.Add("regardingobjectid", new Microsoft.Xrm.Sdk.EntityReference(Incident.EntityLogicalName, regardingobjectid));
                    }
                    else
                    {
                        doclocation.Attributes.Add("regardingobjectid", new Microsoft.Xrm.Sdk.EntityReference(Sharepointdocumentlocation.EntityLogicalName, regardingobjectid));

                    }


                }

                doclocation.Attributes.Add("relativeurl", relativeurl);
                // locationtype is used as the parent's entity logical name in the reference. An
                // empty string leaves the parent out, and a null one throws here and ends in the
                // outer catch.
                if (locationtype.Length > 0)
                {
                    doclocation.Attributes.Add("parentsiteorlocation", new Microsoft.Xrm.Sdk.EntityReference(locationtype, parentsiteorlocation));
                }

                CreateRequest create = new CreateRequest();
                create.Target = doclocation;

                CreateResponse createResult = null;
                try
                {
                    #region Debug Information
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("Go to Create using Direct Link");
                    }
                    #endregion
                    // The response's id is the key of the newly created record and becomes the
                    // return value.
                    createResult = (CreateResponse)fek.CrmCommunicator.Execute(create);
                    #region Debug Information
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("Generating Return");
                    }
                    #endregion
                }
                catch (Exception efe)
                {
                    // Rethrowing passes the failure to the outer catch, which logs it and then
                    // either rethrows or returns Guid.Empty.
                    throw efe;
                }
                Guid result = createResult.id;
                #region Debug Information
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        ret = "Returning " + result.ToString();
                }
                #endregion
                return result;
            }
            catch (Exception exc)
            {


                #region Debug Information
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                    {
                        _classtracer.Error(exc);
                        for (Exception e = exc.InnerException; e != null; e = e.InnerException)
                        {
                            _classtracer.InnerError(e);
                        }
                        _classtracer.LastException = exc;
                    }
                }
                #endregion

                if (Debugger.ThrowOnException)
                {
                    throw exc;
                }
                #region Debug Information
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        ret = "Returning default";
                }
                #endregion
                return Guid.Empty;
            }
            finally
            {

                #region Debug Information
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                    {
                        _classtracer.StopMemberDebugging(ret);
                    }
                }
                #endregion
            }
        }
        #region Create Subfolder
        /// <summary>
        /// Creates inSubFolderName below serverRelativeURl and returns true on success, with
        /// outActualSubFolderName set to the name actually created. It first tries the shared
        /// SPConnection and returns that result directly. If that path throws or produces no
        /// connection, a CSOM loop renames the folder on a clash and retries up to the configured
        /// attempt count. It returns false, or rethrows when ThrowOnException is set, once every
        /// attempt has failed.
        /// </summary>
        [MethodName("CreateSharepointFolder")]
        public bool CreateSharepointSubFolder(string serverURL, string serverRelativeURl, string inSubFolderName, ICredentials credentials, out string outActualSubFolderName, string inURLExceptionList, bool inDisableContextApi = false, bool inPreloadLists = true)

        {

            #region Tracer
            IDebugger _classtracer = null;

            if (Debugger.DebuggingIsActive)
            {
                _classtracer = (IDebugger)Debugger.UserDebugger.StartMemberDebugging("Create sharepoint Sub Folder", null);

            }
            #endregion

            // Assigned first because it is an out parameter and every exit, including the early
            // error returns, must have set it.
            outActualSubFolderName = inSubFolderName;

            try
            {

                // The attempt count starts at 5 and is replaced by the SPConnectAttempts setting,
                // whose default is "15"; only a setting that fails to parse leaves 5 in place.
                int attempts = 5;
                try
                {
                    var tmp = int.Parse(fel.GetValue("SPConnectAttempts", "15"));
                    attempts = tmp;

                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("Setting_SPConnectAttempts=" + attempts);
                    }
                }
                catch (Exception)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("Setting_SPConnectAttempts fail - using hard coded 5");
                    }
                }

                string acceptType = "";
                string customerType = "";
                string customerIdType = "";

                try
                {
                    // Joins the site URL and the relative path with exactly one slash, e.g.
                    // "…/sites/a/" and "/Docs" give "…/sites/a/Docs". This combined URL is also
                    // the one the fallback ClientContext opens.
                    if (!string.IsNullOrWhiteSpace(serverRelativeURl))
                    {
                        string tmpURLsettingEl = serverURL.TrimEnd('/') + '/' + serverRelativeURl.TrimStart('/');
                        serverURL = tmpURLsettingEl;

                    }

                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("Creating New Folder by Hooking to SP ");
                    }

                    // An existing CSOM connection is re-hooked in place; otherwise a new
                    // SharepointSwitch is built around a fresh hook. Either way SPConnection is
                    // shared state that later calls reuse.
                    if (SPConnection?.CSOM != null)
                    {
                        // The credentials are cast to NetworkCredential; any other type throws
                        // here, and the catch below then sends the call on to the fallback loop.
                        SPConnection.CSOM = NORVIRA.SharePointConnection.HookToNORVIRA(SPConnection.CSOM, ffj, ffk, serverURL, inSubFolderName, false
                            , ((NetworkCredential)credentials).UserName, ((NetworkCredential)credentials).Password, ((NetworkCredential)credentials).Domain
                            , acceptType, customerType, customerIdType
                            , ffn, ffo, ffm, inURLExceptionList, null, inDisableContextApi, inPreloadLists, false
                            , fek.InitParameters.Server2ServerSharepointEnabled, fek.InitParameters.Server2ServerSharepointConnection);
                    }
                    else
                    {

                        SPConnection = new SharepointSwitch(SharePointConnection.HookToNORVIRA(SPConnection?.CSOM, ffj, ffk, serverURL, inSubFolderName, false
                            , ((NetworkCredential)credentials).UserName, ((NetworkCredential)credentials).Password, ((NetworkCredential)credentials).Domain
                            , acceptType, customerType, customerIdType
                            , ffn, ffo, ffm, inURLExceptionList, null, inDisableContextApi, inPreloadLists, false
                            , fek.InitParameters.Server2ServerSharepointEnabled, fek.InitParameters.Server2ServerSharepointConnection)
                            , null, Debugger.DebuggingIsActive, null);
                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                            _classtracer.Information("Done - Creating New Folder");
                    }
                    // A connection that is still null after hooking also falls through to the
                    // fallback loop.
                    if (SPConnection != null)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            if (_classtracer != null)
                                _classtracer.Information("Trying to create subfolder in Sharepoint Object");
                            //OK reusing item
                        }
                        // On this path the connection's result is returned as it is, with 15
                        // passed as its own count, and the fallback loop never runs.
                        return SPConnection.CreateSharepointSubFolder(serverRelativeURl, inSubFolderName, out outActualSubFolderName, 15);

                    }
                }
                catch (Exception exc)
                {
                    #region Debug Infomation

                    // Failures of the connection path are only traced, not rethrown, so control
                    // continues into the CSOM loop.
                    if (Debugger.DebuggingIsActive)
                    {
                        if (_classtracer != null)
                        {
                            _classtracer.Error(exc);
                            for (Exception e = exc.InnerException; e != null; e = e.InnerException)
                            {
                                _classtracer.InnerError(e);
                            }
                            _classtracer.LastException = exc;
                        }
                    }
                    #endregion

                }
                // Each pass is one attempt. A success sets tries to attempts, so the increment at
                // the end of the pass makes the loop exit.
                int tries = 0;
                do
                {
                    try
                    {

                        //OK not reusing item - repeat old CRM 2016 createSubFolder code
                        if (Debugger.DebuggingIsActive)
                        {
                            if (_classtracer != null)
                                _classtracer.Information("Logging into Sharepoint site : attempt " + tries);


                        }

                        // A new ClientContext is built on every attempt, so nothing from a failed
                        // pass carries over.
                        ClientContext clientContext = new ClientContext(serverURL); //Site

                        // Hosts containing ".sharepoint.com" get claims cookies from
                        // MsOnlineClaimsHelper on every outgoing request; other hosts receive the
                        // credentials directly.
                        if (serverURL.ToLower().Contains(".sharepoint.com"))
                        {
                            MsOnlineClaimsHelper helper = new MsOnlineClaimsHelper(serverURL, ((NetworkCredential)credentials).UserName, ((NetworkCredential)credentials).Password);

                            clientContext.ExecutingWebRequest += new EventHandler<WebRequestEventArgs>(helper.clientContext_ExecutingWebRequest);
                        }
                        else
                        {

                            clientContext.Credentials = credentials;
                        }

                        if (clientContext.Web == null)
                        {
                            clientContext.Load(clientContext.Web);
                            clientContext.ExecuteQuery();
                        }

                        #region Tracer

                        if (Debugger.DebuggingIsActive)
                        {
                            if (_classtracer != null)
                                _classtracer.Information("Retriving Website with server relative URL ");
                        }

                        #endregion

                        // Loading the parent first means a missing parent fails the attempt before
                        // any naming work is done.
                        Folder parentfolder = clientContext.Web.GetFolderByServerRelativeUrl(serverRelativeURl);

                        clientContext.Load(parentfolder);
                        clientContext.ExecuteQuery();

                        #region Tracer 
                        if (Debugger.DebuggingIsActive)
                        {
                            if (_classtracer != null)
                                _classtracer.Information("Actual New Folder Name : " + inSubFolderName);

                        }
                        #endregion

                        // A probe's ExecuteQuery succeeds only when a folder with that name
                        // exists, so reaching the next line means the name is taken. The first
                        // probe that throws leaves inSubFolderName at a free name, and the empty
                        // catch ends the search.
                        try
                        {
                            int counter = 1;

                            Folder testexist = clientContext.Web.GetFolderByServerRelativeUrl(serverRelativeURl + "/" + inSubFolderName);
                            clientContext.Load(testexist);
                            clientContext.ExecuteQuery();
                            // The first clash appends "(1)", so "Case" becomes "Case(1)".
                            inSubFolderName = inSubFolderName + "(" + counter + ")";

                            #region Tracer 
                            if (Debugger.DebuggingIsActive)
                            {
                                if (_classtracer != null)
                                    _classtracer.Information("New Folder Name : " + inSubFolderName);

                            }
                            #endregion

                            // Probes "(1)" through "(499)". When counter reaches 500 the loop
                            // exits with "(500)" in hand, and that name is used without being
                            // probed.
                            do
                            {
                                testexist = clientContext.Web.GetFolderByServerRelativeUrl(serverRelativeURl + "/" + inSubFolderName);
                                clientContext.Load(testexist);
                                clientContext.ExecuteQuery();
                                counter++;
                                // Removes the previous suffix, which is two brackets plus the
                                // digits of counter - 1, then appends the new one. For example,
                                // "Case(1)" exists, counter becomes 2, three characters go to give
                                // "Case", and the name becomes "Case(2)". Likewise "Case(9)" with
                                // counter 10 becomes "Case(10)".
                                inSubFolderName = inSubFolderName.Substring(0, inSubFolderName.Length - 2 - (counter - 1).ToString().Length); //new name minus "(counter)"
                                inSubFolderName = inSubFolderName + "(" + counter + ")";
                                #region Tracer 
                                if (Debugger.DebuggingIsActive)
                                {
                                    if (_classtracer != null)
                                        _classtracer.Information("New Folder Name : " + inSubFolderName);
                                }
                                #endregion
                            }
                            while (counter < 500);

                        }
                        catch (Exception)
                        {

                        }
                        #region Tracer 
                        if (Debugger.DebuggingIsActive)
                        {
                            if (_classtracer != null)
                                _classtracer.Information("Final Folder Name : " + inSubFolderName);

                        }
                        #endregion

                        // Creates the folder under the loaded parent; a clash or server error here
                        // throws into the retry handler below.
                        parentfolder.Folders.Add(inSubFolderName);
                        parentfolder.Update();
                        clientContext.ExecuteQuery();
                        tries = attempts;
                    }
                    catch (Exception exc)
                    {
                        #region TRacer
                        if (Debugger.DebuggingIsActive)
                        {
                            if (_classtracer != null)
                                _classtracer.Information("Pause, and try again - Error : " + exc.Message);

                        }
                        #endregion
                        // Pauses for a random 1000 to 2999 ms before the next attempt, randomised
                        // so that concurrent retries do not line up.
                        Thread.Sleep(new Random().Next(1000, 3000));
                        // Only the last attempt gets special handling. If the name contains an
                        // ampersand, the last one is removed and the whole method is called again,
                        // e.g. "A&B&C" retries as "A&BC". Each recursion removes one more
                        // ampersand until none remain, and the recursion's actual name becomes the
                        // result. Without an ampersand, the last error is wrapped and thrown to
                        // the outer catch.
                        if ((tries + 1) == attempts)
                        {
                            if (inSubFolderName.Contains("&"))
                            {
                                int lasti = inSubFolderName.LastIndexOf("&");
                                inSubFolderName = inSubFolderName.Remove(lasti, 1);
                                if (!CreateSharepointSubFolder(serverURL, serverRelativeURl, inSubFolderName, credentials, out outActualSubFolderName, ffl, inDisableContextApi, inPreloadLists))
                                {
                                    return false;
                                }
                                // After a successful recursive call, tries++ brings tries up to
                                // attempts, so the loop ends and this name is reported.
                                inSubFolderName = outActualSubFolderName;

                            }
                            else
                            {
                                throw new Exception("Failed to connect to Sharepoint server. Last error was " + exc.Message, exc);
                            }

                        }
                    }
                    tries++;
                }
                while (tries < attempts);
                outActualSubFolderName = inSubFolderName;
                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        _classtracer.Information("Sharepoint Subfolder -个 Creation Success");
                }
                return true;

            }
            catch (Exception exc)
            {
                #region Tracer

                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                    {
                        _classtracer.Error(exc);
                        for (Exception e = exc.InnerException; e != null; e = e.InnerException)
                        {
                            _classtracer.InnerError(e);
                        }
                        _classtracer.LastException = exc;
                    }
                }
                #endregion
                // Outer failures, including the wrapped final error, are logged and then either
                // rethrown or reported as false, depending on Debugger.ThrowOnException.
                if (Debugger.ThrowOnException)
                {
                    throw exc;
                }

                if (Debugger.DebuggingIsActive)
                {
                    if (_classtracer != null)
                        _classtracer.Information("Sharepoint Subfolder Creation Failed");
                }
                return false;


            }
            finally
            {

                #region Tracer
                if (Debugger.DebuggingIsActive)
                {
                    // Stops the tracer on every exit, including returns from the connection path
                    // and from the recursive branch.
                    _classtracer?.StopMemberDebugging();
                }
                #endregion
            }
        }
        #endregion


        /// <summary>
        /// Certificate validation callback that accepts a server certificate only when the SSL
        /// policy reported no errors.
        /// </summary>
        public static bool TrustAllCertificateCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {

            return errors == System.Net.Security.SslPolicyErrors.None;

        }
    }
}

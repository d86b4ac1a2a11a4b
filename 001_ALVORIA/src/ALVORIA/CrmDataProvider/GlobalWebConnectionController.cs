/*
 * Hands each web session a connector object of a caller-chosen type T that wraps a
 * ManagedConnection, and decides from the request URL and client IP whether a request needs the
 * IFD path. WebConnectionControllerInstance runs entirely under one static lock. It builds a
 * session key from product, session token and optional mail, and looks for a stored instance ID in
 * the session and, for mail callers, in a static dictionary shared by all sessions. It then either
 * re-activates that ManagedConnection instance or builds a new T by reflection, wires a fresh
 * connection into its named property, configures it from session entries, the request URL and
 * optional override credentials, resets it and asks for the current CRM user. ExtractServerFromUrl
 * and CheckValidLocalHostUrl supply the server name, and the two IFD checks compare the client
 * address against an IP list.
 */
#region USING

using System;
using System.Web.SessionState;

using System.Reflection;
using System.Diagnostics;
using System.Text;
using System.Web;
using System.Collections.Generic;


using ALVORIA.CrmDataProvider.Titan;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.NetworkIO;

using ALVORIA.CrmDataProvider.Helper;
using System.Security.Principal;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

#endregion

namespace ALVORIA.CrmDataProvider {

    #region PUBLIC SEALED CLASS: GlobalWebConnectionController
    public sealed class GlobalWebConnectionController {

        #region PRIVATE VARIABLES
        /// <summary>
        /// Guards the whole body of WebConnectionControllerInstance, so the static dictionary, the
        /// static debugging flag and ManagedConnection's static active instance are changed by one
        /// request at a time.
        /// </summary>
        static object syncObject = new object();
        /// <summary>
        /// Maps mail plus session token to the ManagedConnection instance ID built for it. Being
        /// static, it outlives sessions and lets a new session with the same mail and token find an
        /// earlier ID. It is read and written only inside the lock, and only when azureUserMail is
        /// non-empty.
        /// </summary>
        private static Dictionary<string, Guid> azureRealUserInstances = new Dictionary<string, Guid>();

        /// <summary>
        /// The names of the web session's entries the controller and its web application share
        /// (their resource is not in the repository; each name stands for itself).
        /// </summary>
        private static class Resources
        {
            /// <summary>
            /// The session token: it becomes the Session value of the header string, the user-name
            /// part of every instance key and, when non-empty, the connection's OrganisationName.
            /// </summary>
            internal const string USERSESSIONTOKEN = "USERSESSIONTOKEN";
            internal const string USERSESSIONACTIONUSER = "USERSESSIONACTIONUSER";
            internal const string USERSESSIONNAME_CRMUSER = "USERSESSIONNAME_CRMUSER";
            internal const string USERSESSIONNAME_IFDIMPERSONATE = "USERSESSIONNAME_IFDIMPERSONATE";
            internal const string USERSESSIONNAME_ISIFDUSER = "USERSESSIONNAME_ISIFDUSER";
            /// <summary>
            /// Used as a prefix: the token is appended to it to form the key under which the
            /// current-user response is cached.
            /// </summary>
            internal const string USERSESSIONNAME_WHOAMI_POST_FIX = "USERSESSIONNAME_WHOAMI_POST_FIX";
            /// <summary>
            /// Appended after an underscore to an instance key; that entry holds the Guid of the
            /// connection stored under the key.
            /// </summary>
            internal const string KEY_NAME_CUIID_POST_FIX = "KEY_NAME_CUIID_POST_FIX";
        }
        #endregion

        #region PUBLIC STATIC PROPERTIES

        #region CommonResourceHeader
        /// <summary>
        /// A missing session entry, a null session or a non-string value throws inside the try and
        /// is swallowed, so the returned string still carries a Session value, just an empty one.
        /// </summary>
        public static string CommonResourceHeader(HttpSessionState inActiveSession)
        {
            string sessionToken = string.Empty;
            try
            {
                sessionToken = (string)inActiveSession[Resources.USERSESSIONTOKEN];
            }
            catch
            {
            }

            // The fragments are concatenated literally in this order, so reordering or editing any
            // Append changes the exact text callers receive.
            StringBuilder sb = new StringBuilder("application/json, text/javascript, */*; q=0.01");
            sb.Append("; charset=UTF-8");
            sb.Append("\", \"charset\": \"UTF-8");
            sb.Append("\", 'Session': '" + sessionToken + "', 'SDKVersion':'");
            sb.Append(", \"OData-Version\": \"4.0");
            return sb.ToString();
        }


        /// <summary>
        /// Passes null for all four override arguments, so no mail-keyed cache, no discovery URL
        /// override and no credential override apply; the key is just product, underscore and
        /// token.
        /// </summary>
        public static T WebConnectionControllerInstance<T>(eProduct product, string connectionAccessorMethodName, bool inDebug, HttpSessionState inActiveSession) 
        {
            return  WebConnectionControllerInstance<T>(product, connectionAccessorMethodName, inDebug, inActiveSession, null,null,null,null);
           
        }

        #region Array to CRM REST JSON Formarter
        /// <summary>
        /// Returns the T stored in the session under the instance key, creating and configuring it
        /// when needed. T needs a public parameterless constructor and a public property named
        /// connectionAccessorMethodName that holds a ManagedConnection. If either lookup fails,
        /// nothing is built and the method returns whatever the session holds under the key. For a
        /// reference T this is null when the entry was empty or cleared. HttpContext.Current must
        /// be set, since the request URL and user name are read from it.
        /// </summary>
        [MethodName("WebConnectionControllerInstance")]
        public static T WebConnectionControllerInstance<T>(eProduct product, string connectionAccessorMethodName, bool inDebug, HttpSessionState inActiveSession, string azureDiscoWebUrl, string azureUsername, string azureUserPassword, string azureUserMail) {

            HttpSessionState webSession;
            string crmUserName = string.Empty;

            object instance = null;
            string webSessionInstanceKey;
            PropertyInfo instanceAccessor;
            Guid instanceID;
            ConstructorInfo ctor;
            ALVORIAWhoAmIResponse resp;
           
            string serverName;
            // The return is inside the lock too. Otherwise a second request could switch
            // ManagedConnection's static active instance between this request's activation and its
            // use of the result.
            lock (syncObject) {
              
                // The flag is static, so each call sets debug logging for every later log line in
                // the process, including the IFD checks below, until the next call changes it.
                Debugger.DebuggingIsActive = inDebug;
                try {
               
                    if (Debugger.DebuggingIsActive) {
                        // Seeding "[NULL]" keeps the ToString comparison from throwing on a fresh
                        // session. A mismatch with the current user only logs; nothing is reset
                        // here. Failures such as a missing HttpContext user are caught and only
                        // logged.
                        if (inActiveSession[Resources.USERSESSIONACTIONUSER]==null) {
                            inActiveSession[Resources.USERSESSIONACTIONUSER] = "[NULL]";
                        }
                        if (HttpContext.Current.User.Identity.Name != inActiveSession[Resources.USERSESSIONACTIONUSER].ToString())
                        {
                          Debugger.StaticDebugger.Information("Session reset detected);");
                        }
                    }
                } catch (Exception ex) {
                    if (Debugger.DebuggingIsActive){
                        Debugger.StaticDebugger.Information("WebConnectionControllerInstance: " + ex.Message);
                    }
                }

                //REST API WEB-COnnector
                webSession = inActiveSession;
                crmUserName = string.Empty;
                try
                {
                  // The session token doubles as the CRM user name. A non-string value throws
                  // InvalidCastException, which is swallowed and leaves the name empty.
                  string restUsername = (string)webSession[Resources.USERSESSIONTOKEN];
                  crmUserName = restUsername;
                } catch
                {

                }
                if (string.IsNullOrEmpty(crmUserName))
                {
                    string aa = string.Empty;
                    crmUserName = aa;
                }
                string realUserName = azureUserMail + crmUserName;
                webSessionInstanceKey = product.ToString() + "_" + crmUserName;         
                if (!string.IsNullOrEmpty(azureUserMail))
                {
                    webSessionInstanceKey += azureUserMail;
                }
                instanceID = Guid.Empty;
                // The Guid from the session is read first and may be replaced just below.
                if (webSession[webSessionInstanceKey + "_" + Resources.KEY_NAME_CUIID_POST_FIX] != null)
                {
                    // from session
                    instanceID = (Guid)webSession[webSessionInstanceKey + "_" + Resources.KEY_NAME_CUIID_POST_FIX];
                }
                // from static cashe
                if (!string.IsNullOrEmpty(azureUserMail))
                {
                        // For mail callers the static cache wins over the session value. When the
                        // cache has no entry, instanceID becomes Guid.Empty even if the session
                        // held a Guid.
                        if (GlobalWebConnectionController.azureRealUserInstances.ContainsKey(realUserName))
                        {
                            instanceID = GlobalWebConnectionController.azureRealUserInstances[realUserName];
                        }
                        else
                        {
                            instanceID = Guid.Empty;
                        }
                }
                instance = null;
                // A new connector is built when the session has no object under the key or
                // ManagedConnection no longer knows the ID. Otherwise the stored object is reused
                // and, at most, re-activated.
                if (webSession[webSessionInstanceKey] == null || !ManagedConnection.ActivateInstanceExists(instanceID)) {

                    try
                    {
                        if (!string.IsNullOrEmpty(azureUserMail))
                        {
                            // Only traces. A missing or non-Guid application entry makes the cast
                            // throw, which is ignored, so tracing never stops the build.
                            Guid appInstanceGuid = (Guid)HttpContext.Current.Application["ActiveInstance"];
                            Trace.WriteLine("IDTEST:" + azureUserMail + Environment.NewLine +
                                "Apps INstance Guid:" + appInstanceGuid.ToString("B"));
                        }
                    } catch
                    {
                     // do nothing
                    }
                    var target = typeof(T);
                    // GetConstructor with Type.EmptyTypes finds only a public parameterless
                    // constructor, and GetProperty only a public property; either returns null
                    // when nothing matches.
                    ctor = target.GetConstructor(Type.EmptyTypes);
                    instanceAccessor = target.GetProperty(connectionAccessorMethodName);

                    if (Debugger.DebuggingIsActive)
                    {
                        Debugger.StaticDebugger.Information("Creating REST Connector");
                    }

                    try {
                        
                        if(Debugger.DebuggingIsActive)
                        {
                            Debugger.StaticDebugger.Information("Checking connection in uitya instance: " + instanceID.ToString());
                            Debugger.StaticDebugger.Information("chk. connection in edited instance");
                        }

                        // Clears both the instance entry and its Guid entry when the ID is
                        // unknown, so a stale Guid is not carried into this rebuild. If the check
                        // itself throws, only the instance entry is cleared.
                        if (!ManagedConnection.ActivateInstanceExists(instanceID))
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                Debugger.StaticDebugger.Information("Instance not found... ");
                            }
                            webSession[webSessionInstanceKey + "_" + Resources.KEY_NAME_CUIID_POST_FIX] = null;
                            webSession[webSessionInstanceKey] = null;
                        }
                    } catch {
                        webSession[webSessionInstanceKey] = null;

                        if (Debugger.DebuggingIsActive)
                        {
                            Debugger.StaticDebugger.Information("Error Checking instance. Reset Web Session Object. ");
                        }
                    }

                    // Both reflection lookups must have succeeded; if not, the session keeps
                    // whatever the check above left.
                    if (ctor != null && instanceAccessor != null) {

                        // Records the current HTTP user name, so the comparison at the top of the
                        // method sees who built this connector. A null name is replaced by
                        // "[NULL]" so that later ToString call cannot throw.
                        webSession[Resources.USERSESSIONACTIONUSER] = HttpContext.Current.User.Identity.Name;
                        if(webSession[Resources.USERSESSIONACTIONUSER] == null)
                        {
                            webSession[Resources.USERSESSIONACTIONUSER] = "[NULL]";
                        }
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("Build FormatREST Connection");

                            Debugger.StaticDebugger.Information("Product Type: " + product);
                            Debugger.StaticDebugger.Information("=================================");
                            Debugger.StaticDebugger.Information("wanted user:"+ webSession[Resources.USERSESSIONACTIONUSER].ToString());
                        }


                        // Done before ctor.Invoke, so anything T's constructor does through
                        // ManagedConnection runs with Guid.Empty activated rather than the
                        // previous request's instance.
                        ManagedConnection.ActivateInstance(Guid.Empty); //Build empty Instance for init
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("Actual instance GUID for constructor invoke  " + webSessionInstanceKey);

                        }
                        
                       // The object is stored in the session before its property is set. Every
                       // later step reads the connection back through instanceAccessor.GetValue on
                       // the session entry, so that entry must exist first.
                       instance = ctor.Invoke(null);
                       if(Debugger.DebuggingIsActive)
                        {
                            Debugger.StaticDebugger.Information("Actual instance GUID for Session  " + webSessionInstanceKey);
                           
                        }
                        webSession[webSessionInstanceKey] = instance;

                        // Both branches ask ManagedConnection for a server connection for this
                        // product and store it in the accessor property; they differ only in the
                        // last argument, which is inDebug in the first branch and true in the
                        // second.
                        if (Debugger.DebuggingIsActive)
                        {
                            //init instance
                            instanceAccessor.SetValue(webSession[webSessionInstanceKey], ManagedConnection.GetManagedConnection(product, eProductType.server, false, inDebug));
                        }
                        else
                        {
                            //init instance
                            instanceAccessor.SetValue(webSession[webSessionInstanceKey], ManagedConnection.GetManagedConnection(product, eProductType.server, false, true));
                        }
                        


                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("REST Connection Instance" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString());
                        }
                        ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.WebServiceIntegratedSecurity = true;
                        // A Guid in this session entry becomes the connection's IFD impersonation
                        // override. A value of another type makes the cast throw, which is only
                        // logged, and the connection keeps its default.
                        if (webSession[Resources.USERSESSIONNAME_IFDIMPERSONATE] != null) {
                            if (Debugger.DebuggingIsActive) {
                                Debugger.StaticDebugger.Information("AzureIFD" + webSession[Resources.USERSESSIONNAME_IFDIMPERSONATE]);
                            }
                            try {
                                ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.OverrideIFDImpersonate = (Guid)webSession[Resources.USERSESSIONNAME_IFDIMPERSONATE];
                            }
                            catch (Exception ex) {
                                if (Debugger.DebuggingIsActive) {
                                    Debugger.StaticDebugger.Error("Exception setting AzureIDF Impersonator", ex);
                                }
                            }
                        }
                        // Only a true bool switches the endpoint to ActiveDirectory and marks the
                        // connection as not IFD-connected; a null or false entry leaves both
                        // settings as they were.
                        if (webSession[Resources.USERSESSIONNAME_ISIFDUSER] != null && (bool)webSession[Resources.USERSESSIONNAME_ISIFDUSER]) {

                            if (Debugger.DebuggingIsActive) {

                                Debugger.StaticDebugger.Information("NO IFD USER");

                            }
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.OverrideEndpointType=Microsoft.Xrm.Sdk.Client.AuthenticationProviderType.ActiveDirectory;
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.IsIFDConnected = false;
                        }
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " created...");
                        }
                        // Stores the new connection's Guid next to the instance key, which is
                        // where the lookup near the top of the next call reads it.
                        webSession[webSessionInstanceKey + "_" + Resources.KEY_NAME_CUIID_POST_FIX] = ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID;
                        // Mail callers also add or overwrite their cache entry, so a later session
                        // with the same mail and token finds this ID even after this session ends.
                        if(!string.IsNullOrEmpty(azureUserMail))
                        {
                            if (GlobalWebConnectionController.azureRealUserInstances.ContainsKey(realUserName))
                            {
                                GlobalWebConnectionController.azureRealUserInstances[realUserName] =  ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID;
                            } else
                            {
                                GlobalWebConnectionController.azureRealUserInstances.Add(realUserName, ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID);
                            }
                        }
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " ORG:" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.OrganisationName);
                            // Only logs whether a token exists, never the token itself.
                            Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " Session Token:" + (string.IsNullOrEmpty(crmUserName) ? "[none]" : "[hidden]"));
                            try
                            {
                                Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " APP IDENTITY ACT USER:" + WindowsIdentity.GetCurrent().Name);
                                Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " Identity Proving User:" + WindowsIdentity.GetCurrent(true).Name);
                            }
                            catch
                            {

                            }
                        }
                        // A non-empty token is used as the organisation name; with no token, the
                        // connection keeps the name it was built with.
                        if (!string.IsNullOrEmpty(crmUserName)) {

                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.OrganisationName = crmUserName;
                        } 

                        string url = HttpContext.Current.Request.Url.ToString().ToLower();
                        serverName = ExtractServerFromUrl(url);

                        // The name is kept as VolatileServerName only when CheckValidLocalHostUrl
                        // accepts it; a null name from a URL without "://" or a dot is passed on
                        // and checked there.
                        if (CheckValidLocalHostUrl(serverName)) {
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.VolatileServerName = serverName;
                        }
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " IS localhost:" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.VolatileServerName);
                        }
                        int pos = url.IndexOf("testsystem.example");
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " Internal Test System Setting complete...");
                        }
                        //override webconfig
                        if (!string.IsNullOrEmpty(azureDiscoWebUrl))
                        {
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.DiscoveryWebServiceUrl = azureDiscoWebUrl;
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.UserName = azureUsername;
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.UserPassword = azureUserPassword;
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.CrmOnlineUserMail = azureUserMail;
                            ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InitParameters.CrmConnectionType = Helper.Definitions.eCrmConnectionType.crmLive;

                        }

                        ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).ResetConnection();
                        // Runs after ResetConnection, so the user query goes over the connection
                        // as configured above. Any override credentials must therefore be set
                        // before this point.
                        resp = ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).CrmCommunicator.GetCurrentCrmUser();
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("INSTANCE REST GUID" + ((ManagedConnection)instanceAccessor.GetValue(webSession[webSessionInstanceKey])).InstanceID.ToString() + " got resp UserID:" + resp.UserId);
                        }
                        // Caches the response per token: token "T1" stores it under the who-am-I
                        // prefix followed by "T1".
                        webSession[Resources.USERSESSIONNAME_WHOAMI_POST_FIX + crmUserName] = (ALVORIAWhoAmIResponse)resp;
                       
                        if (string.IsNullOrEmpty(azureDiscoWebUrl))
                        { 
                            try
                            {
                                webSession[Resources.USERSESSIONNAME_CRMUSER] = HttpContext.Current.User.Identity.Name.Replace('\\', '_');
                            }
                            catch
                            {
                                webSession[Resources.USERSESSIONNAME_CRMUSER] = "NO_USER";
                            }
                        }
                        else
                        {
                            webSession[Resources.USERSESSIONNAME_CRMUSER] = resp.UserId.ToString();

                        }
                    }
                } else if (ManagedConnection.ActiveInstanceID != instanceID) {
                    // Reuse path: the stored connector is returned unchanged, and its instance is
                    // activated only when another one is currently active.
                    ManagedConnection.ActivateInstance(instanceID);
                }
                // Returns the session entry, which the build path has just set or the reuse path
                // found in place.
                return (T)webSession[webSessionInstanceKey];
            }
        }
        #endregion

        /// <summary>
        /// Matches the signature of CrmWebConfig.OnLog, so configuration log messages go to the
        /// debugger only while debugging is active.
        /// </summary>
        private static void DebuggerLog(string msg)
        {
            if(Debugger.DebuggingIsActive)
            {
                Debugger.StaticDebugger.Information(msg);
            }

        }

        /// <summary>
        /// Perform an URL inspection and extract the server subdomain if possible.
        /// </summary>
        /// <param name="url">A Url to inspect for a subdomain</param>
        /// <returns>The subdomain of the input URL</returns>
        public static String ExtractServerFromUrl(String url) {
            int start = url.IndexOf("://");
            if (start > -1) {
                var end = url.IndexOf(".", start + 3);
                if (end > start) {
                    start += 3;
                    return (url.Substring(start, end - start));
                } 
            }
            return null;
        }
        #endregion

       #region PUBLIC STATIC METHODS

        /// <summary>
        /// Returns false outright unless the authentication strategy is crmHosted. Under crmHosted
        /// it returns false when the IP list loads and contains the client address, and true when
        /// the address is absent, when the list cannot be read or when any step throws, because
        /// retbool then stays false and !retbool is returned.
        /// </summary>
        public static bool CheckUserIsIFDUser() {

            string servername;
            if (Debugger.DebuggingIsActive) {
                Debugger.StaticDebugger.Information("Checking if user is locally called...");
            }
            String url = HttpContext.Current.Request.Url.ToString().ToLower();
            servername = ExtractServerFromUrl(url);
            if (Debugger.DebuggingIsActive) {
                Debugger.StaticDebugger.Information("Extraced Servername from URL " + servername);
            }
            CheckValidLocalHostUrl(servername);
            int pos = url.IndexOf("testsystem.example");

            if (Debugger.DebuggingIsActive) {
                Debugger.StaticDebugger.Information("Intern Test System Setting complete...");
            }
            bool retbool = false;
            if (Debugger.DebuggingIsActive) {
                Debugger.StaticDebugger.Information("loading IP-List...");
            }
            if (Debugger.DebuggingIsActive) {
                ALVORIA.CrmDataProvider.Titan.CrmWebConfig.OnLog += DebuggerLog;
            }
            if (CrmWebConfig.AuthenticationStrategy == Definitions.eCrmConnectionType.crmHosted) {
                if (Debugger.DebuggingIsActive) {
                    Debugger.StaticDebugger.Information("IS ON AUTH STRAT IFD....");
                }
                try {


                    if (Debugger.DebuggingIsActive) {
                        Debugger.StaticDebugger.Information("New Global Connector");
                    }
                    // A new IPList is read on every call; nothing is cached between requests.
                    IPList list = new IPList();
                    if (list.ReadCRM_IFD_IPList()) {
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("Reading IP's ...");
                        }

                        String ip = HttpContext.Current.Request.UserHostAddress;
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("User IP:" + ip);
                        }
                        if (list.CheckNumber(ip)) {
                            retbool = true;
                            if (Debugger.DebuggingIsActive) {
                                Debugger.StaticDebugger.Information("NO NEED FOR IFD: User IP:" + ip + " LOCAL CONNECTOR");
                            }
                            return false;
                        } else {
                            if (Debugger.DebuggingIsActive) {
                                Debugger.StaticDebugger.Information("NEED IFD MODE: User IP:" + ip + " REMOTE CONNECTOR");
                            }
                        }

                    }
                } catch (Exception ex) {
                    if (Debugger.DebuggingIsActive) {
                        Debugger.StaticDebugger.Information("Exception set OUTSIDE IFD: " + ex.Message);
                    }
                }
            } else {
                return false;
            }
            return !retbool;
        }
        /// <summary>
        /// Unlike CheckUserIsIFDUser, the strategy is not checked, and the failure default is
        /// reversed. A listed address gives false, an unlisted one true, and an unreadable list or
        /// any exception gives false.
        /// </summary>
        public static bool CheckUserIsIFDUserIPOnly() {
            if (Debugger.DebuggingIsActive) {
                Debugger.StaticDebugger.Information("Checking IFD mode by IP only...");
            }
            try {
                if (Debugger.DebuggingIsActive) {
                    Debugger.StaticDebugger.Information("New Global Connector");
                }
                IPList list = new IPList();
                if (list.ReadCRM_IFD_IPList()) {
                    if (Debugger.DebuggingIsActive) {
                        Debugger.StaticDebugger.Information("Reading IP's ...");
                    }

                    String ip = HttpContext.Current.Request.UserHostAddress;
                    if (Debugger.DebuggingIsActive) {
                        Debugger.StaticDebugger.Information("User IP:" + ip);
                    }
                    if (list.CheckNumber(ip)) {
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("NO NEED FOR IFD: User IP:" + ip + " LOCAL CONNECTOR");
                        }
                        return false;
                    } else {
                        if (Debugger.DebuggingIsActive) {
                            Debugger.StaticDebugger.Information("NEED IFD MODE: User IP:" + ip + " REMOTE CONNECTOR");
                        }
                        return true;
                    }

                }
            } catch (Exception ex) {
                if (Debugger.DebuggingIsActive) {
                    Debugger.StaticDebugger.Information("Exception set OUTSIDE IFD: " + ex.Message);
                }
            }
            return false;
        }
        #endregion

        #region PUBLIC STATIC METHODS
        /// <summary>
        /// A non-null name without "localhost" is accepted at once. Otherwise the CRM offline port
        /// is read from ManagedConnection.Instance, even for a null name, and the name is accepted
        /// only if it contains "localhost:" plus that port. With port 2525, "localhost:2525" gives
        /// true, "localhost" gives false and null gives false.
        /// </summary>
        public static bool CheckValidLocalHostUrl(string inServerName) {
            if (inServerName != null && inServerName.ToLower().IndexOf("localhost") == -1) {
                return (true);
            }
            else {
                int port = ManagedConnection.Instance.InitParameters.CrmOfflinePort;
                if (!string.IsNullOrEmpty(inServerName)) {
                    if (inServerName.ToLower().IndexOf("localhost" + ":" + port.ToString()) > -1) {
                        return (true);
                    }
                }
            }
            return (false);
        }
        #endregion
        #endregion

    }
    #endregion
}

using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
namespace NORVIRA {
public static class RESTFunctions {
/// <summary>
/// Common Rest authentication/authorization operations<br />
/// Need to ensure that the puclic API call is authenticated and authorized (via FormDigest) before submitting
/// </summary>
/// <param name="debuggerguid">GUID of the plugin debugger to use; empty uses the user debugger</param>
public static void EnsureRequest(HttpWebRequest inRequest, string inSPSiteUrl, ICredentials inCredentials, ADFSCookieController _cookieController, Guid debuggerguid, RESTOptions inOptions = null) {
IDebugger debugger = null;
if (Debugger.DebuggingIsActive) {
// Guid.Empty selects the user debugger; any other GUID selects that plugin's debugger.
if (debuggerguid == Guid.Empty) {
debugger = Debugger.UserDebugger.StartMemberDebugging("Server.EnsurePostReset", null);
} else {
debugger = Debugger.PluginDebugger(debuggerguid).StartMemberDebugging("Server.EnsurePostReset", null);
}
}
try {
RESTOptions options = inOptions;
// Null options fall back to the shared defaults for the header choice below.
if (options == null) {
options = SharePointConnection.RESTDefaultOptions;
}
/// 08/09/2016 If using Forms Authentication, the UA is required
if (options.EnableFormsBased) {
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("Adding UA request header");
}
inRequest.UserAgent = "NONISV|Contoso|GovernanceEnforcer/1.0";
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("[DONE] Adding UA request header");
}
} else {
/// 25/09/2016 If not using user agent, but sharepoint sends a 403 the header is already added. We need to remove it.
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("Not adding UA request header");
}
// A request sent again after a 403 may still carry the header from the forms path, so it is
// removed here.
if (!String.IsNullOrEmpty(inRequest.Headers.AllKeys.FirstOrDefault(x => x == "User-Agent"))) {
inRequest.UserAgent = null;
}
}
/// If it is a POST or PUT should post a GetContextWebInformation
if ((inRequest.Method == "POST") || (inRequest.Method == "PUT")) {
// Need to add Digest if is not already added
string sdigest = SharePointConnection.GetFormDigest(inSPSiteUrl, inCredentials, _cookieController, debuggerguid, inOptions);
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("POST/PUT - Digest is: " + (sdigest == null ? "null" : "set"));
}
// A write without a digest would be rejected, so it fails here before sending.
if (sdigest == null) {
throw new ArgumentException("Request Digest not correctly initialized!");
}
// Adding Request Digest if is not already added
if (String.IsNullOrEmpty(inRequest.Headers.AllKeys.FirstOrDefault(x => x == "X-RequestDigest"))) {
inRequest.Headers.Add("X-RequestDigest", sdigest);
} else {
inRequest.Headers["X-RequestDigest"] = sdigest;
}
}
/// 21/09/2016 If using ADFS we need to retrieve cookies via this process
/// http://stackoverflow.com/questions/27855238/using-cookie-container-with-httpwebrequest
EnsureAuthentication(inRequest, inCredentials, _cookieController, debuggerguid);
} catch (Exception ex) {
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Error("Error in EnsurePostSet: ", ex);
}
throw ex;
} finally {
// Stops member debugging on both success and failure.
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.StopMemberDebugging();
}
}
}
/// <summary>
/// Cookies take precedence over credentials; explicit credentials take precedence over default
/// ones.
/// </summary>
public static void EnsureAuthentication(HttpWebRequest inRequest, ICredentials inCredentials, ADFSCookieController _cookieController, Guid debuggerguid) {
IDebugger debugger = null;
if (Debugger.DebuggingIsActive) {
if (debuggerguid == Guid.Empty) {
debugger = Debugger.UserDebugger.StartMemberDebugging("SharePointConnection.EnsureAuthentication", null);
} else {
debugger = Debugger.PluginDebugger(debuggerguid).StartMemberDebugging("SharePointConnection.EnsureAuthentication", null);
}
}
try {
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("Ensuring Authentication");
}
/// 21/09/2016 If using ADFS we need to retrieve cookies via this process
if ((_cookieController != null) && (_cookieController.IsCookieEnabledScenario)) {
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("Cookie Controller Found");
}
inRequest.CookieContainer = _cookieController.GetCookies(ADFSCookieController.eCookieType.SharePoint);
} else {
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("Cookie Controller Not Found");
}
if (inCredentials != null) {
// Turned off so the passed credentials are the ones sent.
inRequest.UseDefaultCredentials = false;
inRequest.Credentials = inCredentials;
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("Credentials are passed as parameter");
}
} else {
inRequest.UseDefaultCredentials = true;
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Information("Credentials are default");
}
}
}
} catch (Exception ex) {
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.Error("Error in EnsurePostSet: ", ex);
}
throw ex;
} finally {
if (Debugger.DebuggingIsActive && (debugger != null)) {
debugger.StopMemberDebugging();
}
}
}
}
}

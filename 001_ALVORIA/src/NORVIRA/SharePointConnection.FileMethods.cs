/*
 * Performs SharePoint file operations through the client object model: changing a file's owner or
 * author, checking a file in, testing whether a file exists, and downloading a file into memory.
 * Most methods share the same flow. They open an optional debugger session, pass the URL through
 * ApplyRedirects, and build the shared clientContext on first use. They then turn the absolute URL
 * into a server-relative path and queue Load calls that only take effect when ExecuteQuery sends
 * them. Failures are logged, then either rethrown when Debugger.ThrowOnException is set or turned
 * into false or null. The methods share the clientContext, clientWeb and _persitantInitParameters
 * state, and the existence check needs that connection to exist already.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Security;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.SharePoint.Client;
using System.Net;
using File = Microsoft.SharePoint.Client.File;
using Folder = Microsoft.SharePoint.Client.Folder;
using System.Runtime.Serialization.Json;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        #region Specific sharepoint file methods
        /// <summary>
        /// Changes the owner of a file in SharePoint.
        /// </summary>
        /// <param name="inFullFileName">The full URL of the file.</param>
        /// <param name="inAssignToUser">The user (email or login name, optionally with domain) to assign the file to.</param>
        /// <param name="inUpnPrefix">An optional prefix for the user name.</param>
        /// <returns></returns>
        [MethodName("ChangeOwnerOfFile")]
        public bool ChangeOwnerOfFile(string inFullFileName, string inAssignToUser, string inUpnPrefix = null)
        {
            // msg stays null when debugging is off, and every logging line tests both the flag and
            // msg, so no logging happens then. An empty contextInstanceId selects the user
            // debugger, and any other value selects the plugin debugger for that instance.
            IDebugger msg = null;
            if (Debugger.DebuggingIsActive)
            {
                // Alternatively you can use Debugger.PluginDebugger() to get a better experience 
                // when you are inside a plugin context.
                if (contextInstanceId == Guid.Empty)
                    msg = Debugger.UserDebugger.StartMemberDebugging("ChangeOwnerOfFile");
                else
                    msg = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("ChangeOwnerOfFile");
            }

            // Handed to StopMemberDebugging in the finally block, and only filled in while
            // debugging, so it stays empty otherwise.
            string returnMessage = string.Empty;
            try
            {
                // Apply redirects
                inFullFileName = ApplyRedirects(inFullFileName);

                // The connection is built only on the first call that finds no context, using this
                // file's URL and the stored init parameters. Later calls reuse clientContext, so
                // the site it was built for stays fixed.
                if (clientContext == null)
                {
                    if (Debugger.DebuggingIsActive && msg != null) msg.Information("Creating connection");

                    InitializeConnection(SharePointUser, SharePointPassword, SharePointDomain,
                        new Uri(inFullFileName), _persitantInitParameters.inGuid,
                        _persitantInitParameters.inServerNameWithSites, _persitantInitParameters.inRelativeUrl, null,
                        _persitantInitParameters.inHomeRealmAdfs, _persitantInitParameters.inAuthAdfs,
                        _persitantInitParameters.inRelyingPartyTrustIdentifiersCrm, _persitantInitParameters.inRelyingPartyTrustIdentifiersSP,
                        _persitantInitParameters.inAlternativeSPConfiguration, _persitantInitParameters.inURLExceptionList,
                        true, null, false, true, _persitantInitParameters.inEnableFormsAuthentication, _persitantInitParameters.inAdalEnabled, _persitantInitParameters.inAdalConnection);
                }

                //Remove default ports
                inFullFileName = StripDefaultPortsFromUrl(inFullFileName);
                // Ports are stripped before the prefix comparison below, so a URL carrying an
                // explicit default port still matches the configured server's authority.
                if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"Striped default port urleada: " + inFullFileName);

                string filePath = inFullFileName;
                // GetLeftPart(Authority) keeps only the scheme, host and any non-default port of
                // SharepointServerURL. Cutting that prefix from the file URL leaves the
                // server-relative path, for example /sites/a/Docs/x.docx. A URL on another host is
                // left whole and will likely fail the lookup.
                string internalContext = new Uri(SharepointServerURL).GetLeftPart(UriPartial.Authority).ToLowerInvariant();
                if (filePath.ToLowerInvariant().StartsWith(internalContext.ToLowerInvariant()))
                    filePath = filePath.Substring(internalContext.Length);

                if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"deleting this from url: " + filePath);

                // ExecuteQuery is the round trip that resolves the file. A missing path or access
                // error raises here and lands in the outer catch, which returns false or rethrows.
                Microsoft.SharePoint.Client.File spFile = clientContext.Web.GetFileByServerRelativeUrl(filePath);
                clientContext.Load(spFile);
                clientContext.ExecuteQuery();

                if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"inAssignToUser: " + inAssignToUser);

                if ((inAssignToUser ?? string.Empty).IndexOf("\\") > -1)
                {
                    try
                    {
                        if (Debugger.DebuggingIsActive && msg != null) msg.Information(inAssignToUser + @" has a \ so converting it to upn");

                        string[] parts = inAssignToUser.Split('\\');
                        inAssignToUser = parts[1] + @"@" + parts[0];

                        if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"inAssignToUser: " + inAssignToUser);
                    }
                    catch { }
                }

                // clientWeb is cached on the instance, so the web is loaded from the server only
                // once per connection.
                if (clientWeb == null)
                {
                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"Get web info");

                    clientWeb = clientContext.Web;
                    clientContext.Load(clientWeb);
                    clientContext.ExecuteQuery();
                }

                if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"clientWeb.EnsureUser(" + inUpnPrefix + inAssignToUser + ")");
                // The prefix is prepended as is, and a null prefix adds nothing. EnsureUser
                // resolves the login to a site user, which is the object the author fields
                // require.
                var adDomainUser = clientWeb.EnsureUser(inUpnPrefix + inAssignToUser);
                if (adDomainUser != null)
                {
                    // Loading the user here makes its Email, LoginName and Title readable below.
                    // Title is needed by the SaveAttributes path.
                    clientContext.Load(adDomainUser);
                    clientContext.ExecuteQuery();
                    // Reading the user's properties for the log must not abort the owner change,
                    // so any error here is ignored.
                    try
                    {
                        if (Debugger.DebuggingIsActive && msg != null)
                        {
                            msg.Information(@"adDomainUser.Email: " + adDomainUser.Email);
                            msg.Information(@"adDomainUser.LoginName: " + adDomainUser.LoginName);
                        }
                    }
                    catch { }
                }
                else
                {
                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"adDomainUser is null!");
                    return false;
                }

                bool finalResult = false;

                // Without an ADAL desktop connection, the list item is updated through the client
                // object model. Otherwise the change goes through SaveAttributes with the user's
                // display title as the Author value.
                if (AdalDesktopConnection == null)
                {
                    // NON Adal update with sharepoint SDK
                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"Get ListItem from file");

                    // ListItemAllFields is the library list item behind the file. Its fields hold
                    // the author metadata, so it must be loaded before fields are assigned.
                    ListItem item = spFile.ListItemAllFields;
                    clientContext.Load(item);
                    clientContext.ExecuteQuery();

                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"Switch ids");

                    // Both Owner and Author receive the resolved user object rather than a string,
                    // so SharePoint stores a proper user reference.
                    item["Owner"] = adDomainUser;
                    item["Author"] = adDomainUser;


                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"Finish update");
                    // Update only queues the change; ExecuteQuery commits it, and an error there
                    // reaches the outer catch.
                    item.Update();
                    clientContext.Load(item);
                    clientContext.ExecuteQuery();


                    // This re-read happens only while debugging and only logs values. A failure is
                    // logged and does not change the result.
                    if (Debugger.DebuggingIsActive && msg != null)
                    {
                        msg.Information(@"Updated, file should have now a new Author");
                        try
                        {
                            Microsoft.SharePoint.Client.File spFileUpdated = clientContext.Web.GetFileByServerRelativeUrl(filePath);
                            clientContext.Load(spFileUpdated);
                            clientContext.ExecuteQuery();

                            ListItem updatedItem = spFile.ListItemAllFields;
                            clientContext.Load(updatedItem);
                            clientContext.ExecuteQuery();

                            msg.Information(@"Author is (after): " + (updatedItem["Owner"] as FieldUserValue)?.Email + " - " + (updatedItem["Owner"] as FieldUserValue)?.LookupValue);
                            msg.Information(@"Editor is (after): " + (updatedItem["Author"] as FieldUserValue)?.Email + " - " + (updatedItem["Author"] as FieldUserValue)?.LookupValue);
                        }
                        catch (Exception e)
                        {
                            msg.Error("Could not get check the author after the change.", e);
                        }
                    }
                }
                else
                {
                    // This path sends just the Author field, keyed by the original full file name,
                    // and leaves the Owner field untouched.
                    SaveAttributes(inFullFileName, new Dictionary<string,object>()
                    {
                        {"Author", adDomainUser.Title}
                    });
                }

                // Reaching this line means every server call above succeeded, so true is returned.
                finalResult = true;
                if (Debugger.DebuggingIsActive && msg != null)
                    returnMessage = @"Returning: " + finalResult;
                return finalResult;
            }
            catch (Exception ex)
            {
                // The outer exception and every inner exception are logged in order. The outer one
                // is stored as LastException for the debugger.
                if (Debugger.DebuggingIsActive && msg != null)
                {
                    msg.Error(ex);
                    for (var err = ex.InnerException; err != null; err = err.InnerException)
                        msg.InnerError(err);

                    msg.LastException = ex;
                }

                // ThrowSpecialized is given the chance to raise an SPChangeOwnerException. If it
                // returns instead, the original exception is rethrown with its stack intact.
                if (Debugger.ThrowOnException)
                {
                    SPException.ThrowSpecialized<SPChangeOwnerException>(ex);
                    throw;
                }

                // Without ThrowOnException, callers see only false, and the cause is visible only
                // through the debugger.
                if (Debugger.DebuggingIsActive && msg != null)
                    returnMessage = @"Returning: " + false;
                return false;
            }
            finally
            {
                // Runs on every exit, including returns and throws, so each started debugging
                // session is closed.
                if (Debugger.DebuggingIsActive && msg != null)
                    msg.StopMemberDebugging(returnMessage);
            }
        }

        /// <summary>
        /// Checkins the file using client.svc
        /// </summary>
        /// <param name="inFullFileName">Name of the in full file.</param>
        /// <param name="inCheckinComment">The in checkin comment.</param>
        /// <param name="inCheckinType">Type of the in checkin.</param>
        /// <returns></returns>
        [MethodName("ChangeOwnerOfFile")]
        public bool CheckinFile(string inFullFileName, string inCheckinComment = "Checkin by Automerge", CheckinType inCheckinType = CheckinType.MajorCheckIn)
        {
            IDebugger msg = null;
            if (Debugger.DebuggingIsActive)
            {
                // Alternatively you can use Debugger.PluginDebugger() to get a better experience 
                // when you are inside a plugin context.
                if (contextInstanceId == Guid.Empty)
                    msg = Debugger.UserDebugger.StartMemberDebugging("CheckinFile");
                else
                    msg = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("CheckinFile");
            }

            string returnMessage = string.Empty;
            // Stays false unless the check-in request succeeds.
            bool finalResult = false;
            try
            {
                // Apply redirects
                inFullFileName = ApplyRedirects(inFullFileName);

                // Same lazy connection setup as the owner change, so the first file checked in
                // decides which site the context targets.
                if (clientContext == null)
                {

                    if (Debugger.DebuggingIsActive && msg != null) msg.Information("Creating connection");

                    InitializeConnection(SharePointUser, SharePointPassword, SharePointDomain,
                        new Uri(inFullFileName), _persitantInitParameters.inGuid,
                        _persitantInitParameters.inServerNameWithSites, _persitantInitParameters.inRelativeUrl, null,
                        _persitantInitParameters.inHomeRealmAdfs, _persitantInitParameters.inAuthAdfs,
                        _persitantInitParameters.inRelyingPartyTrustIdentifiersCrm,
                        _persitantInitParameters.inRelyingPartyTrustIdentifiersSP,
                        _persitantInitParameters.inAlternativeSPConfiguration, _persitantInitParameters.inURLExceptionList,
                        true, null, false, true, _persitantInitParameters.inEnableFormsAuthentication, _persitantInitParameters.inAdalEnabled, _persitantInitParameters.inAdalConnection);
                }

                //Remove default ports
                inFullFileName = StripDefaultPortsFromUrl(inFullFileName);

                if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"Striped default port urleada: " + inFullFileName);

                // Same conversion to a server-relative path: the scheme and authority of the
                // configured server are cut off when they prefix the URL, compared without regard
                // to case.
                string filePath = inFullFileName;
                string internalContext = new Uri(SharepointServerURL).GetLeftPart(UriPartial.Authority).ToLowerInvariant();
                if (filePath.ToLowerInvariant().StartsWith(internalContext.ToLowerInvariant()))
                    filePath = filePath.Substring(internalContext.Length);

                if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"deleting this from url: " + filePath);

                // Loading the file first means a bad path fails before any check-in is attempted.
                Microsoft.SharePoint.Client.File spFile = clientContext.Web.GetFileByServerRelativeUrl(filePath);
                clientContext.Load(spFile);
                clientContext.ExecuteQuery();

                try
                {
                    // The comment is cut to at most 1023 characters by TrimToLength before it is
                    // sent. The check-in itself only happens on the following ExecuteQuery.
                    spFile.CheckIn(inCheckinComment.TrimToLength(1023), inCheckinType);
                    clientContext.ExecuteQuery();
                    finalResult = true;
                }
                catch (Exception checkinException)
                {
                    if (Debugger.DebuggingIsActive && msg != null)
                        msg.Error("Could not checkin: " + inFullFileName, checkinException);

                    // A failed check-in is rethrown as SPCheckinException through
                    // ThrowSpecialized. Its message states that the file itself was updated. The
                    // exception then passes through the outer catch, which logs it and rethrows or
                    // returns false.
                    SPException.ThrowSpecialized<SPCheckinException>("Could not checkin: " + inFullFileName + ", but the file was updated", checkinException);
                    // Reached only if ThrowSpecialized returns without throwing.
                    finalResult = false;
                }


                if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"Finish update");

                if (Debugger.DebuggingIsActive && msg != null)
                    returnMessage = @"Returning: " + finalResult;
                return finalResult;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && msg != null)
                {
                    msg.Error(ex);
                    for (var err = ex.InnerException; err != null; err = err.InnerException)
                        msg.InnerError(err);

                    msg.LastException = ex;
                }

                // Unlike the owner change, errors here are rethrown unchanged, without a
                // specialized exception.
                if (Debugger.ThrowOnException)
                {
                    throw;
                }

                if (Debugger.DebuggingIsActive && msg != null)
                    returnMessage = @"Returning: " + false;
                return false;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && msg != null)
                    msg.StopMemberDebugging(returnMessage);
            }
        }

        /// <summary>
        /// Checks if a file exists in sharepoint by its server relative url.
        /// </summary>
        /// <param name="inServerRelativeFileUrl">The server relative url for the file.</param>
        /// <returns></returns>
        /// <remarks>
        /// You must create a sharepoint connection first.
        /// </remarks>
        [MethodName("FileExistsSharePoint")]
        public bool FileExistsSharePointByRelativeUrl(string inServerRelativeFileUrl,out Microsoft.SharePoint.Client.File spFile, out string actualPathUsed)
        {
            IDebugger msg = null;
            if (Debugger.DebuggingIsActive)
            {
                // Alternatively you can use Debugger.PluginDebugger() to get a better experience 
                // when you are inside a plugin context.
                if (contextInstanceId == Guid.Empty)
                    msg = Debugger.UserDebugger.StartMemberDebugging("FileExistsSharePointByRelativeUrl");
                else
                    msg = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("FileExistsSharePointByRelativeUrl");
            }

            string returnMessage = string.Empty;
            // Both out values are set before any work, so every exit, including failures, leaves
            // them defined.
            actualPathUsed = string.Empty;
            spFile = null;

            bool finalResult = false;
            try
            {
                // Apply redirects
                inServerRelativeFileUrl = ApplyRedirects(inServerRelativeFileUrl);

                // Every error inside this block is swallowed, for example a missing file, an
                // absent connection, a null URL or an unloaded web URL. Each of these yields
                // false, so the outer catch handles little beyond ApplyRedirects failures.
                try
                {
                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"inServerRelativeFileUrl: " + inServerRelativeFileUrl);

                    var serverRelativeFileUrl = inServerRelativeFileUrl;
                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"inServerRelativeFileUrl2: " + serverRelativeFileUrl);

                    // Slashes are trimmed and case is ignored before the comparison. A path not
                    // already under the web's server-relative URL gets that URL prepended, so
                    // /Docs/x.docx on web /sites/a becomes /sites/a/Docs/x.docx. A root web trims
                    // to empty, matches every path, and adds nothing.
                    if (!serverRelativeFileUrl.ToLowerInvariant().Trim('/').StartsWith(clientContext.Web.ServerRelativeUrl.ToLowerInvariant().Trim('/')))
                    {
                        serverRelativeFileUrl = (clientContext.Web.ServerRelativeUrl + serverRelativeFileUrl).Replace("//", "/");
                    }

                    // Web.ServerRelativeUrl must already be loaded on the context for the check
                    // above, which is why an existing connection is required.
                    Microsoft.SharePoint.Client.File foundSpFile = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeFileUrl);
                    clientContext.Load(foundSpFile);
                    clientContext.ExecuteQuery();

                    if (Debugger.DebuggingIsActive && msg != null) msg.Information(@"foundSpFile.ServerRelativeUrl: " + foundSpFile.ServerRelativeUrl);

                    // The result comes from the server's Exists flag rather than from a missing
                    // exception alone.
                    finalResult = foundSpFile.Exists;

                    // Both out values are set only after a successful round trip. On failure they
                    // stay null and empty.
                    spFile = foundSpFile;
                    actualPathUsed = serverRelativeFileUrl;
                }
                catch { }

                if (Debugger.DebuggingIsActive && msg != null)
                    returnMessage = @"Returning: " + finalResult;
                return finalResult;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && msg != null)
                {
                    msg.Error(ex);
                    for (var err = ex.InnerException; err != null; err = err.InnerException)
                        msg.InnerError(err);

                    msg.LastException = ex;
                }

                if (Debugger.ThrowOnException)
                {
                    throw;
                }

                if (Debugger.DebuggingIsActive && msg != null)
                    returnMessage = @"Returning: " + false;
                return false;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && msg != null)
                    msg.StopMemberDebugging(returnMessage);
            }
        }
        #endregion

        #region Files functions

        /// <summary>
        /// Downloads the file from share point.
        /// </summary>
        /// <param name="inCompleteUrl">The in complete URL.</param>
        /// <param name="throwIfLocked">Throw if the file is locked by a user.</param>
        /// <returns></returns>
        [Obsolete("DownLoadFileFromSharepoint is deprecated, please use DownFromFullUrl instead.")]
        [MethodName("DownLoadFileFromSharepoint")]
        public MemoryStream DownLoadFileFromSharepoint(string inCompleteUrl, bool throwIfLocked = false)
        {
            IDebugger msg = null;
            if (Debugger.DebuggingIsActive)
            {
                // Alternatively you can use Debugger.PluginDebugger() to get a better experience 
                // when you are inside a plugin context.
                if (contextInstanceId == Guid.Empty)
                    msg = Debugger.UserDebugger.StartMemberDebugging("DownLoadFileFromSharepoint");
                else
                    msg = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("DownLoadFileFromSharepoint");
            }

            try
            {
                // Apply redirects
                inCompleteUrl = ApplyRedirects(inCompleteUrl);

                //Remove default ports
                if (!inCompleteUrl.ToLowerInvariant().StartsWith(SharepointServerURL.ToLowerInvariant()))
                    inCompleteUrl = StripDefaultPortsFromUrl(inCompleteUrl, contextInstanceId);

                string serverRelativeUrl = null;
                // StartsWithUrl tests the URL against the context-aware server URL. On a match it
                // outputs the server-relative part, which is what the second overload downloads.
                if (inCompleteUrl.StartsWithUrl(SharepointServerURLContextAware(inCompleteUrl), out serverRelativeUrl))
                {
                    inCompleteUrl = CheckUrl(inCompleteUrl);
                    // Delegates to the overload that takes explicit context and credentials,
                    // passing this instance's connection, credentials cast to NetworkCredential,
                    // the claims helper and the lock flag.
                    return DownLoadFileFromSharepoint(SharepointServerURL, serverRelativeUrl, clientContext, (NetworkCredential)SharepointCredentials, claimsHelper, throwIfLocked);
                }

                // A URL outside the configured server is reported as a mismatch. ThrowSpecialized
                // may raise SPServerContextMismatchException, and the plain exception is thrown if
                // it returns.
                Exception mismatchException = new Exception(@"The Sharepoint Url that you are trying to download the file from: " + inCompleteUrl + @" does not match the you definitions inside the configurations for the plugin: " + SharepointServerURL + @".");
                SPException.ThrowSpecialized<SPServerContextMismatchException>(mismatchException);
                throw mismatchException;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && msg != null)
                {
                    msg.Error(ex);
                    for (var err = ex.InnerException; err != null; err = err.InnerException)
                        msg.InnerError(err);

                    msg.LastException = ex;
                }

                // This overload then returns null instead of throwing, including for errors coming
                // from the delegated download.
                if (Debugger.ThrowOnException)
                {
                    throw;
                }

                if (Debugger.DebuggingIsActive && msg != null)
                    msg.Information("No memory stream retrieved.");
                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && msg != null)
                    msg.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Downloads the file from share point.
        /// </summary>
        /// <param name="inSPServer">The in sp server.</param>
        /// <param name="inRelativeFolderAndFileName">Name of the in relative folder and file.</param>
        /// <param name="context">The client context.</param>
        /// <param name="inCredentials">The in credentials.</param>
        /// <param name="inClaimsHelper">The in claims helper.</param>
        /// <param name="throwIfLocked">Throw if the file is locked by a user.</param>
        /// <returns></returns>
        [Obsolete("DownLoadFileFromSharepoint is deprecated for NON Adal!, please use DownFromFullUrl instead.")]
        [MethodName("DownLoadFileFromSharepoint")]
        public MemoryStream DownLoadFileFromSharepoint(string inSPServer, string inRelativeFolderAndFileName, ClientContext context, NetworkCredential inCredentials, MsOnlineClaimsHelper inClaimsHelper = null, bool throwIfLocked = false)
        {
            IDebugger msg = null;
            if (Debugger.DebuggingIsActive)
            {
                // Alternatively you can use Debugger.PluginDebugger() to get a better experience 
                // when you are inside a plugin context.
                if (contextInstanceId == Guid.Empty)
                    msg = Debugger.UserDebugger.StartMemberDebugging("DownLoadFileFromSharepoint");
                else
                    msg = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging("DownLoadFileFromSharepoint");
            }

            try
            {
                // Apply redirects
                inSPServer = ApplyRedirects(inSPServer);
                // Redirects are applied to both the server and the path before they are used.
                inRelativeFolderAndFileName = ApplyRedirects(inRelativeFolderAndFileName);

                string serverRelativeUrl = inRelativeFolderAndFileName;

                // MRemoveWebUrlAndItsDomainFromPath reduces the given path to the form
                // GetFileByServerRelativeUrl expects, using the passed context. Doubled slashes
                // are then collapsed.
                serverRelativeUrl = MRemoveWebUrlAndItsDomainFromPath(context, serverRelativeUrl, msg);

                Microsoft.SharePoint.Client.File file = context.Web.GetFileByServerRelativeUrl(serverRelativeUrl.Replace(@"//", @"/"));

                // The stream is handed to the caller on success, so the caller owns and disposes
                // it.
                MemoryStream memoryStream = new MemoryStream();

                try
                {
                    // The existence check uses the instance's clientContext and the untouched
                    // input path. When it reports false, the method skips the download and returns
                    // null instead of throwing.
                    if (FileExistsSharePoint(clientContext, inRelativeFolderAndFileName))
                    {
                        if (throwIfLocked)
                        {
                            // This line tests only msg, not the debugging flag, and msg is
                            // non-null only while debugging.
                            if (msg != null) msg.Information(@"throwIfLocked is activated checking if the file is checked out");

                            try
                            {
                                bool checkedOut = true;
                                int maxTry = 0;

                                Microsoft.SharePoint.Client.File spFile = file;
                                context.Load(spFile);
                                context.ExecuteQuery();

                                // LockedByUser is loaded for each pass. An unset server object
                                // means no one holds the file, so the loop ends and the download
                                // continues. Otherwise SPJSONFileLockedException is thrown with
                                // the FileIsLocked code, the file name and the locker's login.
                                while (checkedOut && maxTry < 120 /* try 2 minutes each 1 sec*/)
                                {
                                    var user = spFile.LockedByUser;
                                    context.Load(user);
                                    context.ExecuteQuery();

                                    if (user?.ServerObjectIsNull ?? true)
                                    {
                                        if (Debugger.DebuggingIsActive && msg != null)
                                            msg.Information(@"The file is not checkOut");
                                        break;
                                    }
                                    else
                                    {
                                        throw new SPJSONFileLockedException(@"The file: " + inRelativeFolderAndFileName + @" is locked by user: " + user?.Email)
                                        {
                                            ErrorCode = (int)SPException.eSPException.FileIsLocked,
                                            FileName = inRelativeFolderAndFileName,
                                            User = user?.LoginName
                                        };
                                    }
                                }
                            }
                            catch (SPJSONFileLockedException)
                            {
                                // The lock exception is rethrown, but any other failure in the
                                // lock check is ignored and the download goes ahead.
                                throw;
                            }
                            catch { }
                        }

                        ClientResult<System.IO.Stream> data = null;
                        // OpenBinaryStream only queues the request. data.Value is filled by the
                        // ExecuteQuery that follows, and must not be read before it.
                        data = file.OpenBinaryStream();
                        context.Load(file);
                        context.ExecuteQuery();

                        if (data != null)
                            data.Value.CopyTo(memoryStream);

                        if (Debugger.DebuggingIsActive && msg != null) msg.Information("Final memoryStream.Length: " + memoryStream.Length);

                        if (memoryStream.CanSeek)
                        {
                            // The copy leaves the position at the end, so the stream is rewound to
                            // let callers read from the first byte.
                            memoryStream.Seek(0, SeekOrigin.Begin);
                        }

                        return memoryStream;
                    }
                }
                catch (Exception x)
                {
                    // Download errors are logged and rethrown. The outer catch rethrows them too,
                    // so this overload always propagates failures whatever ThrowOnException says.
                    if (Debugger.DebuggingIsActive && msg != null)
                        msg.Error("There was an unknown error downloading the file", x);
                    throw;
                }

                if (Debugger.DebuggingIsActive && msg != null) msg.Information("No memory stream retrieved.");
                // Reached only when the file was reported as not existing.
                return null;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && msg != null)
                    msg.StopMemberDebugging();
            }
        }

        #endregion
    }
}

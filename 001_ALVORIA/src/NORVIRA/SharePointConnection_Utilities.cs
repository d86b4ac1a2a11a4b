/*
 * Checks for and creates folders and files on a SharePoint site through a CSOM ClientContext, as
 * part of SharePointConnection. VerifySharepointFolderExists applies redirects, trims and
 * re-encodes the path, and prefixes it with the web's server-relative url. It treats a successful
 * load as proof that the folder exists. It can then look for a free numbered name and create
 * missing segments level by level with retries, and it ends by calling itself to confirm the
 * result. FileExistsSharePoint runs its path through ApplyRedirects and
 * MRemoveWebUrlAndItsDomainFromPath before loading the file, and AsyncUpload unpacks an object
 * array and starts a PUT upload. The folder check uses the instance's clientContext and the cache
 * from ReturnParentCache, and both checks trace only when Debugger.DebuggingIsActive.
 */
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.DirectoryServices;
using System.IdentityModel.Selectors;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Security.Claims;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Xml.Serialization;

namespace NORVIRA
{
    #region Verify if exists on sharepoint

    public partial class SharePointConnection
    {
        /// <summary>
        /// Verifies if a path exists on a sharepoint site.  Before that, applys all redirects using ApplyRedirects method 
        /// </summary>
        /// <param name="server">Server address</param>
        /// <param name="path">Directory Path</param>
        /// <param name="createIfNotExists">Flag that indicates if we must create the folders if they not exists</param>
        /// <param name="actualPath">The actual path, adjusted to a reachable URL</param>
        /// <param name="inMaxRetries">If it is necessary to create folders, this is the number of attempts to create each folder.  Note that this definition will be applied to each level of folders that was created</param>
        /// <param name="inRenameIfExists">If the folder doesnt exists, it will be created, if exists, it will be renamed into the same folder.  This is useful when the folder exists, but for a reason we don't want to get a list of files of this folder, but create a new one</param>
        /// <returns>Boolean</returns>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("VerifySharepointFolderexists")]
        public bool VerifySharepointFolderExists(string server, string path, ClientContext context, bool createIfNotExists, out string actualPath, int inMaxRetries = 5, bool inRenameIfExists = false)
        {
            // lPath holds the encoded, server-relative form of whatever is being probed at the
            // moment: the target, then each rename candidate, then each parent during creation.
            // actualPath gets the caller's path first because an out parameter must be assigned
            // before any return or throw, and it keeps that value unless the creation branch
            // replaces it.
            string lPath = default(string);
            actualPath = path;
            //------------------------------------------------------------------------------
            //the return flag
            var returnResult = false;
            //------------------------------------------------------------------------------
            //gets a instance to a debugger for this method (if the debugger is null, the method will continue to run, without debugging any message)
            IDebugger debugger = null;
            // No tracing happens unless debugging is active. The user debugger is chosen when contextInstanceId
            // is empty, and the plugin debugger for contextInstanceId otherwise.
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging(nameof(VerifySharepointFolderExists), null);
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(nameof(VerifySharepointFolderExists), null);
            }

            //try catch to execute the method 
            try
            {
                try
                {
                    //----------------------------------------------------------------------------------
                    server = ApplyRedirects(server);

                    path = ApplyRedirects(path);

                    // A null context falls back to the instance's clientContext. Only if that is
                    // also null is a new login done with the stored _persitantInitParameters,
                    // after which clientContext is read again and used as the context.
                    if (context == null)
                        context = clientContext;

                    if (context == null)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("No client context available, logging in");

                        //call the login method
                        InitializeConnection(SharePointUser, SharePointPassword, SharePointDomain, new Uri(server), _persitantInitParameters.inGuid
                                         , _persitantInitParameters.inServerNameWithSites
                                        , _persitantInitParameters.inRelativeUrl
                                        , null
                                        , _persitantInitParameters.inHomeRealmAdfs
                                        , _persitantInitParameters.inAuthAdfs
                                        , _persitantInitParameters.inRelyingPartyTrustIdentifiersCrm
                                        , _persitantInitParameters.inRelyingPartyTrustIdentifiersSP
                                        , _persitantInitParameters.inAlternativeSPConfiguration
                                        , _persitantInitParameters.inURLExceptionList
                                        , true//force login off
                                        , null
                                        , false
                                        , true
                                        , _persitantInitParameters.inEnableFormsAuthentication
                                        , _persitantInitParameters.inAdalEnabled
                                        , _persitantInitParameters.inAdalConnection);
                        //----------------------------------------------------------------------------------

                        context = clientContext;
                    }


                    lPath = null;
                    try
                    {
                        //remove eventual chars on the end of directory path
                        //options: ~$ to remove trash folders from microsoft products | ' ' to remove last space | / to remove root folders
                        path = path.TrimEnd("~$ /".ToCharArray());

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Path: " + path);

                        try
                        {
                            // Decoding before encoding keeps an already encoded path from being
                            // encoded twice. If decoding throws, the path is used as it is.
                            path = ALVORIAUrlKeyValueDecode(path);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Decoded path: " + path);
                        }
                        catch { }

                        lPath = ALVORIAUrlPathEncode(path, true, true);

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Encoded path: " + lPath);

                        // This only logs. With a null context the property reads below throw, and
                        // the catch around this block turns that into a logged lookup failure.
                        if (context == null && Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("The client context is null");

                        //make sure the web url is loaded
                        try
                        {
                            // In CSOM, reading ServerRelativeUrl on a web that has not been loaded
                            // throws PropertyOrFieldNotInitializedException, so this read works as
                            // a probe and the catch loads the web once. The prefix test below
                            // depends on this value.
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Web server relative url: " + context.Web.ServerRelativeUrl);

                            var lSite = context.Web.ServerRelativeUrl;
                            // Try load inconditionally the web Url
                        }
                        catch (PropertyOrFieldNotInitializedException /*pex*/)
                        {

                            //Reload a web property on a ClientContext

                            context.Load(context.Web);
                            // One round trip fills the web's properties, so the later reads of
                            // ServerRelativeUrl in this method no longer throw.
                            context.ExecuteQuery();

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Web server relative url: " + context.Web.ServerRelativeUrl);
                        }

                        // A relative path gets the web's server-relative url in front unless it
                        // already starts with it or is an absolute http/https URL. Example: web
                        // "/sites/team" and lPath "Docs/A" give "/sites/team/Docs/A". For a root
                        // web the trimmed url is empty, every path counts as already prefixed, and
                        // nothing is added.
                        if (!lPath.ToLower().StartsWith("http://") && !lPath.ToLower().StartsWith("https://") && !lPath.Trim('/').ToLowerInvariant().StartsWith(context.Web.ServerRelativeUrl.Trim('/').ToLowerInvariant()))
                        {
                            lPath = context.Web.ServerRelativeUrl.TrimEnd('/') + '/' + lPath.TrimStart('/');

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Path with web url: " + lPath);
                        }

                        // Existence is decided by whether ExecuteQuery throws. Reaching the next
                        // statement means the folder loaded. Any failure goes to the catch below,
                        // which only logs, and the method carries on to the creation step.
                        var lFolderFromInPath = context.Web.GetFolderByServerRelativeUrl(lPath);
                        context.Load(lFolderFromInPath);
                        context.ExecuteQuery();

                        // Without inRenameIfExists, a found folder ends the method with true at
                        // once, so createIfNotExists has no effect and actualPath keeps the
                        // caller's original path.
                        if (!inRenameIfExists)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("The folder exists");

                            return true;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("The folder exists, looking for a new name");

                            // The rename search appends "_n_" to the trimmed, decoded path and
                            // keeps probing. The first candidate whose load fails is the free
                            // name, and it is left in path for the creation step. The loop also
                            // stops once the counter reaches 500, even if every candidate exists.
                            var lNewNumber = 1;
                            path = path + "_" + lNewNumber + "_";

                            do
                            {
                                try
                                {
                                    try
                                    {
                                        path = ALVORIAUrlKeyValueDecode(path);

                                        if (Debugger.DebuggingIsActive && debugger != null)
                                            debugger.Information("Decoded path: " + path);
                                    }
                                    catch { }

                                    // Each candidate goes through the same decode-then-encode step
                                    // as the original path, so numbered names are encoded the same
                                    // way.
                                    lPath = ALVORIAUrlPathEncode(path, true, true);

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("Encoded path: " + lPath);
                                        debugger.Information("Trying the path: " + path);
                                    }

                                    // Same prefix rule as in the first lookup, applied to each
                                    // candidate.
                                    if (!lPath.ToLower().StartsWith("http://") && !lPath.ToLower().StartsWith("https://") && !lPath.Trim('/').ToLowerInvariant().StartsWith(context.Web.ServerRelativeUrl.Trim('/').ToLowerInvariant()))
                                        lPath = context.Web.ServerRelativeUrl.TrimEnd('/') + '/' + lPath.TrimStart('/');

                                    var lTempFolderFromInPath = context.Web.GetFolderByServerRelativeUrl(lPath);

                                    context.Load(lTempFolderFromInPath);
                                    // If this load succeeds, the candidate is taken and the
                                    // counter moves on. If it throws, the catch breaks out with
                                    // path holding the free candidate.
                                    context.ExecuteQuery();

                                    //aggiga 1
                                    lNewNumber++;

                                    // The old suffix is cut before the new number is appended.
                                    // Example: for "Docs_9_", 2 plus the one digit of 9 are
                                    // removed, giving "Docs", which then becomes "Docs_10_". The
                                    // next pass removes 2 plus 2 characters from "Docs_10_".
                                    path = path.Substring(0, path.Length - 2 - (lNewNumber - 1).ToString().Length);
                                    path = path + "_" + lNewNumber + "_";

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("The path exists, trying the next number");
                                }
                                catch (Exception PlEx)
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Folder not found: " + PlEx.Message);

                                    break;
                                }
                            } while (lNewNumber < 500);
                        }

                    }
                    catch (Exception x)
                    {
                        // Swallowing the error here is what lets a missing folder fall through to
                        // creation. Other failures, such as a failed login, are handled the same
                        // way and show up later in the creation branch or as a false result.
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Unable to get the folder: " + x.Message);
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("Final path: [" + lPath + "]");

                    // Creation walks the segments of path from the server address downwards.
                    // lPathFolder holds the path built so far, and lNewFolder holds the last
                    // folder known to exist, under which each missing segment is added.
                    if (createIfNotExists)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Creating the folder structure, if it does not exist");

                        //based on the full path, extracts the folder structure
                        var lArrPath = path.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                        var lPathFolder = server;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Server: " + lPathFolder);

                        Microsoft.SharePoint.Client.Folder lNewFolder = null;
                        Microsoft.SharePoint.Client.Folder lNewLastFolder = null;
                        //---

                        foreach (var PpDir in lArrPath)
                        {

                            // dir is the segment after VerifyFileOrFolderNameRules applies
                            // RegExFileAndFolder, and it may differ from the raw segment PpDir.
                            // The raw name is tried first further down, and dir is the name that
                            // gets created.
                            var dir = VerifyFileOrFolderNameRules(PpDir, true, RegExFileAndFolder);

                            if (server.ToLowerInvariant().Contains($"/{dir}/".ToLowerInvariant()) || server.ToLowerInvariant().EndsWith($"/{dir}".ToLowerInvariant()))
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(dir + " is part of the server address");

                                if (lArrPath[0].Like(dir))
                                    continue;
                            }

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Trying to create the folder " + dir);

                            // lActualFolder is reset for every segment. It gathers a text log that
                            // is used only in the exception raised when creating this segment
                            // fails.
                            var lActualFolder = string.Empty;

                            try
                            {
                                lPathFolder = ALVORIAUrlKeyValueDecode(lPathFolder);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("Decoded folder path: " + lPathFolder);
                            }
                            catch { }

                            // Here lPath is the encoded parent path built so far, not the final
                            // target.
                            lPath = ALVORIAUrlPathEncode(lPathFolder, true, true);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Encoded folder path: " + lPath);

                            //and add it into context
                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("Getting the folder: [" + lPathFolder + "] [" + lPath + "]");

                                // The cache holds lowercase encoded paths that have already
                                // loaded, and a path found there is not fetched again. On a cache
                                // hit lNewFolder keeps its previous value.
                                if (!ReturnParentCache().Contains(lPath.ToLowerInvariant()))
                                {
                                    lNewFolder = context.Web.GetFolderByServerRelativeUrl(lPath);
                                    context.Load(lNewFolder);
                                    context.ExecuteQuery();

                                    ReturnParentCache().Add(lPath.ToLowerInvariant());
                                }
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Error("Unable to get the folder " + lPathFolder, ex);

                                // When the parent itself cannot be loaded, the segment is appended
                                // without creating anything, and the next segment treats the
                                // longer path as its parent.
                                lPathFolder = lPathFolder + "/" + dir;

                                continue;
                            }

                            string lNewFolderPath = string.Empty;
                            var lOk = false;
                            //---

                            if (dir != PpDir)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("Trying to get the folder with its original name");

                                // The original name is tried only when sanitising changed it. A
                                // match sets lOk and the walk continues under that existing folder
                                // instead of creating the sanitised one.
                                lNewFolderPath = lPathFolder;

                                lNewFolderPath = lNewFolderPath + "/" + PpDir;

                                try
                                {
                                    lNewFolderPath = ALVORIAUrlKeyValueDecode(lNewFolderPath);

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Decoded folder path: " + lNewFolderPath);
                                }
                                catch { }

                                lPath = ALVORIAUrlPathEncode(lNewFolderPath, true, true);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("Encoded folder path: " + lPath);

                                try
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Getting the folder: " + lPath);

                                    if (!ReturnParentCache().Contains(lPath.ToLowerInvariant()))
                                    {
                                        lNewLastFolder = context.Web.GetFolderByServerRelativeUrl(lPath);
                                        context.Load(lNewLastFolder);
                                        context.ExecuteQuery();

                                        ReturnParentCache().Add(lPath.ToLowerInvariant());
                                    }

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Folder " + lPath + " found");

                                    lOk = true;
                                    lPathFolder = lNewFolderPath;
                                }
                                catch (Exception ex)
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error("Unable to get the folder", ex);

                                    lOk = false;
                                }
                            }
                            if (!lOk)
                            {

                                // From here the sanitised name is appended and looked up. Only a
                                // failed load leads to creation.
                                lPathFolder = lPathFolder + "/" + dir;

                                //---
                                try
                                {
                                    lPathFolder = ALVORIAUrlKeyValueDecode(lPathFolder);

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Decoded folder path: " + lPathFolder);
                                }
                                catch { }

                                lPath = ALVORIAUrlPathEncode(lPathFolder, true, true);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("Encoded folder path: " + lPath);

                                try
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Getting the folder: [" + lPathFolder + "] [" + lPath + "]");

                                    if (!ReturnParentCache().Contains(lPath.ToLowerInvariant()))
                                    {

                                        lNewLastFolder = context.Web.GetFolderByServerRelativeUrl(lPath);
                                        context.Load(lNewLastFolder);
                                        context.ExecuteQuery();

                                        ReturnParentCache().Add(lPath.ToLowerInvariant());
                                    }

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Folder " + lPath + " found");
                                }
                                catch (Exception ex)
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error("Unable to get the folder", ex);

                                    // The parent path is lPath cut at its last slash, so
                                    // ".../Docs/New" gives ".../Docs".
                                    var lAuxFolderCheck = lPath.Substring(0, lPath.LastIndexOf("/"));

                                    var lCheck = true;

                                    try
                                    {
                                        // lCheck stays true when lNewFolder is null or its url
                                        // cannot be read, because that exception is swallowed, and
                                        // the parent is then loaded afresh. When lNewFolder
                                        // already points at this parent, the extra round trip is
                                        // skipped.
                                        lCheck = !lAuxFolderCheck.ToLowerInvariant().Trim('/').EndsWith(lNewFolder.ServerRelativeUrl.ToLowerInvariant().Trim('/'));
                                    }
                                    catch { }

                                    if (lCheck)
                                    {
                                        lNewFolder = context.Web.GetFolderByServerRelativeUrl(lAuxFolderCheck);
                                        context.Load(lNewFolder);
                                        context.ExecuteQuery();
                                    }

                                    //agora, tenta criar a pasta
                                    if (lNewFolder != null)
                                    {
                                        lActualFolder += "\n\nTentando criar (do zero) a estrutura de pastas em SP\n\n";

                                        //implementacao de mecanismo de retry ao tentar criar a pasta
                                        int count = 0;

                                        // Attempts run with count from 0 to inMaxRetries - 1, and
                                        // each failure sleeps 1 to 3 seconds, even before the last
                                        // check. With inMaxRetries = 5, the failure at count 4
                                        // meets count + 1 >= 5 and is passed to
                                        // SPException.ThrowSpecialized, with the lActualFolder log
                                        // (errors from the first two attempts) in the inner
                                        // exception. With inMaxRetries of 0 or less, the single
                                        // attempt the do-while makes goes straight there when it
                                        // fails.
                                        do
                                        {
                                            try
                                            {
                                                // Folders.Add receives the full encoded path in
                                                // lPath. The change is sent to the server only by
                                                // the ExecuteQuery after Update.
                                                lNewLastFolder = lNewFolder.Folders.Add(lPath);

                                                if (Debugger.DebuggingIsActive && debugger != null)
                                                    debugger.Information("Folder created: " + lPath);

                                                lNewFolder.Update();
                                                context.ExecuteQuery();

                                                // Setting count to inMaxRetries ends the do-while
                                                // after a success. The count++ that follows only
                                                // moves it past the limit.
                                                count = inMaxRetries;//stops the loop
                                            }
                                            catch (Exception x)
                                            {
                                                //***************************************************************************************
                                                //----------------------------------------------
                                                if (count < 2)
                                                    lActualFolder += "\n\nINICIANDO LOG de erro: " + DateTime.Now.ToLongTimeString() + " Error: " + x.Message;
                                                //----------------------------------------------

                                                //wait one second to run again
                                                //manda um random de time, de 1 a 3 segundos, para nao ficar repetindo de forma assincrona e previsivel
                                                //----------------------------------------------
                                                System.Threading.Thread.Sleep(new Random().Next(1000, 3000));
                                                //----------------------------------------------

                                                //----------------------------------------
                                                if (count + 1 >= inMaxRetries)
                                                {
                                                    if (Debugger.DebuggingIsActive && debugger != null)
                                                        debugger.Information("Unable to create the folder after " + inMaxRetries + " attempts");

                                                    //throw an exception
                                                    SPException.ThrowSpecialized<SPCreateFolderException>(new InvalidOperationException("Unable to create the folder: " + lPath + ". Please inform this error to your system administrator. Error message: " + x.Message, new Exception("After " + inMaxRetries + " tentatives to create the folder structure: \n" + lActualFolder, x)));


                                                }
                                                //----------------------------------------
                                            }

                                            count++;
                                        } while (count < inMaxRetries);

                                    }
                                    else
                                    {
                                        //thorw an eception created because cannot create a subfolder of a null reference of SP folder
                                        SPException.ThrowSpecialized<SPCreateFolderException>(new InvalidOperationException("Cannot create folder -> " + lPath + ". The root folder cannot be accessed or no folders exists"));
                                    }
                                }
                            }


                            // The folder just found or created becomes the parent for the next
                            // segment.
                            if (lNewLastFolder != null)
                            {
                                lNewFolder = lNewLastFolder;
                            }

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Folder path: " + lPathFolder);

                            lActualFolder += "\n\nfilename..: " + lPathFolder + " EXISTENTE? SIM";
                        }

                        // Both references being set means at least one segment was found or
                        // created. The method then calls itself with createIfNotExists and
                        // inRenameIfExists off to confirm the final path, and that result becomes
                        // the return value. Otherwise the error is passed to
                        // SPException.ThrowSpecialized.
                        if (lNewFolder != null && lNewLastFolder != null)
                            returnResult = VerifySharepointFolderExists(server, lPathFolder.TrimStart('/'), context, false, out actualPath, inMaxRetries, false);
                        else
                            SPException.ThrowSpecialized<SPCreateFolderException>(new ArgumentException("Cannot create the folder paths: " + path + ". The server root folder cannot be accessed, or no folders exists in this structure"));


                        // actualPath ends as StartsWithUrl's out value when lPathFolder starts
                        // with the server address, and as lPathFolder otherwise. Either way it
                        // replaces what the recursive call returned.
                        if (!lPathFolder.StartsWithUrl(server, out actualPath))
                        {
                            actualPath = lPathFolder;
                        }

                        return returnResult;
                    }
                    // Reached when the plain existence check did not confirm the folder and no
                    // creation was requested, which includes a finished rename search.
                    return false;
                }
                catch (Exception x)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error(x);

                        // The whole inner-exception chain is logged before the exception is
                        // rethrown. Unlike FileExistsSharePoint, this method rethrows whatever
                        // Debugger.ThrowOnException says.
                        for (var lInner = x.InnerException; lInner != null; lInner = lInner.InnerException)
                            debugger.InnerError(lInner);

                        debugger.LastException = x;
                    }

                    throw x;
                }
            }
            finally
            {
                // Tracing started at the top is closed here on every return and exception.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Makes a path relative to the site, starting with the server relative url of the web
        /// </summary>
        private string MRemoveWebUrlAndItsDomainFromPath(ClientContext Context, string PpDir, IDebugger debugger)
        {
            string lWebUrl = null;

            try
            {
                // Same probe-then-load pattern as in the folder check. If loading the web fails,
                // the path is returned unchanged.
                lWebUrl = Context.Web.ServerRelativeUrl;
            }
            catch
            {
                try
                {
                    Context.Load(Context.Web);
                    Context.ExecuteQuery();

                    lWebUrl = Context.Web.ServerRelativeUrl;
                }
                catch (Exception ex)
                {
                    debugger?.Error("Unable to load the web of the client context", ex);

                    return PpDir;
                }
            }

            debugger?.Information("Path: " + PpDir + " | Context url: " + clientContext?.Url + " | Web url: " + lWebUrl);

            if (PpDir.Like(Context.Url + "/*"))

            {
                //remove the url from the string
                PpDir = "/" + PpDir.Substring(Context.Url.Length).TrimStart('/');

            }

            debugger?.Information(String.Format("PPDir: {0}", PpDir));

            // The web url is wrapped in single slashes, so "/sites/team" becomes "/sites/team/". A
            // root web gives "//", which is reduced to "/".
            lWebUrl = "/" + lWebUrl?.Trim('/') + "/";

            if (string.IsNullOrEmpty((lWebUrl)) || lWebUrl == "//")
            {
                lWebUrl = "/";

            }

            //check if the web server relative url already exists in PPDir
            if (!PpDir.Like(lWebUrl + "*"))
            {
                PpDir = lWebUrl + PpDir.TrimStart('/');
            }

            debugger?.Information("Final path: " + PpDir);

            return PpDir;
        }

        /// <summary>
        /// Verifies if a file exists on a sharepoint site.  Before that, applys all redirects using ApplyRedirects method
        /// </summary>
        /// <param name="context">Client context of the site</param>
        /// <param name="inFilename">File path</param>
        /// <returns>Boolean</returns>
        [ALVORIA.CrmDataProvider.PerfectCoding.MethodName("FileExistsSharePoint")]
        public bool FileExistsSharePoint(ClientContext context, string inFilename)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                if (contextInstanceId == Guid.Empty)
                    debugger = Debugger.UserDebugger.StartMemberDebugging(nameof(FileExistsSharePoint), null);
                else
                    debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(nameof(FileExistsSharePoint), null);
            }

            try
            {
                try
                {
                    // Redirects run first and the path is then made server-relative, because
                    // GetFileByServerRelativeUrl expects a path from the host root.
                    inFilename = ApplyRedirects(inFilename);

                    inFilename = MRemoveWebUrlAndItsDomainFromPath(context, inFilename, debugger);

                    // Replace collapses the doubled slashes left by the joins in one pass, so
                    // "a//b" becomes "a/b" while "a///b" becomes "a//b".
                    var lFile = context.Web.GetFileByServerRelativeUrl(inFilename.Replace("//", "/"));

                    try
                    {
                        context.Load(lFile);
                        context.ExecuteQuery();

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("File exists: " + lFile.Exists.ToString());

                        // File.Exists is returned as loaded. A missing file may instead surface as
                        // the ServerException handled below.
                        return lFile.Exists;
                    }
                    catch (ServerException sex)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Error("Server error (" + sex.ServerErrorCode + "/" + sex.ServerErrorTypeName + ")", sex);

                        //file not found
                        if (sex.ServerErrorCode == -2147024894)
                            return false;
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Error("Unable to get the file", ex);
                    }

                    // Any failure of the load itself, other than the not-found code already
                    // handled, is only logged and ends here as "not found".
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("The file does not exist");

                    return false;
                }
                catch (Exception x)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error(x);

                        for (var lInner = x.InnerException; lInner != null; lInner = lInner.InnerException)
                            debugger.InnerError(lInner);

                        debugger.LastException = x;
                    }

                    // Errors from before the load, such as in ApplyRedirects or in building the
                    // path, are rethrown only when Debugger.ThrowOnException is set. Otherwise the
                    // method reports false.
                    if (Debugger.ThrowOnException)
                        throw;

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information("Returning false");

                    return false;
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging();
            }
        }

        /// <summary>
        /// Uploads a file to the server asynchronously.  
        /// </summary>
        /// <param name="param">Array with the url, the credentials, the claims helper and the file stream</param>
        private void AsyncUpload(Object param)
        {
            // The parameter must be an object array in a fixed order: the encoded upload url, the
            // ICredentials, the MsOnlineClaimsHelper and a MemoryStream with the content. Any
            // other shape fails the casts.
            var lParam = ((Object[])param)[0];

            var lDecParam = ALVORIAUrlKeyValueDecode((string)lParam);

            //credentials
            var lCreds = (ICredentials)((Object[])param)[1];

            var lClaimHelper = (MsOnlineClaimsHelper)((Object[])param)[2];

            var lFileStream = (MemoryStream)((Object[])param)[3];

            // The buffer is sized to the whole stream length, but Read starts at the stream's
            // current Position, so the stream is expected to be at its start.
            var lFileByte = new byte[lFileStream.Length];

            lFileStream.Read(lFileByte, 0, (int)lFileStream.Length);

            //upload the file to server
            var lClient = new CookieAwareWebClient(lClaimHelper, lCreds);

            // Default credentials are turned off, and the same credentials given to the client's
            // constructor are also set on Credentials.
            var lRoUri = new Uri(lDecParam);
            lClient.UseDefaultCredentials = false;
            lClient.Credentials = lCreds;

            // The handler is attached before the upload starts so the result reaches
            // OnUploadDataCompleted. UploadDataAsync returns at once and sends the bytes with PUT.
            lClient.UploadDataCompleted += OnUploadDataCompleted;

            lClient.UploadDataAsync(lRoUri, "PUT", lFileByte);
        }


    }
    #endregion


}

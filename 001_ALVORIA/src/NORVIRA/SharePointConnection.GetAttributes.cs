/*
 * Reads the field definitions of the SharePoint list that a full URL points into and returns them
 * keyed by a readable label, optionally filtered by field type. GetAttributes applies redirects,
 * creates the client context and web on first use, then asks for the list titled by the first path
 * segment. If that fails it tries "Site Pages" or "Site Images", and then scans all lists for one
 * whose root folder path matches the URL. Errors are logged through the debugger when debugging is
 * active and rethrown only when Debugger.ThrowOnException is set; otherwise whatever was collected
 * is returned. TryConvert turns a value into T through T's public static TryParse, found by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        /// <summary>
        /// The result maps "Title (InternalName/FieldTypeKind)" to each field; it may be empty or
        /// partial when lookup fails and exceptions are not rethrown.
        /// </summary>
        public Dictionary<string, Field> GetAttributes(string inFullFileName, IEnumerable<FieldType> fieldTypeFilter = null, Guid? inGuid = null)
        {
            FieldCollection fields = null;
            // The debugger is null when debugging is off, a plugin debugger for a non-empty guid,
            // and otherwise the user debugger; every later debug call checks both conditions.
            IDebugger debugger = !Debugger.DebuggingIsActive ? null : inGuid != null && inGuid != Guid.Empty ? Debugger.PluginDebugger(inGuid.Value).StartMemberDebugging() : Debugger.UserDebugger.StartMemberDebugging();
            var dict = new Dictionary<string, Field>();
            try
            {
                // Redirects are applied first so that both the connection setup and the path
                // slicing below use the final URL.
                inFullFileName = ApplyRedirects(inFullFileName);
                // The connection is built only on the first call, from the stored init parameters,
                // with this URL as the target site.
                if (clientContext == null)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Creating client context...");
                    }
                    this.InitializeConnection(SharePointUser, SharePointPassword,
                        SharePointDomain,
                        new Uri(inFullFileName),
                        _persitantInitParameters.inGuid,
                        _persitantInitParameters.inServerNameWithSites,
                        _persitantInitParameters.inRelativeUrl, null, _persitantInitParameters.inHomeRealmAdfs,
                        _persitantInitParameters.inAuthAdfs, _persitantInitParameters.inRelyingPartyTrustIdentifiersCrm,
                        _persitantInitParameters.inRelyingPartyTrustIdentifiersSP,
                        _persitantInitParameters.inAlternativeSPConfiguration,
                        _persitantInitParameters.inURLExceptionList, true, null, false, true,
                        _persitantInitParameters.inEnableFormsAuthentication, _persitantInitParameters.inAdalEnabled, _persitantInitParameters.inAdalConnection);
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("Loading web...");
                }
                // The web is loaded once and cached in clientWeb, so later calls skip this round
                // trip.
                if (clientWeb == null)
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Initializing web...");
                    }
                    clientWeb = clientContext.Web;
                    clientContext.Load(clientWeb);
                    clientContext.ExecuteQuery();
                }
                try
                {
                    inFullFileName = StripDefaultPortsFromUrl(inFullFileName);
                    var pathSegments = inFullFileName.Substring(clientContext.Url.Length)
                        .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("inFullFileName:" + inFullFileName);
                    // The first remaining segment is taken as the list title; an empty path makes
                    // this index throw, and the catch further down handles it.
                    var listTitle = pathSegments[0];
                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("listTitle" + listTitle);
                    fields = clientWeb.Lists.GetByTitle(listTitle).Fields;
                    clientContext.Load(fields);
                    // This flag records whether a field query is waiting to run in the next try
                    // block.
                    var fieldsQueued = true;
                    try
                    {
                        clientContext.ExecuteQuery();
                    }
                    catch
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Document?...");
                        // If the title lookup fails, "pages" and "images" paths are redirected to
                        // the "Site Pages" and "Site Images" lists.
                        if (listTitle.Like("pages"))
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Pages-List");
                            fields = clientWeb.Lists.GetByTitle("Site Pages").Fields;
                            clientContext.Load(fields);
                        }
                        else if (listTitle.Like("images"))
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information("Images-List");
                            fields = clientWeb.Lists.GetByTitle("Site Images").Fields;
                            clientContext.Load(fields);
                        } else
                            fieldsQueued = false;
                    }

                    try
                    {
                        // When no alternative list was queued, the deliberate exception sends
                        // control into the root-folder scan below.
                        if (fieldsQueued)
                        {
                            clientContext.ExecuteQuery();
                        }
                        else
                        {
                            throw new ArgumentException("Unable to get Field List using GetByTitle(\"" + listTitle +
                                                        "\"), trying to get Field List via RootFolder.ServerRelativeUrl");
                        }
                    }
                    catch
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Unable to get Field List using GetByTitle(\"" + listTitle +
                                                 "\"), trying to get Field List via RootFolder.ServerRelativeUrl");
                        // Last resort: every list in the web is loaded so its root folder can be
                        // compared with the requested path.
                        var lists = clientWeb.Lists;
                        clientContext.Load(lists);
                        clientContext.ExecuteQuery();
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("Lists.Count" + lists.Count + ")");
                        foreach (var list in lists)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("list.Title");
                            // Only the default view URL, title and root folder are requested; a
                            // list whose query fails is skipped.
                            clientContext.Load(list, z => z.DefaultViewUrl, z => z.Title,
                                z => z.RootFolder);
                            try
                            {
                                clientContext.ExecuteQuery();
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            try
                            {
                                var rootFolderUrl = list.RootFolder.ServerRelativeUrl.ToLowerInvariant();
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information("Server:" + rootFolderUrl + " Client:" +
                                                         clientContext.Web.ServerRelativeUrl);
                                // The web's server-relative prefix is removed so the folder path
                                // is relative to the web like pathSegments; e.g. web "/sites/a"
                                // and root "/sites/a/shared documents" leave "/shared documents".
                                if (rootFolderUrl.StartsWith(clientContext.Web.ServerRelativeUrl.ToLowerInvariant()))
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("Stripping Web ServerRelativeURL:");
                                    rootFolderUrl = rootFolderUrl.Substring(clientContext.Web.ServerRelativeUrl.Length);
                                    if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Stripped:" + rootFolderUrl);
                                }

                                // This is a quick filter on the first folder segment; the loop
                                // below then checks every segment.
                                if (rootFolderUrl.Trim('/').StartsWith(listTitle.ToLowerInvariant() + "/") ||
                                    rootFolderUrl.Trim('/').Eq(listTitle))
                                {
                                    var segmentsMatch = true;
                                    var segmentIndex = 0;
                                    // Each root folder segment must equal the path segment at the
                                    // same index, ignoring case. Root "docs/sub" matches the path
                                    // ["Docs", "Sub", "f.docx"] but not ["Docs", "f.docx"].
                                    foreach (var folderSegment in rootFolderUrl.Trim('/').Split('/'))
                                    {
                                        segmentsMatch = segmentIndex < pathSegments.Length &&
                                                pathSegments[segmentIndex].Equals(folderSegment, StringComparison.OrdinalIgnoreCase);
                                        if (!segmentsMatch)
                                        {
                                            break;
                                        }

                                        segmentIndex++;
                                    }

                                    if (!segmentsMatch)
                                    {
                                        continue;
                                    }

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information("list.foundByFolder:" + list.Title);
                                    // The first list whose folder matches supplies the fields, and
                                    // the scan stops.
                                    fields = list.Fields;
                                    clientContext.Load(fields);
                                    clientContext.ExecuteQuery();
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the lookup chain is logged here and execution continues to
                    // the field loop with whatever collection was obtained.
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Error("Page was not found as delivered... Try appending '.aspx'-Extension.",
                            ex);
                    }
                }

                // Dictionary.Add throws on a repeated label; the outer catch then ends the loop,
                // leaving only the entries added so far.
                foreach (var field in fields)
                {
                    // A null filter accepts every field type.
                    if (fieldTypeFilter == null || fieldTypeFilter.Contains(field.FieldTypeKind))
                    {
                        dict.Add(field.Title + " (" + field.InternalName + "/" + field.FieldTypeKind + ")", field);
                    }
                }

                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Done");
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    // The whole inner-exception chain is logged, and the outer exception is kept
                    // in LastException for later inspection.
                    for (var innerException = ex.InnerException;
                        innerException != null;
                        innerException = innerException.InnerException)
                        debugger.InnerError(innerException);
                    debugger.LastException = ex;
                }

                // The bare throw keeps the original stack trace; without it the method falls
                // through and returns the dictionary as built so far.
                if (Debugger.ThrowOnException) throw;
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("Trying to refresh...");
            }
            finally
            {
                // Member debugging is stopped in finally, so it is closed on success, on swallowed
                // errors and on rethrow.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
            return dict;
        }

        /// <summary>
        /// Returns true with result set to value when its runtime type is exactly T; otherwise
        /// value is passed as the string argument of T's TryParse, and the parsed value becomes
        /// result on success.
        /// </summary>
        private bool TryConvert<T>(object value, ref object result)
        {
            if (value.GetType() == typeof(T))
            {
                result = value;
                return true;
            }
            var @default = default(T);
            var methodInfo = default(MethodInfo);
            // For an ordinary T the second parameter is looked up as T& (the out parameter); for a
            // by-ref T its own type already has that form.
            if (!typeof(T).IsByRef)
            {
                methodInfo = typeof(T).GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, null,
                    new Type[]
                    {
                        typeof(string),
                        typeof(T).MakeByRefType()
                    }, null);
            }
            else
            {
                methodInfo = typeof(T).GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, null,
                    new Type[]
                    {
                        typeof(string),
                        typeof(T)
                    }, null);
            }

            // Slot 1 starts at default(T) and is overwritten by the out value after Invoke.
            var tryParseArguments = new object[]
            {
                value,
                @default
            };
            // E.g. for T = int and value "42", int.TryParse returns true and tryParseArguments[1]
            // becomes 42, which is copied to result.
            if ((bool) methodInfo.Invoke(null, tryParseArguments))
            {
                result = tryParseArguments[1];
                return true;
            }

            return false;
        }
    }
}

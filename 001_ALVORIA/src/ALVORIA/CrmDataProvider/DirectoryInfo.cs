/*
 * Reaches SharePoint web services to upload a document, list template subfolders and test whether
 * a folder exists, all as part of DirectoryInfo. Each public operation builds its endpoint URL the
 * same way: the scheme comes from fer, the host from GetSPSServerName, then an optional site
 * segment and the service path. GetDirectories_SPS and ExistsDirectory_SPS both resolve folders
 * under the name returned by GetSPSTemplatesFolderName. They also reassign the shared field fes to
 * a fresh SiteData client on every call. Failures are not thrown to callers: upload returns a
 * message string, listing returns a message on SOAP faults, and the existence check returns false.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.WebService;
using System.Net.Security;
using ALVORIA.CrmDataProvider.Titan.CodeManager;
using ALVORIA.CrmDataProvider.Management;
using System.Data.SqlClient;
using System.Data;
using CrmDataProvider.SharepointDocMan;
using CrmDataProvider.SharepointSiteData;
using System.IO;
using System.Web;
using System.Security.Principal;
using System.IO.Compression;
#endregion

namespace ALVORIA.CrmDataProvider
{
    public partial class DirectoryInfo
    {
        #region UploadDocumentToSPS
        /// <summary>
        /// Uploads documents to SharePoint Server
        /// </summary>
        public string UploadDocumentToSPS
                        (
                        string filename,
                        byte[] fileContents,
                        string targetFolder,
                        string[] ItemName,
                        string[] ItemValue,
                        bool Overwrite,
                        string as_site
                        )
        {
            // Declared outside the try so that the URL built here is still in scope later, when
            // the check-in path is derived from it.
            string actualurl = string.Empty;
            try
            {
                // A new client is created for every upload, so credentials, URL and proxy are set
                // up again each time and nothing carries over between calls.
                UploadFile service = new UploadFile();

                // With ffg set, a NetworkCredential built from fez, ffa and ffb is used; otherwise
                // the credentials object held in fey is used as it stands.
                if (ffg)
                {
                    service.Credentials = new NetworkCredential(fez, ffa, ffb);
                }
                else
                {
                    service.Credentials = fey;
                }
                string as_names_array = string.Empty;
                string as_values_array = string.Empty;
                string as_returngate = string.Empty;

                // Only the exact lowercase value "yes" selects https; any other value, including
                // "Yes", falls back to http.
                if (fer == "yes")
                {
                    actualurl = "https://";
                }
                else
                {
                    actualurl = "http://";
                }
                // The site segment is added only when as_site has non-blank text. A null as_site
                // throws here, and the general catch then turns that into a failure message.
                actualurl += GetSPSServerName();
                if (as_site.Trim().Length > 0)
                    actualurl += "/" + as_site;
                actualurl += "/TitanFiles";

                // When version tracking is on, the URL built above is thrown away and replaced.
                // The upload endpoint is then derived from targetFolder itself, so targetFolder is
                // expected to hold a full URL in this mode.
                if (ReadSetting("IsVerTracking").ToLower() == "true")
                {
                    string versionFolder = targetFolder;
                    if (versionFolder.EndsWith("/"))
                        versionFolder = versionFolder.Remove(versionFolder.Length - 1);

                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Version tracking is enabled", false);
                    }
                    actualurl = versionFolder.Remove(versionFolder.LastIndexOf("/"), versionFolder.Length - versionFolder.LastIndexOf("/"));
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Version tracking folder: " + versionFolder, false);
                    }
                    actualurl += "/TitanFiles";
                }

                // The URL must be assigned after the version-tracking branch, because that branch
                // may still replace it.
                service.Url = actualurl;

                // A proxy is attached only when the shared connection's init parameters ask for
                // one; otherwise the client keeps its default proxy behaviour.
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    service.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Webservice URL: " + actualurl, false);
                }

                // Names and values are joined into two comma-separated strings with no trailing
                // comma. For names {"A","B"} and values {"1","2"} this gives "A,B" and "1,2".
                // Pairing depends on both arrays being in the same order.
                if (ItemName != null)
                {
                    foreach (string as_name in ItemName)
                    {
                        as_names_array += as_name + ",";
                    }

                    if (as_names_array.EndsWith(","))
                        as_names_array = as_names_array.Remove(as_names_array.Length - 1);

                    // ItemValue is only read when ItemName is non-null. A null ItemValue in that
                    // case throws, and the general catch returns a failure message.
                    foreach (string as_value in ItemValue)
                    {
                        as_values_array += as_value + ",";
                    }

                    if (as_values_array.EndsWith(","))
                        as_values_array = as_values_array.Remove(as_values_array.Length - 1);
                }

                // The trailing slash is removed here, after the version-tracking branch has
                // already read the original value. Later the check-in path adds its own "/"
                // between folder and file.
                if (targetFolder.EndsWith("/"))
                    targetFolder = targetFolder.Remove(targetFolder.Length - 1);

                string checkoutstatus = string.Empty;

                // The checkout status is only queried and logged. Any exception from this call is
                // swallowed, so the upload goes ahead whatever the status is.
                try
                {
                    checkoutstatus = service.GetCheckOutStatus(filename);
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Checkout Status " + checkoutstatus, false);
                    }

                }
                catch (Exception t)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Error on checkouts status :" + checkoutstatus, false);
                    }

                }
                checkoutstatus = string.Empty;

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Inside File Upload to SPS: " + filename, false);
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Passed column names and values:  " + as_names_array + "/" + as_values_array, false);
                }
                // The service's reply is what this method returns. Only the FORCEOVERWRITE branch
                // below can change it.
                as_returngate = service.UploadDocument(filename, fileContents, targetFolder, as_names_array, as_values_array, Overwrite);
                // FORCEOVERWRITE is read from fel and compared case-insensitively with "yes". The
                // replacement below is considered only when that matches.
                if (fel.GetValue("FORCEOVERWRITE").ToString().ToLower() == "yes")
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Return Gate" + as_returngate.ToString(), false);
                    }
                    if (as_returngate.Contains("exists"))
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Entering Condition Exists ", false);
                        }
                        // When the reply mentions "exists", it is replaced by the file name plus
                        // today's long date. For example, "a.pdf" gives "a.pdf-" followed by the
                        // date in the current culture's long format. No second upload is made.
                        as_returngate = filename + "-" + DateTime.Now.ToLongDateString();
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Return Gate After contains " + as_returngate, false);
                        }

                    }
                }
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Return Gate" + as_returngate, false);
                }
                string server = actualurl.Replace("/TitanFiles", "/") + targetFolder + "/" + filename;
                server = server.Replace("\\", "/");
                server = server.Replace("https://", "http://");
                server = server.Replace("https://files.example/Documents", "https://");

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Path for Check in " + server, false);
                }
                // A failed check-in is logged and ignored. The upload result is still returned, so
                // callers cannot tell from the return value whether check-in worked.
                try
                {
                    service.CheckIn(server, "");
                }
                catch (Exception c)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Check in error" + c.Message, false);
                    }
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("End of UploadDocumentToSPS", false);
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("as_returngate: " + as_returngate, false);
                }

                // On success the caller gets the upload reply, or its date-stamped replacement.
                // Failures come back as strings starting with "Upload document to SharePoint site
                // failed:", so callers must inspect the text.
                return as_returngate;
            }
            catch (SoapException soapEx)
            {
                // SOAP faults add the fault detail text after a newline, which carries the
                // server-side reason.
                string as_returngate1 = "Upload document to SharePoint site failed: " + soapEx.Message + "\n" + soapEx.Detail.InnerText;
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("In catch UploadDocumentToSPS: " + soapEx.Message + "StackTrace: " + soapEx.StackTrace + "\n" + soapEx.Detail.InnerText, false);
                }
                return as_returngate1;
            }
            catch (Exception ex)
            {
                // Any other exception, including errors in URL building, argument handling or the
                // upload itself, is reported with its message only.
                string as_returngate1 = "Upload document to SharePoint site failed: " + ex.Message;
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("In catch UploadDocumentToSPS: " + ex.Message, false);
                }
                return as_returngate1;
            }
        }
        #endregion

        #region GetSPSServerName
        /// <summary>
        /// Fetches the SPS Server Name from the settings entity
        /// </summary>
        public string GetSPSServerName()
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Entering into GetSPSServerName", false);
            }

            // feo is the only source of the host part in every URL this class builds here.
            string as_servername = feo;
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("servername:  " + as_servername, false);
            }

            // A null value is turned into an empty string, so URL concatenation never sees null.
            if (as_servername == null)
                return string.Empty;
            else
                return as_servername;
        }
        #endregion

        #region GetSPSTemplatesFolderName
        /// <summary>
        /// Function to fetch the TemplatesFolderName from the settings entity.
        /// </summary>
        public string GetSPSTemplatesFolderName()
        {
            string as_folder_name = "";
            try
            {
                // The template root that both directory methods prefix to every folder path comes
                // from fep. The catch below returns an empty string on any failure.
                as_folder_name = fep;

                if (as_folder_name == null)
                    return string.Empty;
                else
                    return as_folder_name;
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region GetSPSTemplatesFolderID
        /// <summary>
        /// Returns feq, or an empty string when it is null, and logs the value when debugging is
        /// active.
        /// </summary>
        public string GetSPSTemplatesFolderID()
        {
            string as_folder_id = "";
            try
            {
                // The try/catch makes any failure return an empty string, the same result as a
                // null value.
                as_folder_id = feq;
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Inside GetSPSTemplatesFolderID Method" + as_folder_id, false);
                }
                if (as_folder_id == null)
                    return string.Empty;
                else
                    return as_folder_id;
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region GetDirectories_SPS
        /// <summary>
        /// Fetches the existing folders under the passed folderpath
        /// Used by xsl to display all the folders available for the report to save
        /// </summary>
        public string GetDirectories_SPS(string as_type, string as_site, string userguid)
        {
            // The result is a comma-separated list of folder names that ends with a trailing
            // comma. An empty string means no folder matched.
            string as_folders = "";
            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Inside GetDirectories_SPS:  " + as_type, false);
                }

                // One trailing slash is dropped so that joining with the templates root does not
                // produce a double slash. A null as_type throws here, and that exception is not
                // caught below.
                if (as_type.EndsWith("/"))
                    as_type = as_type.Remove(as_type.Length - 1);

                // Overwrites the shared fes field, so any earlier client stored there is replaced
                // by this call.
                fes = new SiteData();

                fes.Credentials = fey;
                string actualurl = string.Empty;
                if (fer == "yes")
                {
                    actualurl = "https://";
                }
                else
                {
                    actualurl = "http://";
                }
                actualurl += GetSPSServerName();
                if (as_site.Trim().Length > 0)
                    actualurl += "/" + as_site;
                actualurl += "/_vti_bin/Lists.asmx";
                fes.Url = actualurl;

                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fes.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(@"Webservice URL: " + actualurl, false);
                }


                _sFPUrl[] dirs;
                // Lists the entries directly under "<templates root>/<as_type>". The array may
                // come back null, which the check below treats as "nothing found".
                fes.EnumerateFolder(GetSPSTemplatesFolderName() + "/" + as_type, out dirs);
                if (dirs != null)
                    foreach (_sFPUrl item in dirs)
                    {
                        // Takes the last URL segment as the display name.
                        // "Templates/Reports/{abc}" gives "{abc}".
                        string lstrFolderName = item.Url.Substring(item.Url.LastIndexOf("/") + 1);
                        // Check for each and every folder starting with '{' and ending with '}'
                        if (item.IsFolder == true && !(lstrFolderName.StartsWith("{") && lstrFolderName.EndsWith("}")))
                        {
                            // Plain folders are always listed. Files are skipped by the IsFolder
                            // test.
                            as_folders += item.Url.Substring(item.Url.LastIndexOf("/") + 1) + ",";
                        }

                        else if (item.IsFolder == true && lstrFolderName.StartsWith("{") && lstrFolderName.EndsWith("}"))
                        {
                            // A folder in braces is listed only for the user whose id it contains
                            if (userguid != null && userguid != "" && lstrFolderName.Contains(userguid))
                            {
                                // A braced folder is added only when the caller passes a non-empty
                                // userguid that the name contains. With userguid "abc", the
                                // folders "Q1" and "{abc}" and the file "x.doc" give "Q1,{abc},".
                                as_folders += item.Url.Substring(item.Url.LastIndexOf("/") + 1) + ",";
                            }
                        }
                    }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Directories in XSL:  " + as_folders, false);
                }

                // Only SoapException is handled. Other exceptions, for example from a null
                // as_site, propagate to the caller.
                return as_folders;
            }
            catch (SoapException soapEx)
            {
                // The fault text is appended directly after "Unable to fetch documents." with no
                // separator. It is returned in place of a list, so callers cannot tell a listing
                // from an error by format alone.
                string as_return_gate = "Unable to fetch documents." + soapEx.Detail.InnerText;
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("In catch getDirectories" + soapEx.Detail.InnerText, false);
                }
                return as_return_gate;
            }
        }

        /// <summary>
        /// Fetches the existing folders under the passed folderpath
        /// Used by xsl to display all the folders available for the report to save
        /// </summary>
        public string GetDirectories_SPS(string as_type, string as_site)
        {
            // Same listing as the overload above, but braced folders are never included, whatever
            // their names.
            string as_folders = "";
            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Inside GetDirectories_SPS:  " + as_type, false);
                }

                if (as_type.EndsWith("/"))
                    as_type = as_type.Remove(as_type.Length - 1);

                fes = new SiteData();

                fes.Credentials = fey;
                string actualurl = string.Empty;
                if (fer == "yes")
                {
                    actualurl = "https://";
                }
                else
                {
                    actualurl = "http://";
                }
                actualurl += GetSPSServerName();
                if (as_site.Trim().Length > 0)
                    actualurl += "/" + as_site;
                actualurl += "/_vti_bin/Lists.asmx";
                fes.Url = actualurl;

                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fes.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(@"Webservice URL: " + actualurl, false);
                }

                _sFPUrl[] dirs;
                // Enumerates the same "<templates root>/<as_type>" location as the overload taking
                // userguid.
                fes.EnumerateFolder(GetSPSTemplatesFolderName() + "/" + as_type, out dirs);
                if (dirs != null)
                    foreach (_sFPUrl item in dirs)
                    {
                        string lstrFolderName = item.Url.Substring(item.Url.LastIndexOf("/") + 1);
                        // Entries that are not folders are skipped before the brace test is made.
                        if (item.IsFolder == true)
                        {
                            // Check for each and every folder starting with '{' and ending with '}'
                            if (!(lstrFolderName.StartsWith("{") && lstrFolderName.EndsWith("}")))
                            {
                                as_folders += item.Url.Substring(item.Url.LastIndexOf("/") + 1) + ",";
                            }
                        }
                    }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Directories in XSL:  " + as_folders, false);
                }

                // The format is the same as the other overload: names joined with commas, with a
                // trailing comma.
                return as_folders;
            }
            catch (SoapException soapEx)
            {
                // As in the other overload, only SOAP faults are caught and turned into a message
                // string.
                string as_return_gate = "Unable to fetch documents." + soapEx.Detail.InnerText;
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("In catch getDirectories" + soapEx.Detail.InnerText, false);
                }
                return as_return_gate;
            }

        }

        #endregion

        #region ExistsDirectory_SPS
        /// <summary>
        /// Function to check if the directory exists
        /// </summary>
        public bool ExistsDirectory_SPS(string as_folder, string as_site)
        {


            try
            {

                string filename = string.Empty;
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Inside ExistsDirectory_SPS :  " + as_folder, false);
                }

                // Backslashes are turned into forward slashes so that the last-segment logic below
                // works on paths typed in either style.
                as_folder = as_folder.Replace('\\', '/');

                as_folder = as_folder.Replace("\\", "/");

                if (as_folder.EndsWith("/"))
                    as_folder = as_folder.Remove(as_folder.Length - 1);

                // Takes the last segment. "Reports/0abc0" gives "0abc0".
                filename = as_folder.Substring((as_folder.LastIndexOf("/")) + 1);
                // A last segment that both starts and ends with "0" is treated as a braced folder
                // name written with zeros in place of the braces.
                if (filename.StartsWith("0"))
                {
                    if (filename.EndsWith("0"))
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Filename ", false);
                        }

                        // "0abc0" becomes "{abc}", so "Reports/0abc0" becomes "Reports/{abc}".
                        // string.Replace changes every occurrence in the path, not just the last
                        // segment. A segment of just "0" makes Substring throw, and the general
                        // catch then returns false.
                        as_folder = as_folder.Replace(filename, "{" + filename.Substring(1, filename.Length - 2) + "}");

                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Folder Path for the filename" + as_folder, false);
                        }
                    }

                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Directory path in ExistsDirectory_SPS :  " + as_folder, false);
                }

                string path = as_folder;
                string actualurl = string.Empty;
                // This reassigns the shared fes field, just as the directory listings do.
                fes = new SiteData();

                fes.Credentials = fey;
                if (fer == "yes")
                {
                    actualurl = "https://";
                }
                else
                {
                    actualurl = "http://";
                }
                actualurl += GetSPSServerName();
                if (as_site.Trim().Length > 0)
                    actualurl += "/" + as_site;

                actualurl += "/_vti_bin/Lists.asmx";
                fes.Url = actualurl;

                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fes.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg(@"Webservice URL: " + actualurl, false);
                }

                // A slash is added before the path only when it is non-empty. An empty folder
                // therefore resolves to the templates root itself.
                if (path.Length > 0)
                {
                    path = "/" + path;
                }

                // The folder is resolved under the templates root. "Reports/{abc}" under root
                // "Templates" becomes "Templates/Reports/{abc}".
                path = GetSPSTemplatesFolderName() + path;



                string pathSubString = string.Empty;
                // Takes the parent of the target, because the check looks for the target among its
                // parent's entries. "Templates/Reports/{abc}" gives "Templates/Reports".
                if (path.LastIndexOf("/") != -1)
                {
                    pathSubString = path.Substring(0, path.LastIndexOf("/"));
                }
                else
                {
                    pathSubString = path;
                }


                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Actual Directory Path :  " + path + "./Folder before Last '/' :  " + pathSubString, false);
                }

                _sFPUrl[] files;

                // If the service returns null here, reading or looping over the array throws, and
                // the general catch makes the method return false.
                fes.EnumerateFolder(pathSubString, out files);
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Displaying all folders" + files.GetUpperBound(0), false);
                }
                try
                {
                    // When the path has no slash, the parent equals the path itself. In that case
                    // the folder counts as existing once enumeration returns at least two entries
                    // (upper bound above 0). Errors in this test are swallowed, and the loop below
                    // is still tried.
                    if (pathSubString == path && files.GetUpperBound(0) > 0)
                    {
                        return true;
                    }
                }
                catch
                {
                }

                // The first entry that matches the full path wins.
                foreach (_sFPUrl file in files)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("File: " + file.Url, false);
                    }
                    // The match ignores case and requires a folder. A file with the same URL does
                    // not count.
                    if (file.Url.ToLower().Equals(path.ToLower()) && file.IsFolder == true)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Entering into API Loop", false);
                        }
                        return true;
                    }
                }
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("This Loop Ends", false);
                }
                // Reached when enumeration succeeded but no folder entry matched the full path.
                return false;

            }
            catch (SoapException soapEx)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("In catch ExistsDirectory_SPS:  " + soapEx.Detail.InnerText, false);
                }
                // SOAP faults, such as a parent folder that cannot be enumerated, are reported as
                // "does not exist" rather than as an error.
                return false;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Inside ExistsDirectory_SPS catch:  " + ex.Message, false);
                }
                // Any other failure, including a null argument or a bad "0" segment, also yields
                // false. The caller therefore cannot tell a missing folder from a failed check.
                return false;
            }
        }
        #endregion
    }
}

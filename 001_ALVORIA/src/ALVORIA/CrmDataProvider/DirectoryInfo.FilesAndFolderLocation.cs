/*
 * Builds SharePoint locations for CRM records and lists Word templates, using CRM settings read
 * through ReadSetting, a FetchXML lookup of a record's location field, and SharePoint web service
 * calls. GetFiles_SPS and SharePointLcid each build a new service client, choose the scheme from
 * fer, and call the server on every use. GetSPSFolderLocation runs GetViewLocation first, which
 * stores the record password setting in ffq. It then runs CreateDirectoryMoreParams, which has
 * f_GetSPSFolder build the type, record and subfolder path level by level, checks the resulting
 * folder with FileExistsSPS, and appends ffq to the url. Most failures on the folder path come
 * back as strings beginning with Constants.ERROR_TOKEN, and each stage passes them up unchanged.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.Net;
using System.Security;
using System.Web.Services.Protocols;
using System.Xml;
using CrmDataProvider.SharepointDocMan;
using CrmDataProvider.SharepointIdentity;
using CrmDataProvider.SharepointSiteData;
using ALVORIA.CrmDataProvider.PerfectCoding;
using Microsoft.Crm.Sdk.Messages;
using System.IO.Compression;

namespace ALVORIA.CrmDataProvider
{
    public partial class DirectoryInfo
    {
        /// <summary>
        /// Retrieves the Template Files from SharePoint Locations.
        /// This method calls the SharePoint server each time.
        /// </summary>
        /// <param name="as_folder">SPS Server relative folder.</param>
        /// <param name="as_site">Optional site, appended to the server url when not blank</param>
        /// <returns>Semicolon separated list of .docx file names, or the soap error text</returns>
        public string GetFiles_SPS(string as_folder, string as_site)
        {
            // Accumulates the result, which stays empty when the folder holds no .docx files, so
            // an empty string means no templates rather than an error.
            string as_result = string.Empty;

            // Only SoapException is caught and turned into a returned message. Any other
            // exception, including one from a null as_folder or as_site, propagates to the caller
            // after the finally block has logged.
            try
            {
                // nb as_folder may have multiple folders. we need the file folder part only, the file list is going to be read from there
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("GetFiles_SPS as_folder: " + as_folder, false);

                string ls_folderonly = string.Empty;

                // if folder has \ instead of / it must be replaced
                as_folder = as_folder.Replace('\\', '/');

                // The path is normalised to forward slashes before its last segment is taken; for
                // example "Quotes\{abc}\" becomes "Quotes/{abc}/".
                as_folder = as_folder.Replace("\\", "/");

                // sps template file location is microsoft-style: without trailing /
                if (as_folder.EndsWith("/"))
                {
                    // Only one trailing slash is removed, so "Quotes/{abc}/" becomes
                    // "Quotes/{abc}" and the last segment below is the folder name rather than an
                    // empty string.
                    as_folder = as_folder.Substring(0, as_folder.Length - 1);
                }

                // Takes the text after the last slash; when there is no slash, LastIndexOf gives
                // -1 and the whole path is taken.
                ls_folderonly = as_folder.Substring(as_folder.LastIndexOf("/") + 1);

                // A braced last segment is a record guid folder. Record folders are named with
                // square brackets by f_GetSPSFolder, so the braces are rewritten to match that
                // stored name.
                if (ls_folderonly.StartsWith("{") && ls_folderonly.EndsWith("}"))
                {
                    // folder with instance id: put out an info message if tracing             
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Folder with guid: ", false);
                    // Replace acts on every occurrence of the segment in the path, not only the
                    // last one. For "Quotes/{abc}" the result is "Quotes/[abc]".
                    string ls_folderWithoutGuid = as_folder.Replace(ls_folderonly, "[" + ls_folderonly.Substring(1, ls_folderonly.Length - 2) + "]");
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("sps nodename search is : " + ls_folderWithoutGuid, false);
                    as_folder = ls_folderWithoutGuid;
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("GetFiles_SPS adjusted folder: " + as_folder, false);


                // A new SiteData client is created on each call and stored in fes, replacing any
                // client left there earlier.
                fes = new SiteData();
                // ffg chooses between an explicit NetworkCredential built from fez, ffa and ffb
                // and the credentials held in fey.
                if (ffg)
                    fes.Credentials = new NetworkCredential(fez, ffa, ffb);
                else
                    fes.Credentials = fey;

                string ls_url = string.Empty;

                // The scheme is https only when fer is exactly "NTLM" (the comparison is
                // case-sensitive), otherwise http.
                if (fer == "NTLM")
                {
                    ls_url = "https://";
                }
                else
                    ls_url = "http://";

                ls_url = ls_url + GetSPSServerName();

                // as_site is trimmed only for the blank test; a non-blank value is inserted
                // untrimmed between the server name and the service path.
                if (as_site.Trim().Length > 0)
                {
                    ls_url = ls_url + "/" + as_site;
                }

                ls_url = ls_url + "/_vti_bin/sitedata.asmx";
                fes.Url = ls_url;
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    // The proxy is built from the proxy settings (address or proxy script).
                    fes.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("GetFiles_SPS url: " + ls_url, false);

                // The folder listed is the templates root from GetSPSTemplatesFolderName, a slash,
                // and the adjusted folder, so as_folder is always relative to that root.
                _sFPUrl[] spsUrlList;
                //Uses Folder to retrieve the list of files.
                fes.EnumerateFolder(GetSPSTemplatesFolderName() +
                        "/" + as_folder, out spsUrlList);


                var spsfileList = new System.Collections.ArrayList();
                // A null list from the service is handled the same way as an empty folder.
                if (spsUrlList != null)
                {
                    // Subfolders and non-.docx items are skipped. The extension test is
                    // case-sensitive, so a name ending in ".DOCX" is left out, and only the part
                    // of the url after its last slash is kept.
                    foreach (_sFPUrl fp in spsUrlList)
                    {
                        // We only want the files, not the folders.
                        if (!fp.IsFolder && fp.Url.EndsWith(".docx"))
                            spsfileList.Add(fp.Url.Substring(fp.Url.LastIndexOf("/") + 1));
                    }
                }
                // ArrayList.Sort uses the default comparer, so names come out in culture-aware
                // alphabetical order whatever order the server returned.
                spsfileList.Sort();

                foreach (string ls_file in spsfileList)
                {
                    // Every name is followed by a semicolon, including the last one; files
                    // "b.docx" and "a.docx" give "a.docx;b.docx;".
                    as_result = as_result + ls_file + ";";
                }



                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("GetFiles_SPS result: " + as_result, false);
            }
            catch (SoapException ex)
            {
                // This case is returned as a string just like a file list, so callers can
                // recognise it only by its "Soap Exception in GetFiles_SPS: " prefix.
                string ls_serviceException = "Soap Exception in GetFiles_SPS: " + ex.Detail.InnerText;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Exception in GetFiles_SPS: " + ex.Detail.InnerText, false);
                return ls_serviceException;
            }
            finally
            {
                // Completion is logged on success, on the soap error path and when any other
                // exception leaves the method.
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("GetFiles_SPS Completed", false);
            }
            return as_result;
        }

        /// <summary>
        /// Used to parse the XML string and find out if the Library Folder Path exists.
        /// </summary>
        private bool fb_parseGetFolderLocation(string ap_getChildItemsResult)
        {
            // Only the first node the reader returns is checked. The result is true when that node
            // is named "AttributeValue", and false for any other first node, including an XML
            // declaration or leading whitespace.
            string ldp_getChildItemsResult = ap_getChildItemsResult;

            XmlTextReader dr_exists = new XmlTextReader(new StringReader(ldp_getChildItemsResult));
            dr_exists.Read();
            if (dr_exists.Name == "AttributeValue")
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// Used to find the errorNumber element inside an sps xml response for locatefolder
        /// </summary>
        private void fx_parseGetFolderResult(string xml, out int i_folderError, out string sFolderMessage)
        {
            // Expects the first node read to be an element that carries an ErrorNumber attribute;
            // Convert.ToInt32 throws when the value read there is not a number.
            XmlTextReader dr_folderError = new XmlTextReader(new StringReader(xml));
            dr_folderError.Read();
            dr_folderError.MoveToAttribute("ErrorNumber");
            dr_folderError.ReadAttributeValue();
            i_folderError = Convert.ToInt32(dr_folderError.Value);

            sFolderMessage = dr_folderError.ReadString();
        }

        /// <summary>
        /// Asks the server for its locale id on every read of the property. Unlike GetFiles_SPS, it
        /// always uses the credentials in fey and never adds a site to the url.
        /// </summary>
        public int SharePointLcid
        {
            get
            {
                string ls_server = string.Empty;
                UploadFile sps_docManService = new UploadFile();

                sps_docManService.Credentials = fey;

                string ls_url = string.Empty;

                if (fer == "NTLM")
                {
                    ls_url = "https://";
                }
                else
                    ls_url = "http://";
                ls_url = ls_url + GetSPSServerName();

                // The bare server url, taken before the service path is added, is what GetLCID
                // receives as its argument.
                ls_server = ls_url;


                ls_url = ls_url + "/_vti_bin/DocManBinding/UploadFile.asmx";

                sps_docManService.Url = ls_url;
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    sps_docManService.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }
                return Convert.ToInt32(sps_docManService.GetLCID(ls_server));
            }

        }

        /// <summary>
        /// Returns the viewer page link for a record folder, or empty when no viewer page is used.
        /// </summary>
        private string GetViewLocation(string as_type, string as_id)
        {
            // Besides building the link, this method stores the record password setting in ffq.
            // GetSPSFolderLocation calls it before CreateDirectoryMoreParams, which appends ffq to
            // the folder url.
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("fs_CreateDirectoryMoreParams()");
            string ls_result = string.Empty;
            bool lb_addguid = false;
            string ls_special = ReadSetting("CRM_OPPREFERENCESFOLDERNAME");
            string ls_eof = ReadSetting("CRM_FOLDERNAME_" + as_type);
            ffq = ReadSetting("CRM_OPPREFERENCESFOLDERRECORDPASSWORD");
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Folder name setting: " + ls_special);
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Type folder name setting: " + ls_eof);
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Record password set: " + (!string.IsNullOrEmpty(ffq)).ToString());
            // The tests run in order, so later ones override earlier ones. The general folder name
            // setting turns the guid on unless it is "false", a type setting of "false" turns it
            // off, and a type setting of "passworded" turns it back on.
            if (ls_special.ToLower() != "false")
            {
                lb_addguid = true;
            }
            if (ls_eof.ToLower() == "false")
            {
                lb_addguid = false;
            }
            // For example, a general setting of "false" with a type setting of "passworded" still
            // ends with the guid turned on.
            if (ls_eof.ToLower() == "passworded")
            {
                lb_addguid = true;
            }

            if (lb_addguid)
            {
                // With a guid folder the link carries the record id, and a set password selects
                // the secure page. Id "{1a2b...}" with no password gives "LP-1 -
                // spsview.aspx?id={1a2b...}".
                if (ffq == string.Empty)
                {
                    ls_result = "LP-1 - spsview.aspx?id=" + as_id;
                }
                else
                {
                    ls_result = "LP-2 - secure/spsview.aspx?id=" + as_id;
                }
                return ls_result;
            }
            else
            {
                // Without a guid folder, a set password still gives a validation link, but no id
                // is appended. With no password the result is empty, which GetSPSFolderLocation
                // reads as no viewer page.
                if (ffq != string.Empty && !lb_addguid)
                {
                    ls_result = "LP-3 - spsviewvalidate.aspx?id=";
                    return ls_result;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Get folder/s of this object GUID.
        /// </summary>
        public string GetSPSFolderLocation(Guid id, string type, string subFolder)
        {
            string as_result = string.Empty;
            string ls_resultstatus = string.Empty;

            // The record id is formatted with braces ("B" format) because GetViewLocation appends
            // it to the link as it is.
            string ls_this_location = GetViewLocation(type, id.ToString("B"));

            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("GetSPSFolderLocation:" + ls_this_location);

            string ls_server = ReadSetting("CRM_SPSSERVERURL");
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("GetSPSFolderLocation:" + ls_server + "," + ls_server.Split('/').Length.ToString());
            // The viewer link only decides the flag passed to CreateDirectoryMoreParams. With a
            // link, the returned url is cut back to the first folder of the record path; without
            // one, it covers the full path.
            if (ls_this_location.Length > 0)
            {
                as_result = CreateDirectoryMoreParams(id, type, string.Empty, true, out ls_resultstatus, subFolder);
                if (ls_resultstatus.EndsWith("/"))
                {
                    ls_resultstatus = ls_resultstatus.Substring(0, ls_resultstatus.Length - 1);
                }

                if (ls_server.Split('/').Length > 1 && ls_resultstatus.StartsWith("/"))
                {
                    ls_resultstatus = ls_resultstatus.Substring(1, ls_resultstatus.Length - 1);
                }
                ls_this_location = ls_this_location + " - " + ls_resultstatus;
            }
            else
            {
                as_result = CreateDirectoryMoreParams(id, type, string.Empty, false, out ls_resultstatus, subFolder);
            }
            return as_result;
        }

        /// <summary>
        /// Returns only the folder path from the private overload and discards both of its out
        /// values.
        /// </summary>
        public string f_GetSPSFolder(Guid id, string type, string subfolder)
        {
            string ls_unused = string.Empty;
            string ls_result;
            string ls_resultversion;
            ls_result = f_GetSPSFolder(id, type, out ls_unused, out ls_resultversion, subfolder);
            // we ignore resultversion
            return ls_result;
        }

        /// <summary>
        /// Looks up a library path by suffix, "CRM_OPPREFERENCES_" plus the argument, and falls
        /// back to the general CRM_OPPREFERENCESLIBRARYPATH setting when that value is blank.
        /// f_GetSPSFolder passes the entity type as the suffix.
        /// </summary>
        private string get_LibraryPath(string as_oppref_subfolder)
        {
            string as_result = ReadSetting("CRM_OPPREFERENCESLIBRARYPATH");
            string as_subfolderResult = ReadSetting("CRM_OPPREFERENCES_" + as_oppref_subfolder);
            if (as_subfolderResult.Trim().Length == 0)
            {
                as_subfolderResult = as_result;
            }

            return as_subfolderResult;
        }

        /// <summary>
        /// Builds a record's folder path in up to three levels: type path, record folder, then
        /// subfolder. Each level goes to CreateSPSDirectory before the next is appended. The first
        /// create result starting with Constants.ERROR_TOKEN is returned in place of the path, and
        /// as_resultversion then stays empty.
        /// </summary>
        private string f_GetSPSFolder(Guid ag_id, string as_type, out string as_resultversion, out string as_libresult, string as_subfolder)
        {
            as_resultversion = string.Empty;
            string ls_result, ls_query, ls_resultversion, ls_createresult, ls_locationvalue;
            bool lb_addTypeFolder;
            string ls_special = ReadSetting("CRM_OPPREFERENCESFOLDERNAME");
            string ls_typeFolderName = ReadSetting("CRM_FOLDERNAME_" + as_type);
            string ls_subLibrary = ReadSetting("CRM_SUBLIBRARY_" + as_type);
            string ls_rootFolder = ReadSetting("CRM_ROOTFOLDER");
            string ls_lib_fieldnameresult = ReadSetting("CRM_LIBRARYPATHOPTION_" + as_type);
            string ls_version_fieldname = ReadSetting("CRM_RESULTVERSION_" + as_type);
            // The type folder is added when either the library option or the result version
            // setting for the type is empty. This is decided before the fallback further down
            // fills those values, so the fallback does not change it.
            if (ls_lib_fieldnameresult == string.Empty || ls_version_fieldname == string.Empty)
            {
                lb_addTypeFolder = true;
            }
            else
            {
                lb_addTypeFolder = false;
            }
            string ls_defaultVersion = ReadSetting("CRM_DEFAULTRESULTVERSION");
            string ls_templateRootFolder = ReadSetting("CRM_TEMPLATESFOLDERNAME");
            string ls_loc_fieldname = ReadSetting("CRM_LOCFIELDNAME_" + as_type);

            // The location field name defaults to "location" and is used both in the query and to
            // find the element in the fetch result.
            if (ls_loc_fieldname == string.Empty) { ls_loc_fieldname = "location"; }

            // The FetchXML asks for the location field of the single record whose "<type>id"
            // attribute equals the guid. Names are passed through SecurityElement.Escape before
            // going into attribute values.
            ls_query = "<fetch >";
            ls_query = ls_query + "<entity name='" + SecurityElement.Escape(as_type) + "'>";
            ls_query = ls_query + "<attribute name='" + SecurityElement.Escape(ls_loc_fieldname) + "'/>";
            ls_query += "<filter>";
            ls_query = ls_query + "<condition attribute='" + SecurityElement.Escape(as_type) + "id' operator='eq' value='" + ag_id.ToString() + "'/>";
            ls_query += "</filter>";
            ls_query += "</entity>";
            ls_query += "</fetch>";
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Executing query: " + ls_query);
            ls_result = string.Empty;
            ls_locationvalue = string.Empty;
            // A failure in the fetch or in parsing its result is only logged. The location then
            // stays empty, and the path is built without a location prefix.
            try
            {
                ls_result = fek.CrmCommunicator.Fetch(ls_query, false);
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Query executed fine: " + ls_result);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(ls_result);
                // Only the first matching element is used, because the loop breaks after it. An
                // exception while reading an element is ignored, and the next element is tried.
                foreach (XmlNode obj in xmldoc.GetElementsByTagName(ls_loc_fieldname))
                {
                    try
                    {
                        ls_locationvalue = obj.InnerText;
                        ls_locationvalue = fs_RemoveLastSlash(ls_locationvalue);
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("Revision loop result: " + ls_locationvalue);

                        break;
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Exception in f_GetSPSFolder: " + ex.Message);
            }

            ls_resultversion = string.Empty;
            // The library path is looked up with the entity type as suffix and is passed to every
            // CreateSPSDirectory call below.
            as_libresult = get_LibraryPath(as_type);

            // When the type has neither a library option nor a sublibrary, the templates folder
            // and the default version are used, with CRM_ROOTFOLDER as the sublibrary. Any of
            // these settings that is missing becomes an empty path segment.
            if (ls_lib_fieldnameresult.Length == 0 && ls_subLibrary.Length == 0)
            {
                if (ls_templateRootFolder.Length > 0)
                {
                    ls_lib_fieldnameresult = ls_templateRootFolder;
                    ls_version_fieldname = ls_defaultVersion;
                }
                else
                {
                    ls_lib_fieldnameresult = string.Empty;
                }
                if (ls_rootFolder.Length > 0)
                {
                    ls_subLibrary = ls_rootFolder;
                }
                else
                {
                    ls_subLibrary = string.Empty;
                }
            }

            // Library option "Docs", version "v1" and sublibrary "Sales" give "Docs/Sales" with no
            // type folder. With no type settings, templates folder "Templates", root "Root" and
            // type "account" give "Templates/Root/account". With none of these set, the path is
            // "//account".
            if (lb_addTypeFolder)
            {
                ls_resultversion = ls_resultversion + ls_lib_fieldnameresult + "/" + ls_subLibrary + "/" + as_type;
            }
            else
            {
                ls_resultversion = ls_resultversion + ls_lib_fieldnameresult + "/" + ls_subLibrary;
            }


            ls_resultversion = ls_resultversion.Replace("\\", "/");
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Final result: " + ls_resultversion);

            ls_createresult = CreateSPSDirectory(ls_resultversion, false, as_libresult);
            if (ls_createresult.StartsWith(Constants.ERROR_TOKEN))
            {
                ls_resultversion = ls_createresult;
                return ls_resultversion;
            }

            // The location prefix is cut to its first 50 characters before it becomes part of a
            // folder name.
            if (ls_locationvalue.Length > 50)
            {
                ls_locationvalue = ls_locationvalue.Substring(0, 50);
            }

            // && binds tighter than ||, so a record folder is added when the type setting is
            // "true", or when the general setting is "true" and the type setting is empty. A type
            // setting of "false" or "passworded" adds no record folder here.
            if (ls_typeFolderName.ToLower() == "true" || ls_special.ToLower() == "true" && ls_typeFolderName.Length == 0)
            {
                if (ls_locationvalue.Length == 0)
                {
                    // The braces of the record guid become "[" and "]". For example, "{1a2b...}"
                    // becomes "[1a2b...]". Lookups of the record folder depend on exactly this
                    // form.
                    ls_resultversion = ls_resultversion + "/" + ag_id.ToString("B").Replace("{", "[").Replace('}', ']') + "/";
                }
                else
                {
                    // This is a record folder with a location prefix. For example, location "Acme"
                    // gives "Acme - [guid]/". The trailing slash means a later subfolder can be
                    // appended directly.
                    ls_resultversion = ls_resultversion + "/" + ls_locationvalue + " - " + ag_id.ToString("B").Replace("{", "[").Replace('}', ']') + "/";
                }
            }

            ls_resultversion = ls_resultversion.Replace("\\", "/");
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Folder with record: " + ls_resultversion);

            // The path is sent to CreateSPSDirectory again with the record folder added; when no
            // record folder was added, this repeats the type path.
            ls_createresult = CreateSPSDirectory(ls_resultversion, false, as_libresult);
            if (ls_createresult.StartsWith(Constants.ERROR_TOKEN))
            {
                ls_resultversion = ls_createresult;
                return ls_resultversion;
            }

            // The version setting is handed back only once the record level has succeeded; an
            // earlier error return leaves as_resultversion empty.
            as_resultversion = ls_version_fieldname;
            if (!string.IsNullOrEmpty(as_subfolder))
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Subfolder: " + as_subfolder);
                // as_subfolder is appended after the record folder's trailing slash. If no record
                // folder was added, a slash is put between the type path and the subfolder.
                ls_resultversion = ls_resultversion + (ls_resultversion.EndsWith("/") ? string.Empty : "/") + as_subfolder + "/";
                ls_resultversion = ls_resultversion.Replace("\\", "/");
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Folder with subfolder: " + ls_resultversion);

                // The subfolder level is sent as well, and the path returned in this case ends in
                // a slash.
                ls_createresult = CreateSPSDirectory(ls_resultversion, false, as_libresult);
                if (ls_createresult.StartsWith(Constants.ERROR_TOKEN))
                {
                    ls_resultversion = ls_createresult;
                    return ls_resultversion;
                }
            }

            return ls_resultversion;
        }

        /// <summary>
        /// Uses true for the flag and an empty library url.
        /// </summary>
        private string CreateSPSDirectory(string as_sitepaths)
        {
            return CreateSPSDirectory(as_sitepaths, true, string.Empty);
        }

        /// <summary>
        /// Only logs and forwards to the three-argument CreateDirectoryMoreParams overload,
        /// returning its output unchanged, so strings starting with Constants.ERROR_TOKEN reach the
        /// caller as they are.
        /// </summary>
        private string CreateSPSDirectory(string as_sitepaths, bool ab_versioninname, string as_url)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("fs_CreateDirectoryMoreParams()");
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("fs_CreateDirectoryMoreParams, sitepaths " + as_sitepaths + ", create if not exists " + ab_versioninname.ToString() + "/" + as_url);
            string methodOutput = string.Empty;
            methodOutput = CreateDirectoryMoreParams(as_sitepaths, ab_versioninname, as_url);
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("fs_CreateDirectoryMoreParams() out->" + methodOutput);
            return methodOutput;
        }

        /// <summary>
        /// Turns the path from f_GetSPSFolder into a full url and checks the folder with
        /// FileExistsSPS. It returns the url, an error string from either step, or "ACTION RECREATE
        /// FOLDER " plus the url when the folder is missing.
        /// </summary>
        private string CreateDirectoryMoreParams(Guid ap_Guid,
            string ap_entityName,
            string sitepaths,
            bool ab_versioninname,
            out string as_libresult,
            string as_subFolder)
        {
            string result = string.Empty;
            string libraryPath;
            string existsResult = string.Empty;
            libraryPath = string.Empty;
            as_libresult = string.Empty;
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("CreateDirectoryMoreParams");
            string folderToCheck;
            // The scheme here comes from the CRM_SPSUSESSL setting, not from fer as in
            // GetFiles_SPS.
            string useSsl = ReadSetting("CRM_SPSUSESSL");
            string version = string.Empty;
            result = f_GetSPSFolder(ap_Guid, ap_entityName, out version, out libraryPath, as_subFolder);
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("CreateDirectoryMoreParams folder: " + result);
            if (result.StartsWith(Constants.ERROR_TOKEN))
            {
                return result;
            }
            // When the flag is set, the full relative path goes to as_libresult, prefixed with "/"
            // plus the library path and "/" when a library path exists, and result is cut to its
            // first segment. The path always has a slash because f_GetSPSFolder joins its parts
            // with one, so "Docs/Sales/Acme - [guid]/" keeps "Docs".
            if (ab_versioninname)
            {
                as_libresult = result;
                if (libraryPath.Trim().Length > 0)
                {
                    as_libresult = "/" + libraryPath + "/" + as_libresult;
                }
                result = result.Substring(0, result.IndexOf("/"));
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("CreateDirectoryMoreParams root folder: " + result);
            }
            if (libraryPath.Trim().Length > 0)
            {
                result = libraryPath + "/" + result;
            }
            // The url is assembled as server, optional library, folder and sitepaths, and it ends
            // in a slash when sitepaths is empty. Server "srv", library "Lib" and folder "Docs"
            // give "srv/Lib/Docs/".
            result = GetSPSServerName() + "/" + result;
            result = result.Replace("\\", "/");
            result = result + "/" + sitepaths;
            result = result.Replace("\\", "/");
            if (useSsl.ToLower() == "true")
            {
                result = "https://" + result;
            }
            else
            {
                result = "http://" + result;
            }
            // %5C is turned back into a backslash after the slash replacements, so that backslash
            // survives into the url.
            result = result.Replace("%5C", "\\");
            folderToCheck = result.Substring(result.IndexOf("/", 9));
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Executing find_Folder with doclib: " + folderToCheck);
            existsResult = FileExistsSPS(folderToCheck, version, libraryPath);
            if (existsResult.StartsWith(Constants.ERROR_TOKEN))
            {
                result = existsResult;
                return result;
            }
            // A missing folder does not produce an error string; the caller instead gets the url
            // behind an "ACTION RECREATE FOLDER " prefix.
            if (existsResult.StartsWith("FILE NOT EXISTS"))
            {
                return "ACTION RECREATE FOLDER " + result;
            }
            // ffq holds the record password setting read by GetViewLocation, and when it is set it
            // is appended as a password query parameter.
            if (ffq != string.Empty)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Record password added to url");
                result = result + "?password=" + ffq;
            }
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Final output: " + result);
            return result;
        }
    }
}

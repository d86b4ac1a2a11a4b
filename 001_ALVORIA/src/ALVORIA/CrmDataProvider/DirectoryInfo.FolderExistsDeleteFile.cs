/*
 * Checks whether a SharePoint folder exists and deletes a file from the templates list by building
 * SOAP service clients for a site and calling them. Both methods turn the input into a relative
 * path separated by '/', then build each service URL from a scheme (fer or
 * ConfigurationData.Protokoll), GetSPSServerName(), the site name and a /_vti_bin endpoint. They
 * share the instance fields fey (credentials) and fes (the SiteData client); FolderExistsSPS
 * rebuilds fey when ffg is true, while DeleteFile_SPS uses whatever fey holds at that moment.
 * Results come back as strings: a path or success marker, "NCNF" when nothing matches, or text
 * starting with "ec" on errors.
 */
using System;
using System.Net;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider
{
    public partial class DirectoryInfo
    {
        #region sharepoint SPS SPD

        #region functions
        /// <summary>
        /// Returns the server-side path of the matching folder, "NCNF" when the parent cannot be
        /// listed or nothing matches, or "ec:" plus the error text. It splits the path into
        /// baseFolder (the listed parent), testFolder (one segment below it) and testSubSubFolder
        /// (the rest), and then walks at most two EnumerateFolder levels. When ffg is set, it also
        /// grants rights on the folder it returns.
        /// </summary>
        public string FolderExistsSPS(string as_FolderName, string as_site)
        {
            // Every exit from the try block overwrites this value, so "Unknown" reaches the caller
            // only if no branch runs.
            string MyReturnValue = "Unknown";
            string ls_folder = "";
            string ls_site = "";
            try
            {
                string baseFolder = String.Empty;
                ls_folder = as_FolderName;

                // ls_siteName loses ":81" so the service URLs use the plain site path, while
                // as_site keeps the marker and later selects the branch that skips renaming.
                string ls_siteName = as_site.Replace(":81", String.Empty);
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Filename: " + ls_folder);
                // check and transform path

                // change the seperator from '\' to '/'
                ls_folder = ls_folder.Replace('\\', '/');
                // Replacing the slashes first means a prefix written with either separator reaches
                // this replacement in the same form.
                ls_folder = ls_folder.Replace(ConfigurationData.Protokoll + ":/", "/");

                // fey is rebuilt before any client exists, so the SiteData and UploadFile clients
                // created below both get these credentials.
                if (ffg)
                {
                    fey = new NetworkCredential(fez, ffa, ffb);
                }

                // remove the first or the last '/', because otherwise the LastIndex('/') at the end doesn't act correct
                if (ls_folder.EndsWith("/"))
                    ls_folder = ls_folder.Substring(0, ls_folder.Length - 1);
                // Only one leading and one trailing '/' are removed, which is enough for the
                // LastIndexOf and IndexOf arithmetic below to count segments from the first
                // character.
                if (ls_folder.StartsWith("/"))
                    ls_folder = ls_folder.Substring(1);

                // as_FolderName keeps the full normalized path, because ls_folder is cut down
                // below and the subfolder tail is read from this copy.
                as_FolderName = ls_folder;

                // need to set the path
                if (ls_folder.IndexOf("templates/") != -1)
                {
                    // For a template path the parent is the folder that holds "templates". For
                    // example, "crm/Acme/templates/Offer/Draft" gives "crm/Acme/", whose last '/'
                    // is at 8, so baseFolder becomes "crm/Acme".
                    if (ls_folder.LastIndexOf('/') != -1)
                    {
                        baseFolder = ls_folder.Substring(0, ls_folder.Substring(0, ls_folder.IndexOf("templates/")).LastIndexOf('/'));
                    }
                }
                else if (ls_folder.LastIndexOf('/') != -1)
                {
                    // Without "templates/" the parent is everything before the last '/':
                    // "sites/crm/Acme/Offers" gives baseFolder "sites/crm/Acme".
                    baseFolder = ls_folder.Substring(0, ls_folder.LastIndexOf('/'));
                }
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Folder Path: " + baseFolder);

                string testSubFolder, testFolder, testSubSubFolder;
                global::CrmDataProvider.SharepointDocMan.UploadFile _DocMng;

                // get the folder after the distributor basefolder
                int ls_slashcount = ls_folder.IndexOf("/", baseFolder.Length + 1) - baseFolder.Length;
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("slashcount: " + ls_slashcount.ToString());
                // ls_slashcount is the distance from the end of baseFolder to the next '/'. For
                // "crm/Acme/templates/Offer/Draft" it is 18 - 8 = 10, so ls_folder becomes the 9
                // characters from index 9, "templates". For "sites/crm/Acme/Offers" no '/'
                // follows, so the count is negative and the else branch keeps "Offers".
                if (ls_slashcount > 0)
                {
                    ls_folder = ls_folder.Substring(baseFolder.Length + 1, ls_slashcount - 1);
                }
                else
                    if (baseFolder.Length > 0)
                        ls_folder = ls_folder.Substring(baseFolder.Length + 1);

                testFolder = ls_folder;
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("testFolder: " + ls_folder);

                testSubSubFolder = String.Empty;
                try
                {
                    // The subfolder part is everything after the '/' that ends testFolder. The
                    // template example gives "Offer/Draft", and a path ending in testFolder leaves
                    // it empty.
                    if (as_FolderName.IndexOf("/", baseFolder.Length + 1) > 0)
                    {
                        testSubSubFolder = as_FolderName.Substring(as_FolderName.IndexOf("/", baseFolder.Length + 1) + 1);
                    }
                }
                catch (System.Exception) { }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("testSubSubFolder: " + testSubSubFolder);

                // A new SiteData client replaces whatever fes held before; its URL is
                // ".../<site>/_vti_bin/SiteData.asmx", or the same without the site part when the
                // trimmed site name is empty.
                fes = new global::CrmDataProvider.SharepointSiteData.SiteData();
                fes.Credentials = fey;

                ls_site = String.Empty;
                // When fer is exactly "https", https is used; any other value falls back to
                // ConfigurationData.Protokoll.
                if (fer == "https")
                {
                    ls_site = "https://";
                }
                else
                {
                    ls_site = ConfigurationData.Protokoll + "://";
                }
                ls_site = ls_site + GetSPSServerName();
                if (ls_siteName.Trim().Length > 0)
                    ls_site = ls_site + "/" + ls_siteName;
                ls_site += "/_vti_bin/SiteData.asmx";
                fes.Url = ls_site;
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fes.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("sitedata: " + ls_site);

                // This UploadFile client uses the same scheme, server and site, and it does the
                // renaming and the AddSecurity calls below.
                _DocMng = new global::CrmDataProvider.SharepointDocMan.UploadFile();

                _DocMng.Credentials = fey;

                ls_site = String.Empty;
                if (fer == "https")
                {
                    ls_site = "https://";
                }
                else
                {
                    ls_site = ConfigurationData.Protokoll + "://";
                }
                ls_site = ls_site + GetSPSServerName();
                if (ls_siteName.Trim().Length > 0)
                    ls_site = ls_site + "/" + ls_siteName;
                ls_site += "/_vti_bin/UploadFile.asmx";
                _DocMng.Url = ls_site;
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    _DocMng.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                testSubFolder = String.Empty;
                // This cuts ls_folder so that it starts at "templates/", the same form
                // testSubFolder is cut to inside the loop, so the two can be compared directly.
                if (ls_folder.IndexOf("templates/") > -1)
                    ls_folder = ls_folder.Substring(ls_folder.IndexOf("templates/"));

                //check MainFolder
                global::CrmDataProvider.SharepointSiteData._sFPUrl[] MyStructInfo;
                string testURL;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("baseFolder: " + baseFolder);

                // Only the direct children of baseFolder are compared against ls_folder; a null
                // listing ends the method with "NCNF".
                fes.EnumerateFolder(baseFolder, out MyStructInfo);

                if (MyStructInfo == null)
                {
                    MyReturnValue = "NCNF";
                    goto ProcEnd;
                }

                // Only entries with IsFolder set are compared. The first folder whose relative
                // name equals ls_folder, ignoring case, decides the result, and every branch after
                // that match jumps to ProcEnd, so later entries are never examined.
                for (int i = 0; i < MyStructInfo.Length; i++)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("crmsubfolderfolder? " + MyStructInfo[i].IsFolder + " ---> " + MyStructInfo[i].Url);
                    if (MyStructInfo[i].IsFolder)
                    {
                        // The child URL is made relative by removing "baseFolder/". For example,
                        // "sites/crm/Acme/offers" becomes "offers", which matches ls_folder
                        // "Offers" in lowercase.
                        testSubFolder = MyStructInfo[i].Url.Replace(baseFolder + "/", String.Empty);

                        if (testSubFolder.IndexOf("templates/") > -1)
                            testSubFolder = testSubFolder.Substring(testSubFolder.IndexOf("templates/"));

                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("testSubFolder: " + testSubFolder.ToLower() + "---->" + ls_folder.ToLower());

                        if (testSubFolder.ToLower() == ls_folder.ToLower())
                        {


                            // The match above ignores case, so this step compares the full URL and
                            // runs only when the stored casing differs from the requested path.
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("check " + baseFolder + "/" + testFolder.ToLower() + "---->" + MyStructInfo[i].Url.ToString().ToLower());

                            //check the folder in lowercase, because sharepoint convert the folder names lower
                            if ((baseFolder + "/" + testFolder).ToLower() != MyStructInfo[i].Url.ToString().ToLower())
                            {
                                //rename the folder in lowercase
                                try
                                {
                                    // A site given with ":81" returns the existing URL as it is,
                                    // without renaming. When testSubSubFolder is empty, the result
                                    // ends with "/".
                                    if (as_site.IndexOf(":81") != -1)
                                    {
                                        //IIS Part without WSS

                                        if (Debugger.DebuggingIsActive)
                                            ManagedConnection.Instance.DebugMsg("Folder exists --> " + MyStructInfo[i].Url);

                                        if (ffg)
                                        {
                                            testURL = _DocMng.Url.Replace("/_vti_bin/UploadFile.asmx", String.Empty);
                                            testURL = testURL + "/" + MyStructInfo[i].Url + (testSubSubFolder == string.Empty ? string.Empty : "/" + testSubSubFolder);
                                            // The folder URL is the UploadFile service URL with
                                            // its endpoint path removed, followed by the found URL
                                            // and any subfolder tail. AddSecurity receives ffh and
                                            // "Everyone", and its boolean result is only logged.
                                            bool retv = _DocMng.AddSecurity(testURL, ffh, "Everyone");
                                            if (Debugger.DebuggingIsActive)
                                                ManagedConnection.Instance.DebugMsg("Add full rights --> " + retv.ToString());
                                        }

                                        MyReturnValue = MyStructInfo[i].Url + "/" + testSubSubFolder;

                                        goto ProcEnd;
                                    }

                                    // The folder is renamed to the requested casing. A
                                    // SoapException from this call is only logged, and the method
                                    // then continues as if the folder had the requested name.
                                    _DocMng.RenameFolder(MyStructInfo[i].Url, baseFolder + "/" + testFolder);
                                }
                                catch (SoapException sExp)
                                {
                                    if (Debugger.DebuggingIsActive)
                                        ManagedConnection.Instance.DebugMsg(
                                            "rename exp: " + sExp.Message + "   ----   " +
                                            sExp.Detail.InnerText + "\n" +
                                            sExp.StackTrace);
                                }
                            }
                            //need to check, if we need a subsubfolder

                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Folder exists --> " + baseFolder + "/" + testFolder + "/" + testSubSubFolder);

                            // A subfolder tail needs one more listing, of baseFolder/testFolder,
                            // which uses the requested casing. A null listing, or no child whose
                            // relative name equals the tail, gives "NCNF" even though testFolder
                            // exists.
                            if (testSubSubFolder.Length > 0)
                            {
                                fes.EnumerateFolder(baseFolder + "/" + testFolder, out MyStructInfo);

                                if (MyStructInfo == null)
                                {
                                    MyReturnValue = "NCNF";
                                    goto ProcEnd;
                                }

                                for (int ii = 0; ii < MyStructInfo.Length; ii++)
                                {
                                    if (MyStructInfo[ii].IsFolder)
                                    {
                                        if (Debugger.DebuggingIsActive)
                                            ManagedConnection.Instance.DebugMsg("subsubfolderfolder ---> " + MyStructInfo[ii].Url);

                                        // Both the child URL and the prefix are lowercased before
                                        // the prefix is removed, so a case difference in the
                                        // parent path does not stop the prefix from being
                                        // stripped.
                                        string foundFolder = MyStructInfo[ii].Url.ToLower().Replace((baseFolder + "/" + testFolder + "/").ToLower(), String.Empty);

                                        if (Debugger.DebuggingIsActive)
                                            ManagedConnection.Instance.DebugMsg("check folder " + foundFolder.ToLower() + "---->" + testSubSubFolder.ToLower());

                                        if (foundFolder.ToLower() == testSubSubFolder.ToLower())
                                        {
                                            if (ffg)
                                            {
                                                testURL = _DocMng.Url.Replace("/_vti_bin/UploadFile.asmx", String.Empty);
                                                // Empty parts are skipped, so an empty baseFolder
                                                // does not put "//" into the URL passed to
                                                // AddSecurity.
                                                testURL = testURL + (baseFolder == string.Empty ? string.Empty : "/" + baseFolder);
                                                testURL = testURL + (testFolder == string.Empty ? string.Empty : "/" + testFolder);
                                                testURL = testURL + (testSubSubFolder == string.Empty ? string.Empty : "/" + testSubSubFolder);
                                                bool retv = _DocMng.AddSecurity(testURL, ffh, "Everyone");
                                                if (Debugger.DebuggingIsActive)
                                                    ManagedConnection.Instance.DebugMsg("Add full rights --> " + retv.ToString());
                                            }

                                            // The returned path uses the requested casing of the
                                            // three parts, not the casing stored on the server.
                                            MyReturnValue = baseFolder + "/" + testFolder + "/" + testSubSubFolder;
                                            goto ProcEnd;
                                        }
                                    }
                                }

                                MyReturnValue = "NCNF";
                                goto ProcEnd;
                            }


                            // With no subfolder tail, the match at testFolder is final; rights are
                            // granted on it when ffg is set.
                            if (ffg)
                            {
                                testURL = _DocMng.Url.Replace("/_vti_bin/UploadFile.asmx", String.Empty);
                                testURL = testURL + (baseFolder == string.Empty ? string.Empty : "/" + baseFolder);
                                testURL = testURL + (testFolder == string.Empty ? string.Empty : "/" + testFolder);
                                bool retv = _DocMng.AddSecurity(testURL, ffh, "Everyone");
                                if (Debugger.DebuggingIsActive)
                                    ManagedConnection.Instance.DebugMsg("Add full rights --> " + retv.ToString());
                            }

                            // The result is the path the caller asked for,
                            // "baseFolder/testFolder", rebuilt from the normalized input.
                            MyReturnValue = baseFolder + "/" + testFolder;
                            goto ProcEnd;
                        }
                    }
                }

                // This point is reached only when no folder in the first listing matched
                // ls_folder.
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("folder not found");

                MyReturnValue = "NCNF";
                goto ProcEnd;
            }
            catch (SoapException se)
            {
                // SOAP faults become "ec:" plus the text of the fault detail, so callers receive a
                // string and no exception.
                String se_ErrorText = "ec:" + se.Detail.InnerText;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("saopm exp mc:" + se.Detail.InnerText);
                MyReturnValue = se_ErrorText;
                goto ProcEnd;
            }
            catch (System.Exception exp)
            {
                // Any other exception, including one from the Substring arithmetic above, is
                // returned as "ec:" plus its message.
                String se_ErrorText = "ec:" + exp.Message;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("saopm exp mc:" + exp.Message + "\n" + exp.StackTrace.ToString());
                MyReturnValue = se_ErrorText;
                goto ProcEnd;
            }
            finally
            {
                // The finally block also runs for every goto that leaves the try, so the
                // "finished" message is logged on every path through the method.
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("FolderExistsSPS  finished");
            }
        // All exits meet at this label, so there is a single return statement.
        ProcEnd:
            return MyReturnValue;
        }
        #endregion
        #region SPD
        /// <summary>
        /// Deletes a file from the templates list and then sends an HTTP DELETE for its URL. It
        /// looks up the list item's ID and FileRef with SiteData.GetListItems, posts a Delete batch
        /// through Lists.UpdateListItems and, if the response reports code 0x0000, requests the
        /// DELETE. On success it returns the literal "https"; failures return text starting with
        /// "ec" ("ec: " or "ecd done: ").
        /// </summary>
        public string DeleteFile_SPS(string as_Filename, string as_site)
        {
            string MyReturnValue = "Unknown";
            string ls_filename = "";
            string ls_site = "";
            String se_ErrorText = "";
            string ls_path = "";
            string ls_fileID = "";
            string ls_URL = "";

            try
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Filename: " + as_Filename);

                // change the seperator from '\' to '/'
                as_Filename = as_Filename.Replace('\\', '/');
                // Normalization matches FolderExistsSPS, except that no leading '/' is removed, so
                // the stored name keeps whatever prefix survives here.
                as_Filename = as_Filename.Replace(ConfigurationData.Protokoll + ":/", "/");

                // remove the last '/', because otherwise the LastIndex('/') at the end doesn't act correct
                if (as_Filename.EndsWith("/"))
                    as_Filename = as_Filename.Substring(0, as_Filename.Length - 1);

                if (as_Filename.IndexOf("/") != -1)
                {
                    ls_path = as_Filename.Substring(as_Filename.LastIndexOf("/") + 1);// +1 to delete "/"
                    ls_path = ls_path.Substring(0, ls_path.LastIndexOf("/") + 1);// +1 to delete "/"
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Pfad: " + ls_path);
                    if (ls_path.StartsWith("templates") && ls_path.EndsWith("/"))
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("template/");
                        as_Filename = as_Filename.Replace(ls_path, "templates/" + ls_path.Substring(1, ls_path.Length - 2) + "%2F");
                    }
                }
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Change filename path to: " + as_Filename);


                ls_fileID = String.Empty;
                ls_URL = String.Empty;

                // Both clients here take as_site unchanged; unlike FolderExistsSPS, this method
                // does not remove ":81".
                fev = new global::CrmDataProvider.SharepointLists.Lists();

                fev.Credentials = fey;

                ls_filename = String.Empty;
                // The scheme follows the same rule as in FolderExistsSPS: exactly "https" in fer
                // forces https, and any other value uses ConfigurationData.Protokoll.
                if (fer == "https")
                {
                    ls_filename = "https://";
                }
                else
                {
                    ls_filename = ConfigurationData.Protokoll + "://";
                }
                ls_filename = ls_filename + GetSPSServerName();
                if (as_site.Trim().Length > 0)
                    ls_filename = ls_filename + "/" + as_site;

                ls_filename += "/_vti_bin/Lists.asmx";
                fev.Url = ls_filename;
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fev.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                // initialize Site Data object for file operations

                fes = new global::CrmDataProvider.SharepointSiteData.SiteData();

                // fey is not set in this method, so these clients use the credentials left by an
                // earlier call that set it, such as FolderExistsSPS with ffg true.
                fes.Credentials = fey;

                ls_site = String.Empty;
                if (fer == "https")
                {
                    ls_site = "https://";
                }
                else
                {
                    ls_site = ConfigurationData.Protokoll + "://";
                }
                ls_site = ls_site + GetSPSServerName();
                if (as_site.Trim().Length > 0)
                    ls_site = ls_site + "/" + as_site;

                ls_site += "/_vti_bin/SiteData.asmx";
                fes.Url = ls_site;
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fes.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("sitedata: " + ls_site);

                // search the file to get the fileid

                XmlDocument xD = new XmlDocument();
                XmlElement eQuery;
                eQuery = xD.CreateElement("Query");
                eQuery.InnerXml = "<OrderBy />";

                XmlElement eQueryOptions;
                eQueryOptions = xD.CreateElement("QueryOptions");
                // The folder option is "templates/" followed by the text after the last '/', or by
                // the whole name when there is no '/'. For example, "Offer.docx" gives
                // "<Folder>templates/Offer.docx</Folder>".
                eQueryOptions.InnerXml = "<Folder>templates/" + as_Filename.Substring(as_Filename.LastIndexOf("/") + 1) + "</Folder>";

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("eQueryOptions: " + eQueryOptions.InnerText);

                String MyResult;
                try
                {
                    // The list is identified by GetSPSTemplatesFolderID(), the same ID that
                    // UpdateListItems receives below, and the string it returns is parsed as XML.
                    MyResult = fes.GetListItems(GetSPSTemplatesFolderID(), eQueryOptions.InnerXml, String.Empty, 1000);
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Get FILE-INFO: " + MyResult);

                    XmlDocument xD2 = new XmlDocument();
                    xD2.LoadXml(MyResult);

                    // Of these prefixes, only ns4 (the rowset namespace) is used by the XPath
                    // below.
                    XmlNamespaceManager _xm = new XmlNamespaceManager(xD2.NameTable);
                    _xm.AddNamespace("ns1", "http://schemas.microsoft.com/sharepoint/soap/");
                    _xm.AddNamespace("ns2", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
                    _xm.AddNamespace("ns3", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
                    _xm.AddNamespace("ns4", "urn:schemas-microsoft-com:rowset");

                    // A row matches when its ows_LinkFilename contains as_Filename anywhere, with
                    // case mattering. Each match overwrites the ID and URL, so the last matching
                    // row wins, and with no match both stay empty.
                    foreach (XmlNode xNode in xD2.SelectNodes("//ns4:data/ns4:row", _xm))
                    {
                        if (xNode.Attributes.GetNamedItem("ows_LinkFilename").InnerText.ToString().IndexOf(as_Filename) != -1)
                        {
                            ls_fileID = xNode.Attributes.GetNamedItem("ows_ID").InnerText.ToString();
                            ls_URL = xNode.Attributes.GetNamedItem("ows_FileRef").InnerText.ToString();
                        }
                    }

                }
                catch (SoapException se)
                {
                    // A SOAP fault during the lookup returns "ec: " plus the fault detail before
                    // any delete is sent.
                    se_ErrorText = "ec: " + se.Detail.InnerText;

                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("saopm exp ol:" + se.Detail.InnerText);

                    MyReturnValue = se_ErrorText;
                    goto ProcEnd;
                }

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("FileID: " + ls_fileID);

                // delete the file

                String Updates2 = @"<Batch><Method ID='" + ls_fileID + "'><Field Name='FileRef'>" + GetSPSTemplatesFolderName() + "/" + as_Filename + "</Field><Field Name='Action'>Delete</Field></Method></Batch>";

                // The batch names the item by the looked-up ID and by FileRef, built as
                // GetSPSTemplatesFolderName() + "/" + as_Filename, and requests the Delete action.
                // It is wrapped in an "updates" element through InnerXml.
                XmlDocument XDoc2 = new XmlDocument();
                XmlElement el2;
                el2 = XDoc2.CreateElement("updates");
                el2.InnerXml = Updates2;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Del Updates String");

                // The batch is sent even when ls_fileID is empty; the empty ID is only detected in
                // the check that follows.
                XmlNode Result2 = fev.UpdateListItems(GetSPSTemplatesFolderID(), el2);

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("result deletereport: " + Result2.OuterXml);

                // Success requires a non-empty ID and, after lowercasing, the text error
                // code="0x0000" somewhere in the response. Otherwise the method returns "ec: "
                // plus the response text and sends no HTTP request.
                if (ls_fileID.Length == 0 || Result2.OuterXml.ToLower().IndexOf("error code=\"0x0000\"") == -1)
                {
                    MyReturnValue = "ec: " + Result2.InnerText;
                    goto ProcEnd;
                }
                if (Result2.OuterXml.ToLower().IndexOf("error code=\"0x0000\"") != -1)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("result deletereport: " + ls_URL);

                    // ls_URL comes from the row's ows_FileRef. If it is not an absolute URI, the
                    // UriFormatException is caught below and the method returns "ec: ", even
                    // though the list delete was already reported as successful.
                    System.Uri _uri = new Uri(ls_URL);
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("result deletereport: " + "2");

                    // The DELETE request uses the same fey credentials as the SOAP clients.
                    HttpWebRequest myHttpWebRequest2 = (HttpWebRequest)HttpWebRequest.Create(_uri);
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("result deletereport: " + "3");
                    myHttpWebRequest2.Credentials = fey;
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("result deletereport: " + "4");
                    myHttpWebRequest2.Method = "DELETE";
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("result deletereport: " + "5");
                    // GetResponse throws WebException for error status codes, and neither catch
                    // block below handles it, so such an exception leaves the method after the
                    // finally block.
                    HttpWebResponse myHttpWebResponse = (HttpWebResponse)myHttpWebRequest2.GetResponse();
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("result deletereport: " + "6");
                    Stream _stream = myHttpWebResponse.GetResponseStream();
                    // The response body is read only for the debug log and has no effect on the
                    // result.
                    String resultxmlContent = (new StreamReader(_stream)).ReadToEnd();
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("result deletereport: " + resultxmlContent);


                    _stream.Close();
                }
                // The success value is the fixed string "https", not a path or an ID.
                MyReturnValue = "https";
                goto ProcEnd;
            }
            catch (SoapException se)
            {
                // The "ecd done: " prefix marks SOAP faults outside the lookup, for example from
                // UpdateListItems, while lookup faults use "ec: ".
                se_ErrorText = "ecd done: " + se.Detail.InnerText;

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("saopm exp ecd:" + se.Detail.InnerText);
                MyReturnValue = se_ErrorText;
                goto ProcEnd;
            }
            catch (UriFormatException ue)
            {
                // This catch handles only a malformed ls_URL; other exceptions, such as
                // XmlException from LoadXml, are not caught here.
                MyReturnValue = "ec: " + ue.Message;
                goto ProcEnd;
            }
            finally
            {
                // The finally block runs on every exit from the try, including each goto to
                // ProcEnd.
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("finally");
            }
        // Every handled path assigns MyReturnValue before it jumps to this single return.
        ProcEnd:
            return MyReturnValue;
        }
        #endregion
        #endregion
    }

}

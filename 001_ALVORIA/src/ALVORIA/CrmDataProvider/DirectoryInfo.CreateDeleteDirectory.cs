/*
 * Creates, deletes and checks folders and files on a SharePoint server through its SOAP web
 * services, and reports the outcome as strings rather than exceptions. Each method first turns the
 * path's backslashes into slashes, trims slashes and encodes a final segment wrapped in
 * parentheses. It then builds a service client with credentials, a URL and an optional proxy, and
 * calls the service. The clients are stored in the instance fields fet, fev and fes, and
 * FileExistsSPSites and FileExistsSPS can overwrite the shared credential field fey.
 * CreateDirectory_SPS relies on FolderExistsSPS, GetSPSTemplatesFolderName, throw_Error and
 * GetError.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.IO;
using System.Xml;
using System.Net;
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using CrmDataProvider.SharepointDWS;
using CrmDataProvider.SharepointLists;
using CrmDataProvider.SharepointDocMan;
using System.Web.Services.Protocols;
using CrmDataProvider.SharepointSiteData;

namespace ALVORIA.CrmDataProvider
{
    public partial class DirectoryInfo
    {
        #region SharepointDWS

        /// <summary>
        /// Legt ein Verzeichnis an im Sharepoint
        /// </summary>
        /// <param name="as_folder"></param>
        /// <returns>
        /// Folgendes wird zurückgegeben:
        /// 1. Bei Erfolg: ein leerer String
        /// 2. Bei Fehler: eine entsprechende Fehlerbeschreibung
        /// </returns>
        ///<remarks>
        /// Nutzt die WebService-Schnittstelle von Sharepoint
        /// </remarks>
        /// 
        public String CreateDirectory_SPS(String as_folder, bool ab_forTemplates, String as_site)
        {

            // Every exit path assigns result before jumping to funcend. An empty string means
            // success or nothing to do, and any other text is an error description, in HTML when
            // it comes from an exception.
            String url = "";
            String as_relative_folder = "";
            String result, internalResult;
            String internalResult_folderName;

            try
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - as_folder=" + as_folder + " - ab_forTemplates=" + ab_forTemplates + "-as_site=" + as_site); }

                //Ordner mit / zerlegen
                as_folder = as_folder.Replace('\\', '/');

                //Backslashs ersetzen
                as_folder = as_folder.Replace("\\", "/");

                //Backslash am Ende entfernen
                if (as_folder.EndsWith("/"))
                {
                    // Only one trailing slash is removed, so "Docs\Acc\" becomes "Docs/Acc/" and
                    // then "Docs/Acc", but "a//" becomes "a/".
                    as_folder = as_folder.Substring(0, as_folder.Length - 1);
                }
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - as_folder=" + as_folder); }
                //Relativen Ordner ermitteln
                as_relative_folder = as_folder.Substring(as_folder.LastIndexOf("/") + 1);

                //Wenn Klammern vorhanden sind, diese kodieren
                if (as_relative_folder.StartsWith("("))
                {
                    // The last segment is encoded only when it both starts with "(" and ends with
                    // ")". For example, "Accounts/(Contact)" becomes "Accounts/%28Contact%29". A
                    // path with no slash makes the whole path the last segment.
                    if (as_relative_folder.EndsWith(")"))
                    {
                        if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Sonderzeichen erkannt - hole Entity-Name"); }

                        // String.Replace works on the whole path, so every occurrence of the
                        // segment text is encoded, not only the last one.
                        as_folder = as_folder.Replace(as_relative_folder, "%28" + as_relative_folder.Substring(1, as_relative_folder.Length - 2) + "%29");

                        if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - EntityName=" + as_folder); }
                    }
                }


                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Stelle Zugangsdaten bereit"); }
                Dws objDws = new Dws();
                // The client is kept in the field fet, which DeleteDirectory_SPS also reassigns,
                // so the field holds whichever client was built last.
                fet = objDws;

                // When ffg is set, a NetworkCredential is built from fez, ffa and ffb; otherwise
                // the existing fey credentials are used unchanged.
                if (ffg)
                    fet.Credentials = new NetworkCredential(fez, ffa, ffb);
                else
                    fet.Credentials = fey;

                url = "";

                if (fer == "https://")
                {
                    url = "https://";
                }
                else
                {
                    url = "http://";
                }

                url += GetSPSServerName();

                if (as_site.Trim().Length > 0)
                {
                    url += "/" + as_site;
                }
                url += @"/_gmc_docfactory_/dws.asmx";

                fet.Url = url;
                // A new proxy object is built from the init parameters on every call, and no proxy
                // is set when UseWebProxy is off.
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    // The proxy is built from the proxy settings (address or proxy script).
                    fet.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - User=" + System.Security.Principal.WindowsIdentity.GetCurrent().Name); }
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Webservice-URL=" + fet.Url.ToString()); }

                //Anlegen der Ordner

                internalResult = String.Empty;
                internalResult_folderName = String.Empty;


                // Template folders skip the existence check and are always prefixed with the
                // templates folder name. That means their name always contains a slash and always
                // reaches CreateFolder below.
                if (ab_forTemplates == true)
                {
                    //Ordner für Temlates======================================================
                    //ein Ordner, welchen neu die Klasse erstellen soll
                    internalResult_folderName = GetSPSTemplatesFolderName() + @"/" + as_folder;
                }
                else
                {
                    //Prüfen ob der Ordner schon existiert
                    internalResult = FolderExistsSPS(as_folder, as_site);

                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Ergebnis =" + internalResult); }

                    // Only a FolderExistsSPS answer of "ok", in any letter case, lets creation
                    // continue with the folder name.
                    if (internalResult.ToLower() == "ok")
                    {

                        internalResult_folderName = as_folder;

                    }
                    else
                    {
                        // Any other answer ends the call with an empty string, which callers read
                        // as success even though nothing was created.
                        result = "";
                        goto funcend;
                    }
                }

                // A name without a slash is a top-level library rather than a subfolder. It is
                // only looked up through the Lists service, and CreateFolder is never called for
                // it.
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Ordner = " + internalResult_folderName); }

                //Schrägstrich rausfiltern
                if (internalResult_folderName.IndexOf("/") == -1)
                {
                    //Ordner existiert bereits, die List wird geholt
                    try
                    {
                        // This client takes its credentials from fey only, without the ffg branch
                        // used for the Dws client, and it is a local variable rather than a field.
                        Lists objLists = new Lists();
                        objLists.Credentials = this.fey;

                        url = "";

                        if (fer == "https://")
                        {
                            url = "https://";
                        }
                        else
                        {
                            url = "http://";
                        }

                        url += GetSPSServerName();

                        if (as_site.Trim().Length > 0)
                        {
                            url += "/" + as_site;
                        }
                        url += @"/_gmc_docfactory_/Lists.asmx";

                        objLists.Url = url;

                        if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                        {
                            objLists.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                        }

                        // The returned list is not inspected. Success is judged only by whether
                        // GetList throws.
                        objLists.GetList(internalResult_folderName);
                    }
                    catch (Exception)
                    {
                        // Any exception from the lookup, not only a missing library, produces this
                        // message.
                        String errorMessage = "Die Sharepoint-Bibliothek konnte nicht angelegt werden - evtl. besteht die Bibliothek bereits:";
                        if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - " + errorMessage); }
                        result = errorMessage;
                        goto funcend;
                    }
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Bibliothek vorhanden"); }
                    // The library lookup succeeded, so the call reports success without creating
                    // anything.
                    result = "";
                    goto funcend;
                }

                // The folder name goes to the Dws service as it stands, relative to the site in
                // the URL, with parentheses already encoded.
                internalResult = fet.CreateFolder(internalResult_folderName);

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Ergebnis =" + internalResult); }

                // throw_Error decides from the raw service reply whether it is an error, and
                // GetError extracts a numeric code and a message from the same reply.
                if (throw_Error(internalResult))
                {
                    int intErrorCode = 0;
                    string strErrorMessage = string.Empty;
                    GetError(internalResult, out intErrorCode, out strErrorMessage);

                    string errorMessage = "Ordner-Erstellung in Sharepoint fehlgeschlagen:" + intErrorCode.ToString() + " - " + strErrorMessage;
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Ergebnis =" + errorMessage); }
                    // The code is compared in uppercase hexadecimal without leading zeros, so a
                    // negative int such as -2147217865 formats as "80040E37" and is treated as
                    // success.
                    if (intErrorCode.ToString("X").Equals("80040E37"))
                    {
                        result = "";
                        goto funcend;
                    }
                    else
                    {
                        result = errorMessage;
                        goto funcend;
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("CreateDirectory_SPS: - Ordner angelegt"); }
                    result = "";
                    goto funcend;
                }

            }
            catch (SoapException e)
            {
                // The SOAP failure is turned into an HTML fragment with the exception's detail
                // XML, source, code, stack trace and actor, for display to the user.
                String errorMessage = "Fehler beim Anlegen des Verzeichnisses im Sharepoint!(Webservice erreichbar?)" + "<br /><br />" + "<b>Soap-Exception</b>:" + e.Message + "<br /><br />";
                errorMessage += "<br />" + "<b>e.Detail</b>.InnerXml " + e.Detail.InnerXml + "<br /><br />";
                errorMessage += "<br />" + "<b>e.Source</b> " + e.Source + "<br />";
                errorMessage += "<br />" + "<b>e.InnerException</b> " + e.InnerException + "<br />";
                errorMessage += "<br />" + "<b>e.Detail</b> " + e.Detail + "<br />";
                errorMessage += "<br />" + "<b>e.Code</b> " + e.Code + "<br />";
                errorMessage += "<br />" + "<b>e.StackTrace</b> " + e.StackTrace + "<br />";
                errorMessage += "<br />" + "<b>e.TargetSite</b> " + e.TargetSite + "<br />";
                errorMessage += "<br />" + "<b>e.HelpLink</b> " + e.HelpLink + "<br />";
                errorMessage += "<br />" + "<b>e.Actor</b> " + e.Actor + "<br />";
                errorMessage += "<br />" + "<b>e.Message</b> " + e.Message + "<br />";
                errorMessage += "<br />";
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg(errorMessage); }
                result = errorMessage;
            }
            catch (Exception e)
            {
                // Every other exception, including one from a null argument, is reduced to its
                // message in the same HTML style.
                String errorMessage = "Fehler beim Anlegen des Verzeichnisses im Sharepoint!" + "<br />" + "<b>Exception</b>:" + e.Message;
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg(errorMessage); }
                result = errorMessage;
            }

        // All gotos and both catch blocks end here, so result is always assigned before it is
        // returned.
        funcend:
            return result;

        }


        /// <summary>
        /// Löscht ein Verzeichnis im Sharepoint
        /// </summary>
        /// <param name="as_folder"></param>
        /// <returns>
        /// Folgendes wird zurückgegeben:
        /// 1. Bei Erfolg: ein leerer String
        /// 2. Bei Fehler: eine entsprechende Fehlerbeschreibung
        /// </returns>
        ///<remarks>
        /// Nutzt die WebService-Schnittstelle von Sharepoint
        /// </remarks>
        /// 
        public String DeleteDirectory_SPS(String as_folder, String as_site)
        {

            // Deletion always targets a path under the templates folder, with no existence check.
            // It returns an empty string on success and error text otherwise.
            String url = "";
            String as_relative_folder = "";
            String result, internalResult;

            try
            {
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("DeleteDirectory_SPS: - as_folder=" + as_folder); }

                //Ordner mit / zerlegen
                as_folder = as_folder.Replace('\\', '/');

                //Backslashs ersetzen
                as_folder = as_folder.Replace("\\", "/");

                //Backslash am Ende entfernen
                if (as_folder.EndsWith("/"))
                {
                    as_folder = as_folder.Substring(0, as_folder.Length - 1);
                }

                //Relativen Ordner ermitteln
                as_relative_folder = as_folder.Substring(as_folder.LastIndexOf("/") + 1);

                //Wenn Klammern vorhanden sind, diese kodieren
                if (as_relative_folder.StartsWith("("))
                {
                    if (as_relative_folder.EndsWith(")"))
                    {
                        if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("DeleteDirectory_SPS: - Sonderzeichen erkannt"); }

                        // The same parenthesis encoding as in CreateDirectory_SPS is applied, so
                        // "X/(Y)" becomes "X/%28Y%29".
                        as_folder = as_folder.Replace(as_relative_folder, "%28" + as_relative_folder.Substring(1, as_relative_folder.Length - 2) + "%29");

                        if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("DeleteDirectory_SPS: - as_folder=" + as_folder); }
                    }
                }

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("DeleteDirectory_SPS: - as_folder=" + as_folder); }

                Dws objDws = new Dws();
                fet = objDws;
                // Unlike creation, this always uses fey and never builds credentials from fez, ffa
                // and ffb.
                fet.Credentials = this.fey;

                url = "";
                if (fer == "https://")
                {
                    url = "https://";
                }
                else
                {
                    url = "http://";
                }

                url += GetSPSServerName();

                if (as_site.Trim().Length > 0)
                {
                    url += "/" + as_site;
                }
                url += @"/_gmc_docfactory_/dws.asmx";

                fet.Url = url;
                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fet.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                internalResult = String.Empty;
                // The deleted path is the templates folder name, a slash and the normalized
                // folder. For example, "(Offer)" becomes "<templates>/%28Offer%29".
                internalResult = fet.DeleteFolder(GetSPSTemplatesFolderName() + "/" + as_folder);

                // throw_Error and GetError interpret the reply the same way as in
                // CreateDirectory_SPS, but no error code is accepted as success here.
                if (throw_Error(internalResult))
                {
                    int intErrorCode = 0;
                    string strErrorMessage = string.Empty;
                    GetError(internalResult, out intErrorCode, out strErrorMessage);

                    string errorMessage = "Ordner-Löschung in Sharepoint fehlgeschlagen:" + intErrorCode.ToString() + " - " + strErrorMessage;
                    result = errorMessage;
                }
                else
                {
                    result = "";
                }
            }
            catch (SoapException e)
            {
                // Only SOAP failures are caught here. Other exceptions, such as those from a null
                // argument, propagate to the caller.
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("DeleteDirectory_SPS: - FEHLER" + e.Detail.InnerText); }
                result = "Fehler beim Löschen des Verzeichnisses im Sharepoint!(Webservice erreichbar?)" + e.Detail.InnerText;
            }

            return result;

        }
        #endregion

        #region SharepointDocMan

        public string FileExistsSPSites(string inServerPath, string path)
        {
            // When ffg is set, the shared field fey is overwritten with a new NetworkCredential
            // from fez, ffa and ffb, and later calls on this instance then use it.
            UploadFile upserv = new UploadFile();
            if (ffg)
                fey = new NetworkCredential(fez, ffa, ffb);

            upserv.Credentials = fey;

            string url = "";

            if (fer == "https://")
            {
                url = "https://";
            }
            else
            {
                url = "http://";
            }

            url += GetSPSServerName();
            // No site segment is added, so this service is always addressed at the server root.
            url += @"/_gmc_docfactory_/UploadFile.asmx";

            upserv.Url = url;
            if (ManagedConnection.Instance.InitParameters.UseWebProxy)
            {
                upserv.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
            }

            // The service's answer is returned unchanged, and exceptions are not caught.
            return upserv.FileExists(inServerPath, path);

        }

        #endregion

        #region SharepointLists


        /// <summary>
        /// Prüft ob eine Datei existiert im Sharepoint
        /// </summary>
        /// <param name="as_Filename"></param>
        /// <param name="as_ListID"></param>
        /// <param name="as_site"></param>
        /// <returns>
        /// Folgendes wird zurückgegeben
        /// OK
        /// NO
        /// beim Fehler beim Zugriff auf das Web-Servive wird der Fehler zurückgegeben
        /// </returns>
        ///<remarks>
        /// Nutzt die WebService-Schnittstelle von Sharepoint
        /// </remarks>
        /// 
        public String FileExistsSPS(String as_Filename, String as_ListID, String as_site)
        {
            // The result is "OK" when at least one matching non-folder item exists, "NO" when none
            // exists, and error text otherwise. Offline CRM mode turns failures from the outer
            // catches into "NO".
            String url = "";
            String result, ls_temp;

            try
            {
                // As in FileExistsSPSites, this can replace the shared credential field fey before
                // both clients below copy it.
                if (ffg)
                    fey = new NetworkCredential(fez, ffa, ffb);

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileExistsSPS: - as_Filename =" + as_Filename); }

                //aufwendige Suche nach Leider-Zeichen
                //Backslash für URL richten
                as_Filename = as_Filename.Replace('\\', '/');

                //Schrägstrriche richten
                as_Filename = as_Filename.Replace("\\", "/");

                //Backslash am Ende entfernen
                if (as_Filename.EndsWith("/"))
                {
                    // One trailing slash is removed, so "\Docs\a.txt\" becomes "/Docs/a.txt".
                    as_Filename = as_Filename.Substring(0, as_Filename.Length - 1);
                }

                //Schrägstrich am Anfang entfernen
                if (as_Filename.StartsWith("/"))
                {
                    // One leading slash is removed, so "/Docs/a.txt" becomes "Docs/a.txt".
                    as_Filename = as_Filename.Substring(1);
                }

                //Filenamen ermitteln
                if (as_Filename.IndexOf("/") != -1)
                {
                    // The parentheses check applies only when the path contains a slash, so a bare
                    // "(a)" is left unencoded. For example, "Docs/(a)" becomes "Docs/%28a%29".
                    ls_temp = as_Filename.Substring(as_Filename.LastIndexOf("/") + 1);
                    ls_temp = ls_temp.Substring(ls_temp.LastIndexOf("/") + 1);

                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - ls_temp zweiter Step =" + ls_temp); }

                    //Sonderzeichen da?
                    if (ls_temp.StartsWith("(") && ls_temp.EndsWith(")"))
                    {
                        if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - Sonderzeichen erkannt"); }

                        as_Filename = as_Filename.Replace(ls_temp, "%28" + ls_temp.Substring(1, ls_temp.Length - 2) + "%29");
                    }
                }

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - as_Filename =" + as_Filename); }

                Lists objLists = new Lists();
                // The Lists client is configured and stored in fev, while the query itself below
                // goes through the SiteData client.
                this.fev = objLists;
                fev.Credentials = this.fey;

                url = "";

                if (fer == "https://")
                {
                    url = "https://";
                }
                else
                {
                    url = "http://";
                }

                url += GetSPSServerName();

                if (as_site.Trim().Length > 0)
                {
                    url += "/" + as_site;
                }
                url += @"/_gmc_docfactory_/Lists.asmx";

                fev.Url = url;

                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fev.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                SiteData objSiteData = new SiteData();
                // The SiteData client is stored in fes and gets the same scheme, server, site and
                // proxy rules as the Lists client, with SiteData.asmx as the endpoint.
                this.fes = objSiteData;
                fes.Credentials = this.fey;

                url = "";

                if (fer == "https://")
                {
                    url = "https://";
                }
                else
                {
                    url = "http://";
                }

                url += GetSPSServerName();

                if (as_site.Trim().Length > 0)
                {
                    url += "/" + as_site;
                }
                url += @"/_gmc_docfactory_/SiteData.asmx";

                fes.Url = url;

                if (ManagedConnection.Instance.InitParameters.UseWebProxy)
                {
                    fes.Proxy = new ALVORIAWebProxy(ManagedConnection.Instance.InitParameters);
                }

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - Webservice-URL=" + url); }

                XmlDocument xmlCaml = new XmlDocument(); //XML Dokument
                XmlElement eRoot = xmlCaml.CreateElement("Document");
                eRoot.InnerXml = "<or><DataColumns><FieldRef Name='Path' /><FieldRef Name='Title' /><FieldRef Name='FSObjType' /></DataColumns></or>";

                XmlElement caml = xmlCaml.CreateElement("or");
                // SecurityElement.Escape escapes XML special characters in the path, so "a&b" is
                // sent as "a&amp;b" and cannot break the CAML markup. The query matches items
                // whose FileRef equals the path.
                caml.InnerXml = "<Where><Eq><FieldRef Name='FileRef'/><Value Type='Text'>" + System.Security.SecurityElement.Escape(as_Filename) + "</Value></Eq></Where>";

                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - CAML = " + caml.OuterXml); }

                try
                {
                    // Only the inner Where clause is sent, without the "or" wrapper, as the query
                    // for the list given by as_ListID. It returns at most 1000 rows.
                    string LibId = fes.GetListItems(as_ListID, caml.InnerXml, string.Empty, 1000);

                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - LibId = " + LibId); }

                    XmlDocument xmlData = new XmlDocument();
                    xmlData.LoadXml(LibId);

                    XmlNamespaceManager nsmanager = new XmlNamespaceManager(xmlData.NameTable);
                    // These prefixes match the rowset namespaces that SharePoint uses in list item
                    // XML, so the XPath below can address z:row elements and their attributes.
                    nsmanager.AddNamespace("z", "#RowsetSchema");
                    nsmanager.AddNamespace("rs", "urn:schemas-microsoft-com:rowset");
                    nsmanager.AddNamespace("sps", "http://schemas.microsoft.com/sharepoint/soap/");
                    nsmanager.AddNamespace("ows", "#RowsetSchema");

                    // Only rows with an ows_FSObjType value numerically below 1, meaning files
                    // rather than folders (1), count as a match. Rows without the attribute are
                    // not counted.
                    if (xmlData.SelectNodes("//z:row[@ows_FSObjType < 1]", nsmanager).Count > 0)
                    {
                        result = "OK";
                    }
                    else
                    {
                        result = "NO";
                    }
                }
                catch (SoapException e)
                {
                    // SOAP errors from the query always return error text, even in offline mode,
                    // because this inner catch handles them before the outer one can.
                    String ErrorMessage = "Fehler trat auf: " + e.Detail.InnerText;
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - " + e.Detail.InnerText); }
                    result = ErrorMessage;
                }

            }
            catch (SoapException e)
            {
                // The outer SOAP catch covers failures before the query. In offline CRM mode it
                // answers "NO" so callers can carry on.
                if (!Helper.InitParameters.IsCrmOffline)
                {
                    String ErrorMessage = "Fehler trat auf: " + e.Detail.InnerText;
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - FEHLER =" + e.Detail.InnerText); }
                    result = ErrorMessage;
                }
                else
                {
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - FEHLER =" + e.Detail.InnerText); }
                    result = "NO";
                }
            }
            catch (Exception e)
            {
                // This also catches malformed reply XML from LoadXml. Offline mode again turns the
                // failure into "NO".
                if (!Helper.InitParameters.IsCrmOffline)
                {
                    String ErrorMessage = "Fehler beim Validieren der Verzeichnisse im Sharepoint!" + "<br />" + e.Message;
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - FEHLER =" + e.Message + "Stack: " + e.StackTrace.ToString()); }
                    result = ErrorMessage;
                }
                else
                {
                    if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - FEHLER =" + e.Message + "Stack: " + e.StackTrace.ToString()); }
                    result = "NO";
                }
            }

            finally
            {
                // The finally block only writes a debug message and changes no state.
                if (Debugger.DebuggingIsActive) { ManagedConnection.Instance.DebugMsg("FileNameExistsSPS: - FINALLY "); }
            }

            // Every path through the try and catch blocks has assigned result by this point.
            return result;
        }

        #endregion
    }
}

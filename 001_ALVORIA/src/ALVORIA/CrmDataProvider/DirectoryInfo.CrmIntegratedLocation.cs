/*
 * Resolves the SharePoint folder locations that belong to one CRM record, creating missing folders
 * and folder records where needed, and returns them as pairs of relative and absolute URL. A
 * record of the Definitions.crj entity is resolved directly. For any other entity the code reads
 * the entity metadata and the record's primary name, then fetches an auto-create XML from a SOAP
 * proxy (with ADFS cookie or interactive browser fallback) or from a managed-connection service.
 * It then walks a chain of folder records, each looked up by RetrieveMultiple, created when
 * missing, and used as parent filter for the next level. Each returned absolute URL comes from a
 * RetrieveAbsoluteAndSiteCollectionUrl request on the chosen folder record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.SharepointPost;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.CrmDataProvider.Helper;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;
using NORVIRA;

namespace ALVORIA.CrmDataProvider
{
    /// <summary>
    /// This class encapsulates all directory informations.
    /// </summary>
    public partial class DirectoryInfo
    {
        #region GetCrmIntegratedSharePointLocation2

        /// <summary>
        /// Returns null when the entity has document management off, and also when a failure is
        /// caught and Debugger.ThrowOnException is off. inDisableContextApi and inPreloadLists go
        /// to every CreateSharepointSubFolder call. inUseCRM2013LocationNameLogic and inUseShortIDs
        /// decide whether a folder name gets an id suffix. A Definitions.crj record yields one
        /// location with an empty relative URL, and the two auto-create paths yield one location
        /// each. The lookup-only path yields one location per matching folder record.
        /// </summary>
        [MethodName("GetCrmIntegratedSharePointLocation2")]
        public List<CrmSharePointLocation> GetCrmIntegratedSharePointLocation2(Guid recordId, string entityName, bool inDisableContextApi = false, bool inPreloadLists = true, bool inUseCRM2013LocationNameLogic = false, bool inUseShortIDs = false)
        {
            // Holds the record's primary-name value, later passed through GetStringAsFileName. It
            // stays empty when metadata is missing or the retrieve fails. It feeds both the folder
            // display names and the Definitions.eob-prefixed relative URL.
            string tmp = string.Empty;
            // Text handed to StopMemberDebugging in the finally block; it is only filled while
            // debugging is active.
            string debugResult = string.Empty;
            // Starts as an empty list rather than null, so the success paths can Add to it; the
            // early and failure returns give null instead.
            List<CrmSharePointLocation> result = new List<CrmSharePointLocation>();
            // The debugger exists only while debugging is active, so every log call below checks
            // both the flag and the instance. Because && short-circuits, none of the logged
            // strings are even built when debugging is off.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging(Definitions.fqx);
            // Every exception inside, including the deliberate throws, lands in the catch below,
            // which logs it and then rethrows or returns null. The finally block closes the
            // debugging scope on every exit, including the early return null.
            try
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information(Definitions.fqy);
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Information(Definitions.frp + entityName);

                // Id of the folder record whose absolute URL is requested at the end; for a
                // Definitions.crj record it is the input id itself.
                Guid folderLocationId = Guid.Empty;

                // Parsed from the auto-create XML. It stays 0 when the node is missing or not an
                // integer, and only 0 together with a true auto-create flag leads into the
                // folder-creating branch.
                int iFirstLevelType = 0;

                // Relative URL returned with each location. It is filled from the primary name or
                // from a stored folder record, and stays empty in the direct branch.
                string relativeUrl = string.Empty;

                // Only the entity name is lower-cased, so the match is case-insensitive only as
                // far as Definitions.crj is lower case. Here the input record is already a folder
                // record, so no metadata, service call or folder creation is needed.
                if (entityName.ToLower() == Definitions.crj)
                {
                    folderLocationId = recordId;

                    // Asks CRM for the absolute and site collection URL of the given folder
                    // record. Only the absolute URL goes into the result; the site collection URL
                    // is only logged.
                    RetrieveAbsoluteAndSiteCollectionUrlRequest urlRequest = new RetrieveAbsoluteAndSiteCollectionUrlRequest();
                    urlRequest.Target = new EntityReference(Definitions.crj, folderLocationId);

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.xak);

                    // A failing Execute propagates to the outer catch, so this branch gives null
                    // or rethrows, never an empty list.
                    RetrieveAbsoluteAndSiteCollectionUrlResponse rsp = (RetrieveAbsoluteAndSiteCollectionUrlResponse)Connection.CrmCommunicator.Execute(urlRequest);

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.xaq);

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.xbe + rsp.AbsoluteUrl);
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.xbw + rsp.SiteCollectionUrl);

                    // The relative part stays empty for this branch, so only the absolute URL of
                    // the returned entry carries a value.
                    relativeUrl = string.Empty;
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.xby + relativeUrl);

                    // Replaces the initial list with a one-element list. For example, a folder
                    // record id gives a single entry with "" as relative and the CRM absolute URL.
                    result = new List<CrmSharePointLocation>() { new CrmSharePointLocation(relativeUrl, rsp.AbsoluteUrl) };
                }
                else
                {
                    // Filled from metadata and passed both to the auto-create service and into the
                    // browser fallback URL; it stays 0 if the metadata response is null.
                    int objectTypeCode = 0;
                    EntityMetadata entityMetadata = new EntityMetadata();

                    string primaryNameAttribute = string.Empty;

                    // EntityFilters.Entity requests only entity-level metadata, which is enough
                    // for the document-management flag, the object type code and the primary name
                    // attribute.
                    RetrieveEntityRequest req = new RetrieveEntityRequest();
                    req.EntityFilters = EntityFilters.Entity;
                    req.LogicalName = entityName;
                    RetrieveEntityResponse res =
                        (RetrieveEntityResponse)Connection.CrmCommunicator.Execute(req);
                    // Defaults to false. A metadata flag without a value, or a null response,
                    // therefore ends in the early return null below.
                    bool useDocumentManagement = false;
                    objectTypeCode = 0;
                    // Replaced by the metadata's primary name attribute whenever a response
                    // arrives; the record retrieve below only runs in that case.
                    primaryNameAttribute = "alvoria_relativeurl";

                    if (res != null)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.frq);

                        //get the entity metadata
                        if (res.EntityMetadata.IsDocumentManagementEnabled.HasValue)
                            useDocumentManagement = (bool)res.EntityMetadata.IsDocumentManagementEnabled;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.frr + ((useDocumentManagement) ? Definitions.fak : Definitions.fbw) + Definitions.frs + entityName);

                        // Casting the nullable ObjectTypeCode to int throws when the metadata
                        // carries no code, which skips straight to the outer catch.
                        objectTypeCode = (int)res.EntityMetadata.ObjectTypeCode;
                        // This column is the only one requested from the record below; its value
                        // becomes the base of the folder display name and relative URL.
                        primaryNameAttribute = res.EntityMetadata.PrimaryNameAttribute;
                        //retrieve
                        try
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.fsb);

                            // Fetches only the primary name column of the input record.
                            Entity crmEntity = Connection.CrmCommunicator.Retrieve(entityName, recordId, new ColumnSet(primaryNameAttribute));
                            if (crmEntity != null)
                            {
                                // The indexer throws when the column is absent from the returned
                                // attributes, as happens when the field is empty on the record.
                                // That exception and any retrieve failure are caught below, and
                                // tmp stays empty.
                                tmp = crmEntity.Attributes[primaryNameAttribute].ToString();
                            }
                        }
                        catch (Exception e)
                        {
                            // The failure is only logged, so processing continues with an empty
                            // name instead of aborting.
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Error(Definitions.fsb, e);
                        }
                    }
                    else
                    {
                        // Without metadata, useDocumentManagement stays false, so the method
                        // returns null a few steps later.
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information("No entity metadata received for entity ");
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.fzo + tmp);
                    // Turns the primary name into a string usable as a file or folder name. Every
                    // later display name and relative URL builds on this converted value, not on
                    // the raw field.
                    tmp = GetStringAsFileName(tmp, true);
                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.gaj + tmp);

                    // Checked only after the name lookup, so an entity without document management
                    // still costs a metadata call and a retrieve. The return passes through the
                    // finally block, which closes the debugging scope.
                    if (!useDocumentManagement)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.fqz + entityName);
                        return null;
                    }

                    // Receives the auto-create XML as a string. Each path that fails to fill it
                    // either throws or takes the value from the fallback XML.
                    string tmpWeb = string.Empty;

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.guk + DocumentServiceUrl);

                    // The SOAP proxy is used when DocumentServiceUrl, lower-cased, differs from
                    // Definitions.guj. Otherwise the service built on ManagedConnection.Instance
                    // is used.
                    if (DocumentServiceUrl.ToLower() != Definitions.guj)
                    {
                        // Generated web service proxy; its Url, CookieContainer and Credentials
                        // are set below before its single call.
                        global::CrmDataProvider.crm2011r.DocumentManagementWebService tmpService = new global::CrmDataProvider.crm2011r.DocumentManagementWebService();

                        // The connection-type test is turned into the string "True" or "False".
                        // That string, lower-cased, is then compared with Definitions.gew to
                        // decide whether ADFS cookie authentication is tried.
                        string crmHosted = ((Connection.InitParameters.CrmConnectionType == Definitions.eCrmConnectionType.crmHosted) ? true : false).ToString();

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.gvj + crmHosted);

                        if (crmHosted.ToLower() == Definitions.gew)
                        {
                            try
                            {
                                // Reads the ADFS endpoint from settings under Definitions.gul and
                                // Definitions.gun. A failure here is caught by the surrounding
                                // catch and leaves the proxy without cookies.
                                string adfsurl = SettingsReader.GetValue(Definitions.gul, Definitions.gun);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.guu + adfsurl);

                                string orgName = Connection.InitParameters.AccessibleCrmServerName;

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.guw + orgName);

                                // A cookie is requested only when the ADFS value differs from
                                // Definitions.guj.
                                if (adfsurl.ToLower() != Definitions.guj && orgName.ToLower() != null)
                                {
                                    // Credentials come from the connection's init parameters; the
                                    // password is stored encoded and decrypted just below.
                                    string username = Connection.InitParameters.UserName;
                                    string password = Connection.InitParameters.UserPassword;
                                    // If decryption throws, the stored value is used as it stands,
                                    // and only a log line records the failure.
                                    try
                                    {
                                        /* Decode password from config-file */
                                        password = PasswordCipher.Decrypt(password);
                                    }
                                    catch (Exception)
                                    {
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                            debugger.Information("Password could not be decoded");
                                    }
                                    // An empty domain leaves the user name unchanged. Otherwise
                                    // the name becomes domain, Definitions.guv and user; for
                                    // example, domain D and user U give D + guv + U.
                                    string domain = Connection.InitParameters.UserDomain;
                                    if (string.IsNullOrEmpty(username) && Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        debugger.Information("No user name configured");
                                    }
                                    if (!string.IsNullOrEmpty(domain))
                                    {
                                        username = domain + Definitions.guv + username;
                                    }

                                    // The cookie container obtained from ADFS authenticates the
                                    // proxy. Its cookie count decides below whether plain
                                    // credentials are set as well.
                                    tmpService.CookieContainer = GetCookieforADFSAuth(adfsurl, orgName, username, password);
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(Definitions.gva + tmpService.CookieContainer.Count.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                // Any ADFS failure is logged and swallowed, so the call proceeds
                                // and falls back to SharePointCredentials.
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.gur + e.Message);
                            }
                        }
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.eqi + tmpService.Url.ToString());
                        // The proxy's default URL is replaced by the configured DocumentServiceUrl
                        // before the call; the log lines show the URL before and after.
                        tmpService.Url = DocumentServiceUrl;
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.eqi + tmpService.Url.ToString());

                        // Credentials are set only when no cookie was obtained, so ADFS cookies
                        // and network credentials are never both set.
                        if (tmpService.CookieContainer == null || tmpService.CookieContainer.Count == 0)
                        {
                            tmpService.Credentials = SharePointCredentials;
                        }

                        try
                        {
                            // The record id goes in as a string together with the object type
                            // code; the reply is the auto-create XML parsed below.
                            tmpWeb = tmpService.RetrieveAutoCreateInformation(recordId.ToString(), objectTypeCode);
                        }
                        catch (Exception e)
                        {
                            // On failure, the same information is read through an interactive
                            // browser session instead, from a URL assembled here.
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eps + e.Message);

                            // Fallback URL: organisation URL, Definitions.bet, record id,
                            // Definitions.sl and object type code. For example, base B, id G and
                            // code 42 give B + bet + G + sl + 42.
                            var srvUrlO365 = Connection.InitParameters.AccessibleCrmServerNameWithOrganisation + Definitions.bet + recordId.ToString() + Definitions.sl + objectTypeCode;

                            XmlDocument resultXml = new XmlDocument();

                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.egr);

                                // A non-empty setting under Definitions.fbq replaces the
                                // organisation part of the fallback URL but keeps the same id and
                                // code suffix. A read failure is logged, and the organisation URL
                                // stays in place.
                                string serviceInfo = ReadSetting(Definitions.fbq);

                                if (!string.IsNullOrEmpty(serviceInfo))
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(serviceInfo);
                                    var srvUrlLocalCustom = serviceInfo + Definitions.bet + recordId.ToString() + Definitions.sl + objectTypeCode;
                                    srvUrlO365 = srvUrlLocalCustom;
                                }
                            }
                            catch (Exception e2)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.fdu + e2.Message);
                            }

                            // Only a URL containing Definitions.gvi is loaded. Any other URL ends
                            // in an exception that the outer catch handles.
                            if (srvUrlO365.ToLower().Contains(Definitions.gvi))
                            {
                                string resultstring = null;

                                try
                                {
                                    // Opens the URL in an authenticated browser session and parses
                                    // the returned text as XML. A failure in either the load or
                                    // the parse triggers one more identical attempt.
                                    resultstring = IEHelper.AuthenticatedIE.LoadUrlInInternetExplorerInteractive(srvUrlO365, debugger, true, Connection.InitParameters, false).ToString();
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(Definitions.fdv + resultstring);
                                    resultXml.LoadXml(resultstring);
                                }
                                catch (Exception)
                                {
                                    // The second attempt is not guarded, so a repeated failure
                                    // goes to the outer catch.
                                    resultstring = IEHelper.AuthenticatedIE.LoadUrlInInternetExplorerInteractive(srvUrlO365, debugger, true, Connection.InitParameters, false).ToString();
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(Definitions.fdv + resultstring);
                                    resultXml.LoadXml(resultstring);
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Error(Definitions.fcs);

                                throw new Exception(Definitions.fen);
                            }

                            // Registers two prefix mappings for the XPath in Definitions.fem; an
                            // XPath that uses an unregistered prefix throws.
                            XmlNamespaceManager nsmgrX = new XmlNamespaceManager(resultXml.NameTable);
                            nsmgrX.AddNamespace(Definitions.fwa, Definitions.fwb);
                            nsmgrX.AddNamespace(Definitions.eoe, Definitions.fwc);

                            // The selected node's text is itself the auto-create XML string parsed
                            // below. A missing node throws a NullReferenceException into the outer
                            // catch.
                            tmpWeb = resultXml.SelectSingleNode(Definitions.fem, nsmgrX).InnerText;
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.fdz);

                        // Service built on the shared managed connection with a null second
                        // argument; this path has no cookie or credential handling.
                        DocumentManagementWebService tmpService = new DocumentManagementWebService(ManagedConnection.Instance, null);
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.fdx + recordId + Definitions.bet + objectTypeCode);
                        try
                        {
                            // Here the id is passed as a Guid and a third argument of false is
                            // added, unlike the proxy call.
                            tmpWeb = tmpService.RetrieveAutoCreateInformation(recordId, objectTypeCode, false);
                        }
                        catch
                        {
                            throw;
                        }
                        // A null reply is turned into an exception, so the XML parse below never
                        // sees null on this path.
                        if (tmpWeb == null)
                        {
                            throw new Exception(Definitions.fdy);
                        }

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.fdw + tmpWeb);
                    }
                    // From here on both service paths share the same steps. Malformed XML throws
                    // into the outer catch.
                    XmlDocument conXml = new XmlDocument();
                    conXml.LoadXml(tmpWeb);

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.egn + tmpWeb);

                    try
                    {
                        // A missing node or non-integer text is caught, which leaves 0.
                        iFirstLevelType = Int32.Parse(conXml.SelectSingleNode(Definitions.egl).InnerText);
                    }
                    catch (Exception)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.egm);
                    }
                    bool autocreateparameter = false;
                    try
                    {
                        // Boolean.Parse accepts only true or false, ignoring case and surrounding
                        // white space. Anything else, or a missing node, leaves false and selects
                        // the lookup-only branch.
                        autocreateparameter = Boolean.Parse(conXml.SelectSingleNode(Definitions.egk).InnerText);
                    }
                    catch (Exception)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.egj);
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                        debugger.Information(Definitions.egi + iFirstLevelType.ToString());

                    // A new request and query pair is built for every lookup below. The filter
                    // lambdas read this variable when they run, so each one sees the query built
                    // just before it.
                    RetrieveMultipleRequest requestAlvoriaMsgFoldersD365 = null;
                    QueryExpression queryAlvoriaMsgFoldersD365 = null;

                    // For example, XML with auto-create true and first-level type 0 creates
                    // missing folders. Auto-create false, or any other type such as 1, only looks
                    // up existing folder records of the record.
                    if (autocreateparameter && iFirstLevelType == 0)
                    {
                        // Id of the folder record at the root of the chain built below. Guid.Parse
                        // throws on a missing node or bad text, which ends in the outer catch; the
                        // other mandatory nodes read here behave the same way.
                        Guid tmpWebId = Guid.Parse(conXml.SelectSingleNode(Definitions.egh).InnerText);

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.egg + tmpWebId.ToString());

                        // Compared with Definitions.dfc below, where it decides whether the table
                        // level hangs off the root or off an extra intermediate folder record.
                        string mode = conXml.SelectSingleNode(Definitions.ecv).InnerText;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.eho + mode);

                        string baseFolder = conXml.SelectSingleNode(Definitions.dan).InnerText;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.ecr + baseFolder);

                        // Site or folder URL under which new SharePoint folders are created; it is
                        // also the start point when a base folder is derived by trimming a tail.
                        string tmpWebSite = conXml.SelectSingleNode(Definitions.eef).InnerText;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.ehp + tmpWebSite);

                        // Used as the site collection URL when a relative folder path is computed
                        // below.
                        string tmpWebGroup = conXml.SelectSingleNode(Definitions.egb).InnerText;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.ehq + tmpWebGroup);

                        // When the site URL contains Definitions.gvg and the shared
                        // SharePointCredentials has no user name, the connection's user and
                        // decrypted password are written into that shared object. They then stay
                        // in place for later calls as well.
                        if (tmpWebSite.ToLower().Contains(Definitions.gvg) && string.IsNullOrEmpty((SharePointCredentials as NetworkCredential).UserName))
                        {
                            (SharePointCredentials as NetworkCredential).UserName = Connection.InitParameters.UserName;
                            (SharePointCredentials as NetworkCredential).Password = PasswordCipher.Decrypt(Connection.InitParameters.UserPassword);
                        }

                        // Describe an optional grouping level between the root and the entity
                        // folder: its Guid, its name made file-safe, and the id text used both as
                        // a folder segment and as a column value.
                        bool isCustomTableSpecified = false;

                        Guid guidCustomTable = Guid.Empty;

                        string strCustomTable = string.Empty;

                        string strCustomTableId = string.Empty;

                        // Only the presence of this node is tested; the values themselves come
                        // from other nodes read inside the try.
                        if (conXml.SelectSingleNode(Definitions.eho) != null)
                        {
                            try
                            {
                                // The flag is set before any parsing, so a failure in the
                                // following reads still leaves it true with whatever values were
                                // read so far. For example, a bad Guid leaves guidCustomTable as
                                // Guid.Empty and strCustomTableId empty.
                                isCustomTableSpecified = true;

                                guidCustomTable = Guid.Parse(conXml.SelectSingleNode(Definitions.egf).InnerText);

                                strCustomTable = conXml.SelectSingleNode(Definitions.ehr).InnerText;

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.ehs + strCustomTable);

                                // The table name goes through the same file-name conversion as the
                                // record name.
                                strCustomTable = GetStringAsFileName(strCustomTable, true);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.ebz + strCustomTable);

                                int.Parse(conXml.SelectSingleNode(Definitions.eba).InnerText);

                                // Kept as text, because it is used both as a folder path segment
                                // and as a column value in the queries.
                                strCustomTableId = conXml.SelectSingleNode(Definitions.ebd).InnerText;
                            }
                            catch (Exception tblex)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Error(Definitions.dfd, tblex);
                            }
                        }

                        // Carries the id of the last resolved folder record from one level to the
                        // next, serving as parent filter and as parent argument for
                        // CreateFolderRecord.
                        Guid tmpRecordId = Guid.Empty;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.ebw + isCustomTableSpecified.ToString());

                        // Custom-table path with up to four levels: an optional intermediate
                        // record, the table folder, the entity folder and the record folder. Each
                        // level is looked up first and created only when missing.
                        if (isCustomTableSpecified)
                        {
                            RetrieveMultipleResponse entCol = null;

                            // An intermediate folder record for the table id is resolved under the
                            // root only in mode Definitions.dfc.
                            if (mode == Definitions.dfc)
                            {
                                // Looks up folder records under the root (Definitions.exr equal to
                                // tmpWebId) whose Definitions.cuv equals the table id text and
                                // whose Definitions.cnu is 0.
                                requestAlvoriaMsgFoldersD365 = new RetrieveMultipleRequest();
                                queryAlvoriaMsgFoldersD365 = new QueryExpression(Definitions.crj);
                                queryAlvoriaMsgFoldersD365.ColumnSet = new ColumnSet(true);
                                queryAlvoriaMsgFoldersD365.Criteria = new FilterExpression(LogicalOperator.And);
                                queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exr, ConditionOperator.Equal, tmpWebId);
                                queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cuv, ConditionOperator.Equal, strCustomTableId);
                                queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cnu, ConditionOperator.Equal, 0);

                                requestAlvoriaMsgFoldersD365.Query = queryAlvoriaMsgFoldersD365;

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.dtb + recordId);
                                // Execute failures are not caught here and abort the whole method
                                // through the outer catch.
                                entCol = (RetrieveMultipleResponse)Connection.CrmCommunicator.Execute(requestAlvoriaMsgFoldersD365);

                                try
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(Definitions.eni + entCol.EntityCollection.Entities.Count + Definitions.bfy);

                                    // Keeps only rows where both aliased values are non-null, then
                                    // replaces the response's entity list in place. The filter
                                    // applies only when the query has link-entity aliases.
                                    // An exception is swallowed and leaves the unfiltered list in
                                    // place, so the count checks below may see either list.
                                    EntityCollection newEntCol = new EntityCollection(new List<Entity>(entCol.EntityCollection.Entities.Where(o => queryAlvoriaMsgFoldersD365.LinkEntities.Count == 0 || (o.GetAttributeValue<AliasedValue>(Definitions.dres) != null && o.GetAttributeValue<AliasedValue>("A."+Definitions.ddws) != null))));

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(Definitions.enj + newEntCol.Entities.Count + Definitions.bfz);

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                    {
                                        if (newEntCol.Entities.Count != entCol.EntityCollection.Entities.Count)
                                        {
                                            debugger.Information(Definitions.enk);
                                        }
                                        else
                                        {
                                            debugger.Information(Definitions.ene);
                                        }
                                    }

                                    // Clearing and refilling keeps the same response object, so
                                    // the count check below reads the filtered rows whenever the
                                    // filter succeeded.
                                    entCol.EntityCollection.Entities.Clear();
                                    entCol.EntityCollection.Entities.AddRange(newEntCol.Entities);
                                }
                                catch { }

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eoj + entCol.EntityCollection.Entities.Count);

                                // Without an intermediate record, one is created under the root.
                                // Its arguments are an empty first string, Guid.Empty and true,
                                // and its relative URL is Definitions.eob followed by the table
                                // id.
                                if (entCol.EntityCollection.Entities.Count == 0)
                                {
                                    // For example, table id text "7" gives eob + "7".
                                    string tmpDocumentTable = Definitions.eob + strCustomTableId;

                                    tmpRecordId = CreateFolderRecord(string.Empty, Guid.Empty, true, tmpWebId, tmpDocumentTable, strCustomTableId);
                                }
                                else
                                {
                                    // When several records match, the first returned one is used;
                                    // the query sets no order.
                                    tmpRecordId = entCol.EntityCollection[0].Id;
                                }
                            }

                            // Table-level lookup. In mode Definitions.dfc it searches under the
                            // intermediate record, otherwise by Definitions.exx equal to the root
                            // id. In both modes it requires Definitions.exl equal to the table
                            // Guid and Definitions.cnu equal to 0.
                            requestAlvoriaMsgFoldersD365 = new RetrieveMultipleRequest();
                            queryAlvoriaMsgFoldersD365 = new QueryExpression(Definitions.crj);
                            queryAlvoriaMsgFoldersD365.ColumnSet = new ColumnSet(true);
                            queryAlvoriaMsgFoldersD365.Criteria = new FilterExpression(LogicalOperator.And);

                            if (mode == Definitions.dfc)
                            {
                                queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exr, ConditionOperator.Equal, tmpRecordId);
                            }
                            else
                            {
                                queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exx, ConditionOperator.Equal, tmpWebId);
                            }

                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exl, ConditionOperator.Equal, guidCustomTable);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cnu, ConditionOperator.Equal, 0);

                            requestAlvoriaMsgFoldersD365.Query = queryAlvoriaMsgFoldersD365;

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.dtb + recordId);
                            RetrieveMultipleResponse entColWebGroup = (RetrieveMultipleResponse)Connection.CrmCommunicator.Execute(requestAlvoriaMsgFoldersD365);

                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eni + entColWebGroup.EntityCollection.Entities.Count + Definitions.bfy);

                                // This filter has no test for an empty LinkEntities list, so a row
                                // is kept only if it carries both the Definitions.dres aliased
                                // value and the one named "A." plus Definitions.exl. A cast
                                // failure in GetAttributeValue jumps to the empty catch, which
                                // leaves the unfiltered rows.
                                EntityCollection newEntColWebGroup = new EntityCollection(new List<Entity>(entColWebGroup.EntityCollection.Entities.Where(o => o.GetAttributeValue<AliasedValue>(Definitions.dres) != null && o.GetAttributeValue<AliasedValue>("A."+Definitions.exl) != null)));

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.enj + newEntColWebGroup.Entities.Count + Definitions.bfz);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    if (newEntColWebGroup.Entities.Count != entColWebGroup.EntityCollection.Entities.Count)
                                    {
                                        debugger.Information(Definitions.enk);
                                    }
                                    else
                                    {
                                        debugger.Information(Definitions.ene);
                                    }
                                }

                                entColWebGroup.EntityCollection.Entities.Clear();
                                entColWebGroup.EntityCollection.Entities.AddRange(newEntColWebGroup.Entities);
                            }
                            catch { }

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eol + entColWebGroup.EntityCollection.Entities.Count);

                            // Records whether the table folder was created in this call. Only when
                            // it was not are relative paths later taken from the site and site
                            // collection URLs.
                            bool folderCreated = false;

                            // With no table-level record, the SharePoint folder and its record are
                            // created.
                            if (entColWebGroup.EntityCollection.Entities.Count == 0)
                            {
                                // With the CRM 2013 naming logic, the table name gets
                                // Definitions.bex plus either the table Guid in format
                                // Definitions.yn upper-cased, or its ShortID. Without it, the bare
                                // name is used.
                                if (inUseCRM2013LocationNameLogic)
                                {
                                    if (!inUseShortIDs)
                                    {
                                        strCustomTable = strCustomTable + Definitions.bex + guidCustomTable.ToString(Definitions.yn).ToUpper();
                                    }
                                    else
                                    {
                                        strCustomTable = strCustomTable + Definitions.bex + ShortID.New(guidCustomTable);
                                    }
                                }

                                string resultCreate = null;

                                folderCreated = true;

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eok + strCustomTable);

                                // The name is checked against the SharePoint name rules, with
                                // OverrideRegExpression as override, after the suffix is added, so
                                // the suffix is checked too.
                                strCustomTable = SharePointConnection.VerifyFileOrFolderNameRules(strCustomTable, true, OverrideRegExpression);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eoi + strCustomTable);

                                // Creates the folder named by the table name in tmpWebSite, under
                                // a path segment made of the table id.
                                CreateSharepointSubFolder(tmpWebSite, strCustomTableId, strCustomTable, SharePointCredentials, out resultCreate, SharePointSettings, inDisableContextApi, inPreloadLists);

                                // The new record gets the table id text and the table Guid. Its
                                // boolean is true except in mode Definitions.dfc, and its parent
                                // is the intermediate record in that mode, the root otherwise. Its
                                // relative URL is Definitions.eob plus the final table name.
                                tmpRecordId = CreateFolderRecord(strCustomTableId, guidCustomTable, mode != Definitions.dfc, mode == Definitions.dfc ? tmpRecordId : tmpWebId, Definitions.eob + strCustomTable, strCustomTable);
                            }
                            else
                            {
                                // An existing record supplies both the id and the name. Its
                                // Definitions.cuv value replaces the XML-derived name, so later
                                // tail trimming and paths use the stored name.
                                tmpRecordId = entColWebGroup.EntityCollection[0].Id;
                                strCustomTable = entColWebGroup.EntityCollection[0].Attributes[Definitions.cuv].ToString();
                            }

                            // Entity-level lookup: children of the table record whose
                            // Definitions.cuv equals the entity's logical name.
                            requestAlvoriaMsgFoldersD365 = new RetrieveMultipleRequest();
                            queryAlvoriaMsgFoldersD365 = new QueryExpression(Definitions.crj);
                            queryAlvoriaMsgFoldersD365.ColumnSet = new ColumnSet(true);
                            queryAlvoriaMsgFoldersD365.Criteria = new FilterExpression(LogicalOperator.And);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exr, ConditionOperator.Equal, tmpRecordId);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cuv, ConditionOperator.Equal, entityName);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cnu, ConditionOperator.Equal, 0);
                            requestAlvoriaMsgFoldersD365.Query = queryAlvoriaMsgFoldersD365;

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.dtb + recordId);
                            // Reuses the response variable, since the table-level rows are no
                            // longer needed.
                            entColWebGroup = (RetrieveMultipleResponse)Connection.CrmCommunicator.Execute(requestAlvoriaMsgFoldersD365);

                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eni + entColWebGroup.EntityCollection.Entities.Count + Definitions.bfy);

                                EntityCollection newEntColWebGroup = new EntityCollection(new List<Entity>(entColWebGroup.EntityCollection.Entities.Where(o => o.GetAttributeValue<AliasedValue>(Definitions.dres) != null && o.GetAttributeValue<AliasedValue>("A."+Definitions.cuv) != null)));

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.enj + newEntColWebGroup.Entities.Count + Definitions.bfz);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    if (newEntColWebGroup.Entities.Count != entColWebGroup.EntityCollection.Entities.Count)
                                    {
                                        debugger.Information(Definitions.enk);
                                    }
                                    else
                                    {
                                        debugger.Information(Definitions.ene);
                                    }
                                }

                                entColWebGroup.EntityCollection.Entities.Clear();
                                entColWebGroup.EntityCollection.Entities.AddRange(newEntColWebGroup.Entities);
                            }
                            catch { }

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eol + entColWebGroup.EntityCollection.Entities.Count);

                            // Keeps the name from before the rule check, so the record-level step
                            // can also trim a tail built from the unchecked name.
                            string strCustomTableRaw = string.Empty;

                            if (entColWebGroup.EntityCollection.Entities.Count == 0)
                            {
                                // If the site URL ends with table id, Definitions.bet and table
                                // name, that whole tail is cut off; otherwise the site URL is used
                                // unchanged. For example, a 10-character tail on a 40-character
                                // URL leaves the first 30 characters.
                                string tmpBaseFolder = tmpWebSite;

                                if (tmpBaseFolder.EndsWith(strCustomTableId + Definitions.bet + strCustomTable))
                                {
                                    tmpBaseFolder = tmpBaseFolder.Substring(0, tmpBaseFolder.Length - (strCustomTableId + Definitions.bet + strCustomTable).Length);
                                }

                                string resultCreate = null;

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eok + strCustomTable);

                                strCustomTableRaw = strCustomTable;

                                // Applied again here because a name read from an existing table
                                // record has not passed the rule check in this call.
                                strCustomTable = SharePointConnection.VerifyFileOrFolderNameRules(strCustomTable, true, OverrideRegExpression);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eoi + strCustomTable);

                                string tmpBaseFolderWithTable = strCustomTableId + Definitions.bet + strCustomTable;

                                if (!folderCreated && !string.IsNullOrEmpty(tmpWebSite) && !string.IsNullOrEmpty(tmpWebGroup))
                                {
                                    string tmpRelativeFullPath = null;
                                    string crmSiteCollectionUrl = tmpWebGroup ?? String.Empty;

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(Definitions.ehk + strCustomTable + Definitions.eht + tmpWebSite);
                                    if (tmpWebSite.ToLower().TrimEnd('/').StartsWith(crmSiteCollectionUrl.ToLower().TrimEnd('/')))
                                    {
                                        tmpRelativeFullPath = Definitions.bet + tmpWebSite.Substring(crmSiteCollectionUrl.TrimEnd('/').Length).Trim('/');
                                    }
                                    else
                                    {
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                            debugger.Information(Definitions.ejy);
                                    }
                                    tmpBaseFolderWithTable = tmpRelativeFullPath;
                                }

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.ejh + tmpBaseFolderWithTable);

                                // Creates the entity folder, named by the entity's logical name,
                                // below the table-id-and-name path under the derived base folder.
                                CreateSharepointSubFolder(tmpBaseFolder, strCustomTableId + Definitions.bet + strCustomTable, entityName, SharePointCredentials, out resultCreate, SharePointSettings, inDisableContextApi, inPreloadLists);

                                // The entity-level record is created under the table record, with
                                // relative URL Definitions.eob plus the entity name.
                                tmpRecordId = CreateFolderRecord(string.Empty, Guid.Empty, false, tmpRecordId, Definitions.eob + entityName, entityName);
                            }
                            else
                            {
                                tmpRecordId = entColWebGroup.EntityCollection[0].Id;
                            }

                            // Record-level lookup: children of the entity record whose
                            // Definitions.exl equals the input record id.
                            requestAlvoriaMsgFoldersD365 = new RetrieveMultipleRequest();
                            queryAlvoriaMsgFoldersD365 = new QueryExpression(Definitions.crj);
                            queryAlvoriaMsgFoldersD365.ColumnSet = new ColumnSet(true);
                            queryAlvoriaMsgFoldersD365.Criteria = new FilterExpression(LogicalOperator.And);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exr, ConditionOperator.Equal, tmpRecordId);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exl, ConditionOperator.Equal, recordId);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cnu, ConditionOperator.Equal, 0);
                            requestAlvoriaMsgFoldersD365.Query = queryAlvoriaMsgFoldersD365;

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.dtb + recordId);
                            entColWebGroup = (RetrieveMultipleResponse)Connection.CrmCommunicator.Execute(requestAlvoriaMsgFoldersD365);

                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eni + entColWebGroup.EntityCollection.Entities.Count + Definitions.bfy);

                                EntityCollection newEntColWebGroup = new EntityCollection(new List<Entity>(entColWebGroup.EntityCollection.Entities.Where(o => o.GetAttributeValue<AliasedValue>(Definitions.dres) != null && o.GetAttributeValue<AliasedValue>("A."+Definitions.exl) != null)));

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.enj + newEntColWebGroup.Entities.Count + Definitions.bfz);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    if (newEntColWebGroup.Entities.Count != entColWebGroup.EntityCollection.Entities.Count)
                                    {
                                        debugger.Information(Definitions.enk);
                                    }
                                    else
                                    {
                                        debugger.Information(Definitions.ene);
                                    }
                                }

                                entColWebGroup.EntityCollection.Entities.Clear();
                                entColWebGroup.EntityCollection.Entities.AddRange(newEntColWebGroup.Entities);
                            }
                            catch { }

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eol + entColWebGroup.EntityCollection.Entities.Count);

                            if (entColWebGroup.EntityCollection.Entities.Count == 0)
                            {
                                // Trims the table tail from the site URL using the checked name
                                // or, failing that, the raw name. When the entity folder already
                                // existed, strCustomTableRaw is empty, so the second test looks
                                // for a tail of only the id and Definitions.bet.
                                string tmpBaseFolder = tmpWebSite;
                                if (tmpBaseFolder.EndsWith(strCustomTableId + Definitions.bet + strCustomTable))
                                {
                                    tmpBaseFolder = tmpBaseFolder.Substring(0, tmpBaseFolder.Length - (strCustomTableId + Definitions.bet + strCustomTable).Length);
                                }
                                else if (tmpBaseFolder.EndsWith(strCustomTableId + Definitions.bet + strCustomTableRaw))
                                {
                                    tmpBaseFolder = tmpBaseFolder.Substring(0, tmpBaseFolder.Length - (strCustomTableId + Definitions.bet + strCustomTableRaw).Length);
                                }

                                // The display name starts from the converted primary name. It
                                // optionally gets Definitions.bex plus the record Guid (format
                                // Definitions.yn, upper case) or the record's ShortID.
                                string tmpDisplayName = tmp;

                                if (inUseCRM2013LocationNameLogic)
                                {
                                    if (!inUseShortIDs)
                                    {
                                        tmpDisplayName = tmpDisplayName + Definitions.bex + recordId.ToString(Definitions.yn).ToUpper();
                                    }
                                    else
                                    {
                                        tmpDisplayName = tmpDisplayName + Definitions.bex + ShortID.New(recordId);
                                    }
                                }

                                string resultCreate = null;

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eok + strCustomTable);

                                strCustomTable = SharePointConnection.VerifyFileOrFolderNameRules(strCustomTable, true, OverrideRegExpression);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eoi + strCustomTable);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eoc + tmpDisplayName);

                                // Both the table name and the display name are checked against the
                                // rules before they form the folder path and folder name.
                                tmpDisplayName = SharePointConnection.VerifyFileOrFolderNameRules(tmpDisplayName, true, OverrideRegExpression);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.enz + tmpDisplayName);

                                // Path of the entity's parent folder; it defaults to table id,
                                // Definitions.bet and table name.
                                string tmpBaseFolderWithGroup = strCustomTableId + Definitions.bet + strCustomTable;
                                // When the table folder was not created in this call and both site
                                // and site collection URLs are known, the path is taken instead
                                // from the site URL relative to the site collection.
                                if (!folderCreated && !string.IsNullOrEmpty(tmpWebSite) && !string.IsNullOrEmpty(tmpWebGroup))
                                {
                                    string tmpRelativeFullPath = null;
                                    string crmSiteCollectionUrl = tmpWebGroup ?? String.Empty;

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Information(Definitions.ejx + entityName + Definitions.eht + tmpWebSite);
                                    // The comparison ignores case and a trailing slash. For
                                    // example, site collection "/sites/a" and site
                                    // "/sites/a/docs/f/" leave "/docs/f/", trimmed to "docs/f" and
                                    // prefixed with Definitions.bet. If the site does not start
                                    // with the collection, the path stays null.
                                    if (tmpWebSite.ToLower().TrimEnd('/').StartsWith(crmSiteCollectionUrl.ToLower().TrimEnd('/')))
                                    {
                                        tmpRelativeFullPath = Definitions.bet + tmpWebSite.Substring(crmSiteCollectionUrl.TrimEnd('/').Length).Trim('/');
                                    }
                                    else
                                    {
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                            debugger.Information(Definitions.ejy);
                                    }
                                    // A null path is concatenated as an empty string below,
                                    // leaving only Definitions.bet and the entity name as parent
                                    // path.
                                    tmpBaseFolderWithGroup = tmpRelativeFullPath;
                                }

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.ejh + tmpBaseFolderWithGroup);

                                // Creates the record folder, named by the display name, under the
                                // parent path plus Definitions.bet and the entity name.
                                CreateSharepointSubFolder(tmpBaseFolder, tmpBaseFolderWithGroup + Definitions.bet + entityName, tmpDisplayName, SharePointCredentials, out resultCreate, SharePointSettings, inDisableContextApi, inPreloadLists);

                                // The stored relative URL uses the converted primary name without
                                // the id suffix, while the folder itself gets the suffixed display
                                // name.
                                relativeUrl = Definitions.eob + tmp;

                                // This record-level folder record links the entity name and record
                                // id and hangs off the entity-level record. Its id is what the
                                // absolute URL is requested for.
                                folderLocationId = CreateFolderRecord(entityName, recordId, false, tmpRecordId, relativeUrl, tmpDisplayName);
                            }
                            else
                            {
                                // Picks the first matching record that contains Definitions.cuv,
                                // otherwise the first record. Any failure, such as a missing
                                // relative URL attribute, falls back to the first record's values
                                // in the catch.
                                try
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error(Definitions.emv);
                                    Guid tmpId = entColWebGroup.EntityCollection[0].Id;
                                    string foundRelativeUrl = entColWebGroup.EntityCollection[0].Attributes["alvoria_relativeurl"].ToString();

                                    foreach (Entity item in entColWebGroup.EntityCollection.Entities)
                                    {
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                            debugger.Error(Definitions.enr + tmpId + Definitions.bet + foundRelativeUrl);
                                        if (item.Contains(Definitions.cuv))
                                        {
                                            if (Debugger.DebuggingIsActive && debugger != null)
                                                debugger.Error(Definitions.emq + item[Definitions.cuv] + Definitions.emw);
                                            tmpId = item.Id;
                                            foundRelativeUrl = item.Attributes["alvoria_relativeurl"].ToString();
                                            break;
                                        }
                                    }
                                    folderLocationId = tmpId;
                                    relativeUrl = foundRelativeUrl;

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error(Definitions.emt + folderLocationId + Definitions.bet + relativeUrl);
                                }
                                catch
                                {
                                    // The fallback reads the same attribute of the first record,
                                    // so if that attribute is missing the exception reaches the
                                    // outer catch.
                                    folderLocationId = entColWebGroup.EntityCollection[0].Id;
                                    relativeUrl = entColWebGroup.EntityCollection[0].Attributes["alvoria_relativeurl"].ToString();
                                }
                            }

                            // Only the absolute URL from CRM and the relative URL chosen above go
                            // into the single result entry.
                            RetrieveAbsoluteAndSiteCollectionUrlRequest urlRequest = new RetrieveAbsoluteAndSiteCollectionUrlRequest();
                            urlRequest.Target = new EntityReference(Definitions.crj, folderLocationId);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xak);

                            RetrieveAbsoluteAndSiteCollectionUrlResponse rsp = (RetrieveAbsoluteAndSiteCollectionUrlResponse)Connection.CrmCommunicator.Execute(urlRequest);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xaq);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xbe + rsp.AbsoluteUrl);
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xbw + rsp.SiteCollectionUrl);

                            string tmpWebFinalRelativeFull = relativeUrl;
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xby + tmpWebFinalRelativeFull);

                            result.Add(new CrmSharePointLocation(tmpWebFinalRelativeFull, rsp.AbsoluteUrl));
                        }
                        else
                        {
                            // Without a custom table, the entity folder record and the record
                            // folder record hang directly off the root.
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.emu);
                            // Same display-name rule as in the custom-table path: the converted
                            // primary name, optionally followed by Definitions.bex and the record
                            // id in long or short form.
                            string tmpFolderWebNameFull = tmp;
                            if (inUseCRM2013LocationNameLogic)
                            {
                                if (!inUseShortIDs)
                                {
                                    tmpFolderWebNameFull = tmpFolderWebNameFull + Definitions.bex + recordId.ToString(Definitions.yn).ToUpper();
                                }
                                else
                                {
                                    tmpFolderWebNameFull = tmpFolderWebNameFull + Definitions.bex + ShortID.New(recordId);
                                }
                            }

                            string outResult = null;

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eoc + tmpFolderWebNameFull);
                            tmpFolderWebNameFull = SharePointConnection.VerifyFileOrFolderNameRules(tmpFolderWebNameFull, true, OverrideRegExpression);
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.enz + tmpFolderWebNameFull);

                            // The SharePoint folder is requested on every pass through this path,
                            // before the record lookups. It uses tmpWebSite as base, the entity
                            // name as path and the checked display name.
                            CreateSharepointSubFolder(tmpWebSite, entityName, tmpFolderWebNameFull, SharePointCredentials, out outResult, SharePointSettings, inDisableContextApi, inPreloadLists);

                            // Entity-level lookup directly under the root, matching the entity's
                            // logical name in Definitions.cuv.
                            requestAlvoriaMsgFoldersD365 = new RetrieveMultipleRequest();
                            queryAlvoriaMsgFoldersD365 = new QueryExpression(Definitions.crj);
                            queryAlvoriaMsgFoldersD365.ColumnSet = new ColumnSet(true);
                            queryAlvoriaMsgFoldersD365.Criteria = new FilterExpression(LogicalOperator.And);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exr, ConditionOperator.Equal, tmpWebId);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cuv, ConditionOperator.Equal, entityName);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cnu, ConditionOperator.Equal, 0);
                            requestAlvoriaMsgFoldersD365.Query = queryAlvoriaMsgFoldersD365;

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.dtb + recordId);
                            RetrieveMultipleResponse entColEntity = (RetrieveMultipleResponse)Connection.CrmCommunicator.Execute(requestAlvoriaMsgFoldersD365);

                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eni + entColEntity.EntityCollection.Entities.Count + Definitions.bfy);

                                EntityCollection newEntColEntity = new EntityCollection(new List<Entity>(entColEntity.EntityCollection.Entities.Where(o => o.GetAttributeValue<AliasedValue>(Definitions.dres) != null && o.GetAttributeValue<AliasedValue>("A."+Definitions.cuv) != null)));

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.enj + newEntColEntity.Entities.Count + Definitions.bfz);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    if (newEntColEntity.Entities.Count != entColEntity.EntityCollection.Entities.Count)
                                    {
                                        debugger.Information(Definitions.enk);
                                    }
                                    else
                                    {
                                        debugger.Information(Definitions.ene);
                                    }
                                }

                                entColEntity.EntityCollection.Entities.Clear();
                                entColEntity.EntityCollection.Entities.AddRange(newEntColEntity.Entities);
                            }
                            catch { }

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eol + entColEntity.EntityCollection.Entities.Count);

                            if (entColEntity.EntityCollection.Entities.Count == 0)
                            {
                                // A missing entity-level record is created under the root, with
                                // relative URL Definitions.eob plus the entity name.
                                tmpRecordId = CreateFolderRecord(string.Empty, Guid.Empty, true, tmpWebId, Definitions.eob + entityName, entityName);
                            }
                            else
                            {
                                tmpRecordId = entColEntity.EntityCollection[0].Id;
                            }

                            // Record-level lookup under the entity record, by record id.
                            requestAlvoriaMsgFoldersD365 = new RetrieveMultipleRequest();
                            queryAlvoriaMsgFoldersD365 = new QueryExpression(Definitions.crj);
                            queryAlvoriaMsgFoldersD365.ColumnSet = new ColumnSet(true);
                            queryAlvoriaMsgFoldersD365.Criteria = new FilterExpression(LogicalOperator.And);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exl, ConditionOperator.Equal, recordId);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exr, ConditionOperator.Equal, tmpRecordId);
                            queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cnu, ConditionOperator.Equal, 0);
                            requestAlvoriaMsgFoldersD365.Query = queryAlvoriaMsgFoldersD365;

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.dtb + recordId);
                            RetrieveMultipleResponse entColD365 = (RetrieveMultipleResponse)Connection.CrmCommunicator.Execute(requestAlvoriaMsgFoldersD365);

                            try
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.eni + entColD365.EntityCollection.Entities.Count + Definitions.bfy);

                                // Here the second aliased value tested is "A." plus
                                // Definitions.exx, unlike the record-level filter in the
                                // custom-table path.
                                EntityCollection newEntColD365 = new EntityCollection(new List<Entity>(entColD365.EntityCollection.Entities.Where(o => o.GetAttributeValue<AliasedValue>(Definitions.dres) != null && o.GetAttributeValue<AliasedValue>("A."+Definitions.exx) != null)));

                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Information(Definitions.enj + newEntColD365.Entities.Count + Definitions.bfz);

                                if (Debugger.DebuggingIsActive && debugger != null)
                                {
                                    if (newEntColD365.Entities.Count != entColD365.EntityCollection.Entities.Count)
                                    {
                                        debugger.Information(Definitions.enk);
                                    }
                                    else
                                    {
                                        debugger.Information(Definitions.ene);
                                    }
                                }

                                entColD365.EntityCollection.Entities.Clear();
                                entColD365.EntityCollection.Entities.AddRange(newEntColD365.Entities);
                            }
                            catch { }

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eol + entColD365.EntityCollection.Entities.Count);

                            // The relative URL is set from the primary name before the lookup.
                            // When an existing record is found, it is replaced by that record's
                            // stored alvoria_relativeurl.
                            relativeUrl = Definitions.eob + tmp;

                            if (entColD365.EntityCollection.Entities.Count == 0)
                            {
                                // A new record-level folder record gets the relative URL set just
                                // above and the checked display name.
                                folderLocationId = CreateFolderRecord(entityName, recordId, false, tmpRecordId, relativeUrl, tmpFolderWebNameFull);
                            }
                            else
                            {
                                // Same pick as in the custom-table path: the first record
                                // containing Definitions.cuv, else the first record, with the
                                // catch as fallback.
                                try
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error(Definitions.emv);
                                    Guid tmpId = entColD365.EntityCollection.Entities[0].Id;
                                    string foundRelativeUrl = entColD365.EntityCollection.Entities[0].Attributes["alvoria_relativeurl"].ToString();

                                    foreach (var item in entColD365.EntityCollection.Entities)
                                    {
                                        if (Debugger.DebuggingIsActive && debugger != null)
                                            debugger.Error(Definitions.enr + tmpId + Definitions.bet + foundRelativeUrl);
                                        if (item.Contains(Definitions.cuv))
                                        {
                                            if (Debugger.DebuggingIsActive && debugger != null)
                                                debugger.Error(Definitions.emq + item[Definitions.cuv] + Definitions.emw);
                                            tmpId = item.Id;
                                            foundRelativeUrl = item.Attributes["alvoria_relativeurl"].ToString();
                                            break;
                                        }
                                    }

                                    folderLocationId = tmpId;
                                    relativeUrl = foundRelativeUrl;

                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error(Definitions.emt + folderLocationId + Definitions.bet + relativeUrl);
                                }
                                catch
                                {
                                    folderLocationId = entColD365.EntityCollection.Entities[0].Id;
                                    relativeUrl = entColD365.EntityCollection.Entities[0].Attributes["alvoria_relativeurl"].ToString();
                                }
                            }

                            // One absolute URL request for the chosen folder record; this path
                            // adds exactly one entry to the result.
                            RetrieveAbsoluteAndSiteCollectionUrlRequest urlRequest = new RetrieveAbsoluteAndSiteCollectionUrlRequest();
                            urlRequest.Target = new EntityReference(Definitions.crj, folderLocationId);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xak);

                            RetrieveAbsoluteAndSiteCollectionUrlResponse rsp = (RetrieveAbsoluteAndSiteCollectionUrlResponse)Connection.CrmCommunicator.Execute(urlRequest);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xaq);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xbe + rsp.AbsoluteUrl);
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xbw + rsp.SiteCollectionUrl);

                            string tmpWebFinalRelativeFull = relativeUrl;
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xby + tmpWebFinalRelativeFull);

                            // The entry pairs the relative URL chosen above with the absolute URL
                            // from CRM.
                            result.Add(new CrmSharePointLocation(tmpWebFinalRelativeFull, rsp.AbsoluteUrl));
                        }
                    }
                    else
                    {
                        // Lookup-only path, which creates no folders. It collects all folder
                        // records linked to the record id with Definitions.cnu equal to 0,
                        // whatever their parent.
                        requestAlvoriaMsgFoldersD365 = new RetrieveMultipleRequest();
                        queryAlvoriaMsgFoldersD365 = new QueryExpression(Definitions.crj);
                        queryAlvoriaMsgFoldersD365.ColumnSet = new ColumnSet(true);
                        queryAlvoriaMsgFoldersD365.Criteria = new FilterExpression(LogicalOperator.And);
                        queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.exl, ConditionOperator.Equal, recordId);
                        queryAlvoriaMsgFoldersD365.Criteria.AddCondition(Definitions.cnu, ConditionOperator.Equal, 0);
                        requestAlvoriaMsgFoldersD365.Query = queryAlvoriaMsgFoldersD365;

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.dtb + recordId);
                        RetrieveMultipleResponse entColLocations = (RetrieveMultipleResponse)Connection.CrmCommunicator.Execute(requestAlvoriaMsgFoldersD365);

                        try
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.eni + entColLocations.EntityCollection.Entities.Count + Definitions.bfy);

                            // This query has no link entities, so the first condition of the
                            // filter keeps every row.
                            EntityCollection newEntColLocations = new EntityCollection(new List<Entity>(entColLocations.EntityCollection.Entities.Where(o => queryAlvoriaMsgFoldersD365.LinkEntities.Count == 0 || (o.GetAttributeValue<AliasedValue>(Definitions.dres) != null && o.GetAttributeValue<AliasedValue>("A."+Definitions.exl) != null))));

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.enj + newEntColLocations.Entities.Count + Definitions.bfz);

                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                if (newEntColLocations.Entities.Count != entColLocations.EntityCollection.Entities.Count)
                                {
                                    debugger.Information(Definitions.enk);
                                }
                                else
                                {
                                    debugger.Information(Definitions.ene);
                                }
                            }

                            entColLocations.EntityCollection.Entities.Clear();
                            entColLocations.EntityCollection.Entities.AddRange(newEntColLocations.Entities);
                        }
                        catch { }

                        if (Debugger.DebuggingIsActive && debugger != null)
                            debugger.Information(Definitions.eol + entColLocations.EntityCollection.Entities.Count);

                        relativeUrl = Definitions.eob + tmp;

                        // Finding no folder record at all is an error on this path. The exception
                        // goes to the outer catch, so the caller gets null unless
                        // Debugger.ThrowOnException is set.
                        if (entColLocations.EntityCollection.Entities.Count == 0)
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Error("No document location found for the record");
                            throw new Exception("No document location found for the record");
                        }

                        try
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Error(Definitions.emv);
                            Guid tmpId = entColLocations.EntityCollection[0].Id;
                            string foundRelativeUrl = entColLocations.EntityCollection[0].Attributes["alvoria_relativeurl"].ToString();

                            foreach (Entity item in entColLocations.EntityCollection.Entities)
                            {
                                if (Debugger.DebuggingIsActive && debugger != null)
                                    debugger.Error(Definitions.enr + tmpId + Definitions.bet + foundRelativeUrl);
                                if (item.Contains(Definitions.cuv))
                                {
                                    if (Debugger.DebuggingIsActive && debugger != null)
                                        debugger.Error(Definitions.emq + item[Definitions.cuv] + Definitions.emw);
                                    tmpId = item.Id;
                                    foundRelativeUrl = item.Attributes["alvoria_relativeurl"].ToString();
                                    break;
                                }
                            }

                            folderLocationId = tmpId;
                            relativeUrl = foundRelativeUrl;

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Error(Definitions.emt + folderLocationId + Definitions.bet + relativeUrl);
                        }
                        catch
                        {
                            folderLocationId = entColLocations.EntityCollection[0].Id;
                            relativeUrl = entColLocations.EntityCollection[0].Attributes["alvoria_relativeurl"].ToString();
                        }

                        // Adds one location per folder record, in the order returned, and each
                        // needs its own absolute URL request. A record without the relative URL
                        // attribute throws into the outer catch, discarding the entries collected
                        // so far.
                        foreach (Entity location in entColLocations.EntityCollection.Entities)
                        {
                            folderLocationId = location.Id;
                            relativeUrl = location.Attributes["alvoria_relativeurl"].ToString();

                            RetrieveAbsoluteAndSiteCollectionUrlRequest urlRequest = new RetrieveAbsoluteAndSiteCollectionUrlRequest();
                            urlRequest.Target = new EntityReference(Definitions.crj, folderLocationId);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xak);

                            RetrieveAbsoluteAndSiteCollectionUrlResponse rsp = (RetrieveAbsoluteAndSiteCollectionUrlResponse)Connection.CrmCommunicator.Execute(urlRequest);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xaq);

                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xbe + rsp.AbsoluteUrl);
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xbw + rsp.SiteCollectionUrl);

                            string tmpWebFinalRelativeFull = relativeUrl;
                            if (Debugger.DebuggingIsActive && debugger != null)
                                debugger.Information(Definitions.xby + tmpWebFinalRelativeFull);

                            result.Add(new CrmSharePointLocation(tmpWebFinalRelativeFull, rsp.AbsoluteUrl));
                        }
                    }
                }

                // result is never null here, because it is only ever assigned new lists;
                // debugResult gets the list's ToString text.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (result != null)
                    {
                        debugResult = "Result: " + result.ToString();
                    }
                    else
                    {
                        debugResult = "No result";
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Logs the exception, then each nested InnerException in turn, outermost first.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.Error(ex);
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    Exception ie = ex.InnerException;
                    while (ie != null)
                    {
                        debugger.InnerError(ie);
                        ie = ie.InnerException;
                    }
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    // Stores the exception on the debugger for later inspection.
                    debugger.LastException = ex;
                }
                // With Debugger.ThrowOnException set, the exception leaves the method; the finally
                // block still runs.
                if (Debugger.ThrowOnException)
                    throw ex;
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (result != null)
                    {
                        debugResult = Definitions.eju + string.Empty;
                    }
                    else
                    {
                        debugResult = "No result";
                    }
                }
                // Otherwise every failure, including the explicit no-location exception, ends as a
                // null return, the same value an entity without document management gets.
                return null;
            }
            finally
            {
                // Closes the debugging scope opened at the start, on every exit: normal return,
                // early null return or exception.
                if (Debugger.DebuggingIsActive && debugger != null)
                    debugger.StopMemberDebugging(debugResult);
            }
        }

        #endregion
    }
}

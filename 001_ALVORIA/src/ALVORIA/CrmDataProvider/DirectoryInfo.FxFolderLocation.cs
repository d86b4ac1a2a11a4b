/*
 * Resolves SharePoint document locations for CRM records in two ways.
 * GetCrmIntegratedSharePointLocation checks the entity's metadata for document management. It then
 * queries the record's sharepointdocumentlocation rows, drops those with one locationtype value,
 * and asks CRM for each remaining row's absolute URL. GetFxFolderLocation builds a folder path
 * from ReadSetting values, the record's document location id and a label fetched by FetchXML,
 * optionally adds a month segment, then passes the result to CreateFXDirectory and reads its
 * prefixed reply. Both methods talk to CRM through fek.CrmCommunicator, and many failures are only
 * logged while debugging and then swallowed so that a fallback value is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.MetaData;
using NORVIRA;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ICSharpCode.SharpZipLib.Zip;
namespace ALVORIA.CrmDataProvider
{
    public partial class DirectoryInfo
    {
        /// <summary>
        /// Returns the list of CrmSharePointLocation of all Document Locations associated with an entity record
        /// </summary>
        /// <param name="recordId">Unique Identifier of entity Record</param>
        /// <param name="entityName">Logical Name of Entity</param>
        [MethodName("GetCrmIntegratedSharePointLocation")]
        public List<CrmSharePointLocation> GetCrmIntegratedSharePointLocation(Guid recordId, string entityName, bool inUseCRM2013LocationNameLogic = false, bool inUseShortIDs = false)
        {
            // The debugger object exists only while debugging is active. Every log call below
            // re-checks both conditions, and the finally block closes it with whatever
            // _currentDebugStamp holds at exit.
            var __methodDebugger = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging("public List<CrmSharePointLocation> GetCrmIntegratedSharePointLocation(Guid recordId, string entityName,bool inUseCRM2013LocationNameLogic = false, bool inUseShortIDs = false)", null) : null;
            string _currentDebugStamp = string.Empty;
            // ret starts empty, so a document-managed entity with no matching locations yields an
            // empty list rather than null.
            List<CrmSharePointLocation> ret = new List<CrmSharePointLocation>();
            try
            {
                if (Debugger.DebuggingIsActive && __methodDebugger != null)
                __methodDebugger.Information("/********************************************************\r\n This functions returns the \r\n\r\n\r\n********************************************************/");
                // Callers must tell three outcomes apart: null here and when document management
                // is off, a filled or empty list on success, and a new empty list when an
                // exception is swallowed.
                if (entityName == null)
                {
                    if (Debugger.DebuggingIsActive && __methodDebugger != null)
                    __methodDebugger.Information("entityName is null, returning null");
                    return null;
                }
                else
                {
                    if (Debugger.DebuggingIsActive && __methodDebugger != null)
                    __methodDebugger.Information("entityName is: " + entityName);

                    // Metadata comes from the MetaDataManager singleton. If the lookup by
                    // entityName throws, the outer catch turns it into an empty list.
                    var md = ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.GetMetaData(fek, false, false, null);
                    EntityMetadata emd = md[entityName];

                    bool isDocMgmt = false;



                    if (emd != null)
                    {

                        if (Debugger.DebuggingIsActive && __methodDebugger != null)
                        __methodDebugger.Information("Metadata found.");

                        // A null IsDocumentManagementEnabled is treated the same as false, so an
                        // entity whose flag is unset returns null below.
                        bool? b = emd.IsDocumentManagementEnabled;


                        if (b.HasValue)
                        {
                            b = emd.IsDocumentManagementEnabled;
                            isDocMgmt = b.Value;

                        }

                        if (Debugger.DebuggingIsActive && __methodDebugger != null)
                        __methodDebugger.Information("\tIs document management enabled? " + (isDocMgmt ? "TRUE" : "FALSE") + " Entity: " + entityName);
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && __methodDebugger != null)
                        __methodDebugger.Information("Metadata not found.");
                    }


                    // Missing metadata also lands here, because isDocMgmt keeps its false default.
                    if (!isDocMgmt)
                    {
                        if (Debugger.DebuggingIsActive && __methodDebugger != null)
                        __methodDebugger.Information("\tDocument Management is not enabled for the entity: " + entityName);
                        return null;
                    }
                    else
                    {

                        RetrieveMultipleRequest req = new RetrieveMultipleRequest();
                        // All columns are requested so that name and locationtype are available
                        // later. Only rows whose regardingobjectid equals recordId and whose
                        // statecode is 0 are returned.
                        QueryExpression query = new QueryExpression("sharepointdocumentlocation");
                        query.ColumnSet = new ColumnSet(true);
                        query.Criteria = new FilterExpression();
                        query.Criteria.AddCondition("regardingobjectid", ConditionOperator.Equal, recordId);
                        query.Criteria.AddCondition("statecode", ConditionOperator.Equal, 0);
                        req.Query = query;

                        if (Debugger.DebuggingIsActive && __methodDebugger != null)
                        __methodDebugger.Information("\tTrying to get the document locations for the record with Id: " + recordId);

                        // One query returns every matching location, and the cast expects Execute
                        // to reply with a RetrieveMultipleResponse.
                        var resp = (RetrieveMultipleResponse)fek.CrmCommunicator.Execute(req);



                        // If any row lacks a locationtype attribute, GetAttributeValue yields null
                        // and .Value throws. The empty catch then leaves the response unfiltered,
                        // so every row is processed below.
                        try
                        {
                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            __methodDebugger.Information("resp.EntityCollection.Entities.Count is: " + resp.EntityCollection.Entities.Count + " before filtering out connections...");

                            // Rows whose locationtype value is 101000001 are excluded. ToList
                            // copies the kept entities into a separate list before the original
                            // collection is cleared below; without that copy the clear would empty
                            // the source the new collection was built from.
                            EntityCollection entcoll = new EntityCollection(resp.EntityCollection.Entities.Where(e => e.GetAttributeValue<OptionSetValue>("locationtype").Value != 101000001).ToList());

                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            __methodDebugger.Information("entcoll.Entities.Count is: " + entcoll.Entities.Count + "after filtering out connections...");


                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            {
                                if (entcoll.Entities.Count != resp.EntityCollection.Entities.Count)
                                {
                                    __methodDebugger.Information("Removed connections from list.");

                                }
                                else
                                {
                                    __methodDebugger.Information("List not changed, no connections creted for this entity.");
                                }
                            }

                            // The response collection is reused to hold the filtered rows, so the
                            // loop below reads from one place whether or not filtering succeeded.
                            resp.EntityCollection.Entities.Clear();
                            resp.EntityCollection.Entities.AddRange(entcoll.Entities);

                        }
                        catch
                        {
                        }

                        if (Debugger.DebuggingIsActive && __methodDebugger != null)
                        __methodDebugger.Information("resp.EntityCollection.Entities.Count is: " + resp.EntityCollection.Entities.Count);

                        foreach (Entity ent in resp.EntityCollection.Entities)
                        {
                            // Each location needs its own server call to resolve its full URL. A
                            // failure on any row discards the whole list through the outer catch.
                            RetrieveAbsoluteAndSiteCollectionUrlRequest request = new RetrieveAbsoluteAndSiteCollectionUrlRequest();
                            request.Target = new EntityReference(ent.LogicalName, ent.Id);


                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            __methodDebugger.Information("\n\n******* MSCRM API call: RetrieveAbsoluteAndSiteCollectionUrlRequest **********\n");
                            var response = (RetrieveAbsoluteAndSiteCollectionUrlResponse)fek.CrmCommunicator.Execute(request);
                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            __methodDebugger.Information("\n\n******* MSCRM API call Complete: RetrieveAbsoluteAndSiteCollectionUrlRequest **********\n");


                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            __methodDebugger.Information("response.AbsoluteUrl: " + response.AbsoluteUrl);
                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            __methodDebugger.Information("response.SiteCollectionUrl: " + response.SiteCollectionUrl);

                            // The name column may be null, in which case the concatenation below
                            // starts from an empty string.
                            string l_fn = ent.GetAttributeValue<string>("name");

                            if (Debugger.DebuggingIsActive && __methodDebugger != null)
                            __methodDebugger.Information("ent.Name: " + l_fn);

                            // With the naming option on, the record id becomes a suffix. For
                            // example, name Case A and id 1b4e28ba-2fa1-11d2-883f-0016d3cca427
                            // give Case A_1B4E28BA-2FA1-11D2-883F-0016D3CCA427; with short IDs the
                            // suffix comes from ShortID.New instead.
                            if (inUseCRM2013LocationNameLogic)
                            {
                                if (!inUseShortIDs)
                                {
                                    // The query matched regardingobjectid to recordId, so recordId
                                    // supplies the suffix.
                                    l_fn = l_fn + "_" + recordId.ToString("D").ToUpper();
                                }
                                else
                                {
                                    l_fn = l_fn + "_" + ShortID.New(recordId);
                                }
                            }

                            // Only the name and AbsoluteUrl are kept; SiteCollectionUrl is logged
                            // but not stored.
                            CrmSharePointLocation tempLoc = new CrmSharePointLocation(l_fn, response.AbsoluteUrl);

                            ret.Add(tempLoc);
                        }

                        if (Debugger.DebuggingIsActive && __methodDebugger != null)
                        {
                            if (ret != null)
                            {
                                // Only the debug stamp depends on this check, and ret cannot be
                                // null here because it was created at the start.
                                _currentDebugStamp = "\nret is:\n" + ret.ToString();
                            }
                            else
                            {
                                _currentDebugStamp = "ret is null.";
                            }
                        }

                        return ret;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && __methodDebugger != null)
                {
                    __methodDebugger.Error(ex);
                    for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
                    {
                        __methodDebugger.InnerError(innerEx);
                    }
                    __methodDebugger.LastException = ex;
                }
                // When ThrowOnException is set, the exception propagates after logging, and the
                // finally block still stops member debugging.
                if (Debugger.ThrowOnException) throw ex;
                if (Debugger.DebuggingIsActive && __methodDebugger != null)
                {
                    if (ret != null)
                    {
                        _currentDebugStamp = "Returning \"\"" + string.Empty;
                    }
                    else
                    {
                        _currentDebugStamp = "Currently \"ret\" is null";
                    }
                }
                // A fresh empty list is returned instead of the partly filled ret, so callers
                // never see a half-built result.
                return new List<CrmSharePointLocation>();
            }
            finally
            {
                if (Debugger.DebuggingIsActive && __methodDebugger != null)
                __methodDebugger.StopMemberDebugging(_currentDebugStamp);
            }
        }
        
        /// <summary>
        /// Method to Get FX Folder Location for a record
        /// </summary>
        public string GetFxFolderLocation(Guid id, string type, string subfolder)
        {
            // This overload creates the folder when needed, because it passes false for
            // noCreateAndReturnLastFolderName.
            return GetFxFolderLocation(id, type, subfolder, false);
        }

        /// <summary>
        /// Settings are keyed by entity type. FxFolderNames_ replaces the whole base path,
        /// SharePointLocField_ names the attribute used as the folder label, and SubDocLocType_
        /// renames the type segment of the path.
        /// </summary>
        public string GetFxFolderLocation(Guid id, string type, string subfolder, bool noCreateAndReturnLastFolderName)
        {
            string folderSetting = ReadSetting("FxFolderNames_" + type);
            string parentFolderLocation = ReadSetting("SharePointLocation");
            // An empty root setting ends the method with a message string instead of a path, and
            // both come back as plain strings.
            if (parentFolderLocation == string.Empty)
                return "Document Location path not added. Document Location path name is empty";
            string fieldName = ReadSetting("SharePointLocField_" + type);
            string folderNameForType = ReadSetting("SubDocLocType_" + type);
            Guid documentLocationGuid = Guid.Empty;
            string transNumHolder;

            try
            {
                // The type name is XML-escaped, and the filter attribute is built as type plus id,
                // so the lookup works only for entities whose key attribute follows that pattern.
                string rlId = "<fetch version=\"1.0\" output-format=\"xml-platform\" mapping=\"logical\" distinct=\"false\">" +
               "  <entity name=\"" + System.Security.SecurityElement.Escape(type) + "\">" +
               "    <attribute name=\"crm_documentlocationid\" />" +
               "    <filter type=\"and\">" +
               "      <condition attribute=\"" + System.Security.SecurityElement.Escape(type) + "id\" operator=\"eq\" value=\"" + id.ToString() + "\" />" +
               "    </filter>" +
               "  </entity>" +
               "</fetch>";
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("rlId: " + rlId);
                try
                {
                    // Fetch takes the FetchXML as text and returns XML text, which is parsed with
                    // XmlDocument below.
                    var result = fek.CrmCommunicator.Fetch(rlId, false, null);
                    if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("result is: " + result);
                    // now parse it
                    XmlDocument xmlDoc = new XmlDocument();
                    // Only the first crm_documentlocationid element is used, because the loop
                    // breaks after reading it.
                    xmlDoc.LoadXml(result);

                    XmlNodeList nodes = xmlDoc.GetElementsByTagName("crm_documentlocationid");
                    string sguidDocLocation = string.Empty;
                    foreach (XmlNode node in nodes)
                    {
                        try
                        {
                            sguidDocLocation = node.InnerText;
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("sguidDocLocation is: " + sguidDocLocation);

                            break;
                        }
                        catch
                        {
                            // empty 
                        }
                    }
                    // If no element was found, the string stays empty and the Guid constructor
                    // throws. The catch below logs it, and documentLocationGuid keeps Guid.Empty.
                    documentLocationGuid = new Guid(sguidDocLocation);

                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Error Happened:\n" + ex.Message);

                }

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("Error Happened:\n" + ex.Message);

            }

            {
                // A site-specific root is looked up by the uppercase D-format document location
                // id. When it is non-empty, it later replaces the base path built from the other
                // settings.
                string siteLocationSetting = ReadSetting("SharePointLocation_" + documentLocationGuid.ToString("D").ToUpper());


                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("siteLocationGuid for the entity: " + siteLocationSetting);


                // Without a configured field, the record's name attribute labels the folder.
                if (fieldName == string.Empty)
                    fieldName = "name";

                transNumHolder = "<fetch version=\"1.0\" output-format=\"xml-platform\" mapping=\"logical\" distinct=\"false\">" +
                     "  <entity name=\"" + System.Security.SecurityElement.Escape(type) + "\">" +
                     "    <attribute name=\"" + System.Security.SecurityElement.Escape(fieldName) + "\" />" +
                     "    <filter type=\"and\">" +
                     "      <condition attribute=\"" + System.Security.SecurityElement.Escape(type) + "id\" operator=\"eq\" value=\"" + id.ToString() + "\" />" +
                     "    </filter>" +
                     "  </entity>" +
                     "</fetch>";

                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("transNumHolder: " + transNumHolder);

                //Get the Folder for first level
                string recordName = string.Empty;
                string recordFolder = string.Empty;
                try
                {
                    recordName = fek.CrmCommunicator.Fetch(transNumHolder, false, null);
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("recordName is: " + recordName);


                    // now parse it
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(recordName);

                    // Elements are matched by the field name, so a label is found only when the
                    // fetch result uses the attribute name as its element name. Otherwise
                    // recordFolder stays empty and the folder is named by the id alone.
                    XmlNodeList nodes = xmlDoc.GetElementsByTagName(fieldName);
                    
                    foreach (XmlNode node in nodes)
                    {
                        try
                        {
                            recordFolder = node.InnerText;
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("recordFolder is: " + recordFolder);

                            // CleanFolderName is applied to the first value only, before any month
                            // segment or truncation.
                            recordFolder = CleanFolderName(recordFolder);
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("recordFolder after cleanup is: " + recordFolder);

                            break;
                        }
                        catch
                        {
                            // empty 
                        }
                    }
                }

                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("Error Happened:\n" + ex.Message);

                }

                {
                    bool isDocLocBasedOnMonth = false;
                    try
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("Reading setting for IsDocumentLocationAvailableMonthWise...");

                        // Convert.ToBoolean accepts true or false in any letter case. Any other
                        // text throws, and the default false is kept, so month folders stay off
                        // unless the setting parses.
                        isDocLocBasedOnMonth = Convert.ToBoolean(ReadSetting("IsDocumentLocationAvailableMonthWise"));

                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("isDocLocBasedOnMonth is: " + isDocLocBasedOnMonth.ToString());
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("Error Happened while reading the properties file:\n" + ex.Message);

                    }

                    try
                    {
                        if (isDocLocBasedOnMonth)
                        {
                            // Month folders apply only to these four literal type names; other
                            // types skip the check entirely.
                            if (type == "incident" || type == "claim" || type == "fnol" || type == "policy")
                            {
                                if (Debugger.DebuggingIsActive)
                                    ManagedConnection.Instance.DebugMsg("Entity is of type: incident or claim or fnol or policy");
                                // Get the folder name if we need a month-based folder for specific entity types.
                                Entity entityToFind = fek.CrmCommunicator.Retrieve(type, id, new ColumnSet("statecode", "createdon", "incidenttypecode"));
                                // The defaults of -1 and DateTime.MinValue stand in for absent
                                // attributes, so a missing statecode or incidenttypecode never
                                // matches the codes tested below.
                                int stateCode = -1, incidentTypeCode = -1;
                                DateTime createdon = DateTime.MinValue;
                                if (entityToFind.Contains("statecode"))
                                    stateCode = entityToFind.GetAttributeValue<OptionSetValue>("statecode").Value;
                                if (entityToFind.Contains("incidenttypecode"))
                                    incidentTypeCode = entityToFind.GetAttributeValue<OptionSetValue>("incidenttypecode").Value;
                                if (entityToFind.Contains("createdon"))
                                    createdon = entityToFind.GetAttributeValue<DateTime>("createdon");

                                // Non-policy types get a month segment when statecode is 1 or 2,
                                // while policy uses incidenttypecode 3, 4 or 5 instead. The
                                // segment is createdon's date in MMM-yyy form, appended after a
                                // backslash: a current-culture month abbreviation, a hyphen, and
                                // the year with at least three digits.
                                if (type != "policy")
                                {
                                    if (stateCode == 1 || stateCode == 2)
                                    {
                                        if (Debugger.DebuggingIsActive)
                                            ManagedConnection.Instance.DebugMsg("Entity is of type contract: Policy or Claim");
                                        recordFolder = recordFolder + @"\" + createdon.Date.ToString("MMM-yyy");
                                    }
                                }
                                else if (incidentTypeCode == 3 || incidentTypeCode == 4 || incidentTypeCode == 5)
                                {
                                    if (Debugger.DebuggingIsActive)
                                        ManagedConnection.Instance.DebugMsg("Entity is of type Incident: fnol");
                                    recordFolder = recordFolder + @"\" + createdon.Date.ToString("MMM-yyy");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive)
                            ManagedConnection.Instance.DebugMsg("Error Happened:\n" + ex.Message);

                    }

                    string xSharepointLocation = string.Empty;
                    // The type segment defaults to the entity type name unless SubDocLocType_
                    // supplies a replacement.
                    string subLocation = type;
                    if (!string.IsNullOrEmpty(folderNameForType))
                    {
                        subLocation = folderNameForType;
                    }
                    // For example, root Docs and type incident with no overrides give
                    // Docs\incident. A root that already ends in a backslash is joined without
                    // adding another.
                    if (folderSetting == string.Empty)
                    {
                        if (parentFolderLocation.EndsWith(@"\"))
                        {
                            xSharepointLocation = xSharepointLocation + parentFolderLocation + subLocation;
                        }
                        else
                        {
                            xSharepointLocation = xSharepointLocation + parentFolderLocation + @"\" + subLocation;
                        }
                    }
                    else
                    {
                        // A FxFolderNames_ value is used as the complete base path, and the type
                        // segment is not appended.
                        xSharepointLocation = xSharepointLocation + folderSetting;
                    }

                    if (!string.IsNullOrEmpty(siteLocationSetting))
                    {
                        // Path.Combine inserts the platform separator only when
                        // siteLocationSetting does not already end with one. This result overrides
                        // both branches above.
                        xSharepointLocation = System.IO.Path.Combine(siteLocationSetting, subLocation);
                    }


                    {
                        bool shouldReduceFolderName = true;
                        try
                        {
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Reading setting 'ReduceFolderNameLengthTo50Chars'");

                            // Truncation defaults to on and stays on if the setting is missing or
                            // unparsable, because the catch keeps true.
                            shouldReduceFolderName = Convert.ToBoolean(ReadSetting("ReduceFolderNameLengthTo50Chars"));

                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Should folder name be reduced to 50 characters? " + shouldReduceFolderName.ToString());
                        }
                        catch (Exception ex)
                        {
                            if (Debugger.DebuggingIsActive)
                                ManagedConnection.Instance.DebugMsg("Error Happened while reading the properties file:\n" + ex.Message);

                        }

                        // If we got more than 50 chars 
                        // Shorten it 
                        if (recordFolder.Length > 50 & shouldReduceFolderName)
                            recordFolder = recordFolder.Substring(0, 50);

                        string foldername = string.Empty;
                        // For example, label Acme and id 1b4e28ba-2fa1-11d2-883f-0016d3cca427 give
                        // Acme_1B4E28BA-2FA1-11D2-883F-0016D3CCA427. An empty label gives the bare
                        // uppercase id, and subfolder Letters then adds \Letters.
                        if (recordFolder.Length == 0)
                        {
                            foldername = id.ToString("D").ToUpper();
                        }
                        else
                        {
                            foldername = recordFolder + "_" + id.ToString("D").ToUpper();
                        }
                        if (!string.IsNullOrEmpty(subfolder))
                        {
                            foldername = foldername + "\\" + subfolder;
                        }

                            // In this mode only the relative folder name is returned, and
                            // CreateFXDirectory is not called.
                            if (noCreateAndReturnLastFolderName)
                                return foldername;

                            // CreateFXDirectory receives the base path, the relative folder and
                            // the uppercase id, and its prefixed reply decides the return value
                            // below.
                            string resultOfCreation = CreateFXDirectory(xSharepointLocation, foldername, id.ToString("D").ToUpper());
                            if (resultOfCreation.StartsWith("NEW:"))
                            {
                                // this is a fresh folder
                                xSharepointLocation = resultOfCreation;
                                // For a new folder, the whole reply, including the NEW: prefix, is
                                // returned to the caller.
                                return xSharepointLocation;

                            }
                            else if (resultOfCreation.StartsWith("EXISTING:"))
                            {
                                // this folder already exists
                                string strLastFolder = resultOfCreation.Substring(9);
                                // EXISTING: is nine characters long, so Substring(9) leaves the
                                // folder name carried in the reply. That name, not foldername, is
                                // joined to the base path.
                                if (Debugger.DebuggingIsActive)
                                    ManagedConnection.Instance.DebugMsg("folder already existed, last folder name is: " + strLastFolder);

                                if (Debugger.DebuggingIsActive)
                                    ManagedConnection.Instance.DebugMsg("returning: " + xSharepointLocation + @"\" +  strLastFolder);

                                return xSharepointLocation + @"\" + strLastFolder; ;

                            }
                            else
                            {
                                // unknown result
                                xSharepointLocation = xSharepointLocation + @"\" + foldername;
                                // Any other reply falls back to the computed path: the base, a
                                // backslash, then foldername.
                                return xSharepointLocation;
                            }
                        
                    }


                }
            }


        }

        /// <summary>
        /// Method to Get Sps Site location for a record
        /// </summary>
        public string GetSPSSiteLocation(Guid id, string type)
        {
            // Delegates to the overload that takes a ReturnType, asking for PathWithoutDocLib.
            return GetSPSSiteLocation(id, type, ReturnType.PathWithoutDocLib);

        }
    }
}

/*
 * Collects the ids of CRM records that have a value in any configured column, then reloads them in
 * batches and passes each record to PhoneNumberPlugin.AddNumbersFailed, keeping a dump file and a
 * registry value so an interrupted run can resume. UpdateRecords drives the run: it either
 * deserializes a saved table-to-id map or builds one through RetrieveData and writes it to disk,
 * then feeds batches of ids to SaveData. SaveData and UpdateRecords share progBarUpdate, the
 * position within the current table, and SaveData writes it as a "table : Progress : count"
 * registry value that UpdateRecords parses on the next pickup. Progress text goes to a
 * per-organisation ProgressDetail registry key and to SelriVik.SetProgressSummmary, and cancel
 * requests are polled through SelriVik.EvaluateCancel between pages, records and sleeps.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.PluginBase;
using ALVORIA.CrmDataProvider.WebService;
using ALVORIA.Plugins;
using Telerik.WinControls.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using Microsoft.Win32;

using Debug = ALVORIA.CrmDataProvider.ManagedConnection;
using TI = ALVORIA.Plugins;
using Entity = Microsoft.Xrm.Sdk.Entity;

namespace SelriLor.Helper
{
    /// <summary>
    /// An instance holds one change set and one configuration; progBarUpdate belongs to the
    /// instance, while UpdateProcessFinished is static and so is shared by every instance in the
    /// process.
    /// </summary>
    public class ProcessCrmData
    {
        #region Private Attributes

        int changesRequired;
        Configuration config;
        /// <summary>
        /// Maps a table logical name to the column names to check. Its keys drive the fresh fetch
        /// and the column set of every batch retrieve, so a table in a reloaded dump that is not a
        /// key here makes the batch retrieve throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, List<string>> _changeSet;
        StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Position within the current table's id list: reset to zero per table, advanced for
        /// skipped items during a resume and for each saved record in SaveData.
        /// </summary>
        int _progBarUpdate;
        /// <summary>
        /// Static backing field, so the finished flag outlives the instance and is seen by every
        /// instance in the process.
        /// </summary>
        static bool _UpdateFinished;
        #endregion

        #region Constructors

        /// <summary>
        /// Chained by the public constructor, so every instance starts with ChangesRequired at
        /// zero.
        /// </summary>
        internal ProcessCrmData() { ChangesRequired = 0; }

        /// <summary>
        /// Stores the references as given; the dictionary is not copied, so later changes by the
        /// caller are seen by UpdateRecords.
        /// </summary>
        public ProcessCrmData(Dictionary<string, List<string>> inChangeSet, Configuration inConfig) : this()
        {
            changeSet = inChangeSet;
            Config = inConfig;
        }
        #endregion

        #region Public Properties

        public int ChangesRequired { get => changesRequired; set => changesRequired = value; }

        public Configuration Config { get => config; set => config = value; }

        public Dictionary<string, List<string>> changeSet { get => _changeSet; set => _changeSet = value; }
        #endregion

        #region Private Methods


        /// <summary>
        /// Runs a paged FetchXML query and merges every page into one DataSet, asking for pages 1,
        /// 2, 3 and so on until the server reports no more records.
        /// </summary>
        DataSet FetchPagedData(string fetch)
        {
            int page = 1;
            bool moreRecords = false;
            DataSet res = new DataSet();
            while (!moreRecords)
            {
                DataSet tmp;
                // The fetch text must carry a {0} placeholder for the page number; any other
                // literal braces in it would make string.Format throw FormatException.
                string tmpFetch = string.Format(fetch, page);

                tmp = FetchData(tmpFetch);

                // Merge appends the rows of this page to tables of the same name in the
                // accumulated result.
                res.Merge(tmp);

                // Reads the more-records column of the first row of the first table; "0" sets the
                // flag that ends the loop and any other value asks for the next page. Example:
                // page 1 reports 1 and page 2 reports 0, so the result holds both pages.
                if (tmp.Tables[0].Rows[0]["more-records"].ToString() == "0")
                {
                    moreRecords = true;
                }
                else
                {
                    page++;
                }
            }

            return res;
        }

        DataSet FetchData(string fetch)
        {
            // The second argument is passed as false to the communicator's Fetch; the result is
            // the raw XML text of the response.
            string resultXml = this.Config.ManagedConnection.CrmCommunicator.Fetch(fetch, false);
            DataSet res = new DataSet();
            StringReader sr = new StringReader(resultXml);
            // The DataSet starts empty, so ReadXml infers tables and columns from the XML itself.
            res.ReadXml(sr);

            return res;
        }

        /// <summary>
        /// Pages through a QueryExpression with RetrieveMultiple, 250 records per request, and
        /// returns all records gathered, or those gathered so far if a cancel is requested before a
        /// page.
        /// </summary>
        List<Entity> RetrieveData(SelriVik parent, QueryExpression query)
        {
            #region This executes a basepage using RetrieveMultiple

            // Same reference as the argument, so the PageInfo set below stays on the caller's
            // query object.
            QueryExpression qry = query;

            RetrieveMultipleResponse resp;

            List<Entity> lst = new List<Entity>();

            qry.PageInfo = new PagingInfo();
            qry.PageInfo.Count = 250;
            qry.PageInfo.PageNumber = 1;
            qry.PageInfo.PagingCookie = null;
            // The total count is asked for only to build the progress text below; it does not
            // steer the paging.
            qry.PageInfo.ReturnTotalRecordCount = true;

            RetrieveMultipleRequest req = new RetrieveMultipleRequest();
            req.Query = qry;

            int lastTotalCount = 0;
            int exceededPages = 0;
            long retrievedCount = 0;

            while (true)
            {
                //cancel on service request

                if (SelriVik.EvaluateCancel(parent, true)) { break; }

                resp = (RetrieveMultipleResponse)Config.ManagedConnection.CrmCommunicator.Execute(req);

                retrievedCount += resp.EntityCollection.Entities.Count;
                parent.eventLogger.WriteLine(parent.ServiceInstanceName + " : Retrieving records from " + qry.EntityName + " : total so far " + retrievedCount, System.Diagnostics.EventLogEntryType.Information);

                int PageCycle = resp.EntityCollection.TotalRecordCount;

                string ProgressStatus = string.Empty;
                // When the server's count limit is exceeded the status shows a trailing "+". In
                // the estimate branch, with a reported count of 5000, two earlier exceeded pages
                // and 250 records in this page, the text is 5000 + 2 * 250 + 250 = "5750+".
                if (resp.EntityCollection.TotalRecordCountLimitExceeded)
                {
                    if (lastTotalCount >= PageCycle)
                    {
                        int estimatedCount = PageCycle + exceededPages * 250 + resp.EntityCollection.Entities.Count;
                        ProgressStatus = estimatedCount.ToString() + "+";
                        exceededPages++;
                    }
                    else { ProgressStatus = PageCycle.ToString() + "+"; }
                }
                else { ProgressStatus = PageCycle.ToString(); }

                lst.AddRange(resp.EntityCollection.Entities);

                // Leaves before the progress write below, so the last page's status is not written
                // to the registry.
                if (resp.EntityCollection.MoreRecords == false) break;

                qry.PageInfo.PageNumber += 1;
                // The paging cookie from this response must go with the next page number for the
                // server to continue where this page stopped.
                qry.PageInfo.PagingCookie = resp.EntityCollection.PagingCookie;
                
                // CreateSubKey opens or creates the key under HKLM, which needs write rights
                // there; the key is named by the server-with-organisation string, so each
                // organisation keeps its own progress.
                if (Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)) is var progSubKey && progSubKey != null)
                {
                    progSubKey.SetValue("Progress", ProgressStatus);
                    SelriVik.SetProgressSummmary("Progress", ProgressStatus);
                }
            }
            #endregion

            return lst;
        }
        #endregion

        public int progBarUpdate { get => _progBarUpdate;
            set => _progBarUpdate= value; }

        /// <summary>
        /// The main run. It first builds or reloads the table-to-id map, then saves it in batches.
        /// The dump file and the resume registry value are removed only after a run that finished
        /// without the ForceCancel flag.
        /// </summary>
        public void UpdateRecords(SelriVik parent)
        {
            List<object> entIds;
            EntityCollection entCol;
            // The dump file holds the serialized table-to-id map and sits in a Data folder under
            // the installation path.
            string dumpFile = System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationInstallationPath + "\\Data", "Data.bin");
            Dictionary<string, List<Guid>> changedRecords;
            // Root application key holding the per-organisation resume value read here and written
            // in SaveData.
            RegistryKey rkApp = Registry.LocalMachine.CreateSubKey(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot);

            try
            {
                // One plugin instance is created per run and passed to every SaveData call.
                TI.PhoneNumberPlugin pluginToUse = new PhoneNumberPlugin();

                // Passed by reference into SaveData, which adds one for each non-null record; it
                // is also raised once per table processed.
                int counter = 0;
                ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive = parent.Configuration.Debug;

                //logic is  there is changed data we process

                progBarUpdate = 0;

                Debug.Instance.DebugMsg("Started!");

                string lastKey = string.Empty;

                // Number of items of the resume table already saved in an earlier run; those
                // leading ids are skipped rather than saved again.
                int maxProgSnapShot = 0;

                parent.eventLogger.WriteLine(parent.ServiceInstanceName + " : Started - Initiating save", System.Diagnostics.EventLogEntryType.Information);

                changedRecords = new Dictionary<string, List<Guid>>();
                bool requestFreshIdList = true;

                // With an empty change set nothing is fetched or saved, and the finally block
                // leaves the dump file and resume value in place.
                if (changeSet.Count > 0)
                {
                    if (File.Exists(dumpFile))
                    {
                        Debug.Instance.DebugMsg("Dump file found @" + dumpFile);

                        if (Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)) is var preparingKey && preparingKey != null)
                        {
                            preparingKey.SetValue("Progress", "Preparing");

                            SelriVik.SetProgressSummmary("Progress", "Preparing");
                        }

                        // Without this flag an existing dump is ignored, and the fresh fetch below
                        // overwrites it.
                        if (Config.PickupOnExistingData)
                        {
                            Debug.Instance.DebugMsg("\tPickup on existing data !");
                            try
                            {

                                if (Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)) is var pickupKey && pickupKey != null)
                                {
                                    pickupKey.SetValue("Progress", "We are attempting pickup on previous save data");
                                    SelriVik.SetProgressSummmary("Progress", "We are attempting pickup on previous save data");
                                }

                                string lastKeyInfo = string.Empty;

                                if (rkApp != null)
                                {
                                   // The value name ends with the organisation name, so each
                                   // organisation keeps its own resume point.
                                   lastKeyInfo = rkApp.GetValue("ProcessNextAfterFetch" + Debug.Instance.InitParameters.OrganisationName,"").ToString();
                                }

                                // The resume value is read as "table : Progress : count": the table to resume
                                // at and how many of its items were already saved.
                                if (!string.IsNullOrEmpty(lastKeyInfo))
                                {
                                    // Example: "contact : Progress : 120" gives lastKey "contact"
                                    // and maxProgSnapShot 120.
                                    lastKey = lastKeyInfo.Split(new[] { " : Progress : " }, StringSplitOptions.RemoveEmptyEntries)[0];
                                    maxProgSnapShot = int.Parse(lastKeyInfo.Split(new[] { " : Progress : " }, StringSplitOptions.RemoveEmptyEntries)[1]);
                                }
 
                                try
                                {
                                    // requestFreshIdList turns false only when deserializing
                                    // succeeds; an IOException is logged and leaves a fresh fetch
                                    // to run.
                                    Serialization.Deserialize<Dictionary<string, List<Guid>>>(dumpFile, ref changedRecords);
                                    requestFreshIdList = false;
                                }
                                catch (System.IO.IOException ex)
                                {
                                    Debug.Instance.DebugMsg("Unable to pickup on data error received @" + ex.Message);
                                }

                                if (Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)) is var pickupDoneKey && pickupDoneKey != null)
                                {
                                    pickupDoneKey.SetValue("Progress", "Pickup completed - or process was aborted with error");
                                    SelriVik.SetProgressSummmary("Progress", "Pickup completed - or process was aborted with error");
                                }
                            }
                            catch { }
                        }

                    }

                    Debug.Instance.DebugMsg("Entering QueryData switch, value is set to " + requestFreshIdList.ToString());
                    if (requestFreshIdList)
                    {

                        Debug.Instance.DebugMsg("Starting fetch on data");
                        // The static flag is cleared before fetching, so a fetch that stops early
                        // cannot remove the dump and resume value in the finally block.
                        UpdateProcessFinished = false;

                        if (Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)) is var progSubKey && progSubKey != null)
                        {
                            progSubKey.SetValue("Progress", "Query Data");
                            SelriVik.SetProgressSummmary("Progress", "Query Data");
                        }

                        Debug.Instance.DebugMsg("\tContents of the changeset "+ changeSet.Count + " are");
                        foreach (KeyValuePair<string, List<string>> itm in changeSet)
                        {
                            parent.eventLogger.WriteLine(parent.ServiceInstanceName + " : Processing fetch on data: " + itm.Key, System.Diagnostics.EventLogEntryType.Information);
                            Debug.Instance.DebugMsg("\tTable " + itm.Key);
                            //cancel on service request

                            if (SelriVik.EvaluateCancel(parent, true)) { break; }


                            QueryExpression query = new QueryExpression(itm.Key);
                            query.ColumnSet.AddColumns(itm.Value.ToArray());

                            // An OR of NotNull conditions returns rows where at least one
                            // configured column holds a value; with no columns the filter adds no
                            // condition and every row is returned.
                            FilterExpression filter = new FilterExpression(LogicalOperator.Or);
                            foreach (string s in itm.Value.ToArray())
                            {
                                filter.AddCondition(s, ConditionOperator.NotNull);
                            }

                            query.Criteria.AddFilter(filter);

                            if (Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)) is var tableProgressKey && tableProgressKey != null)
                            {
                                tableProgressKey.SetValue("Progress", "Processing Table " + itm.Key);
                                SelriVik.SetProgressSummmary("Progress", "Processing Table " + itm.Key);
                            }

                            Debug.Instance.DebugMsg(" Fetching records from table  " + itm.Key);
                            List<Entity> entities = RetrieveData(parent, query);
                            Debug.Instance.DebugMsg("\t\tReceived " + entities.Count +" records, from table  " + itm.Key);

                            parent.eventLogger.WriteLine(parent.ServiceInstanceName + " : Fetch complete: (" + entities.Count + ") records from " + itm.Key, System.Diagnostics.EventLogEntryType.Information);

                            // The table gets an entry even when no ids are added, so it is still
                            // listed in the saved map.
                            if (!changedRecords.ContainsKey(itm.Key))
                            {
                                changedRecords.Add(itm.Key, new List<Guid>());
                            }

                            bool hasChanged = false;
                            // A record counts only if it carries at least one configured column in
                            // its attribute set; with an empty column list no record is added.
                            foreach (Entity retrievedEntity in entities)
                            {
                                hasChanged = false;
                                foreach (string colName in itm.Value)
                                {
                                    if (retrievedEntity.Attributes.ContainsKey(colName))
                                    {
                                        hasChanged = true;
                                        break;
                                    }
                                }

                                if (hasChanged)
                                {
                                    changedRecords[itm.Key].Add(retrievedEntity.Id);
                                }
                            }
                        }

                        // A cancelled fetch stores no partial id list for a later pickup.
                        if (SelriVik.EvaluateCancel(parent, true)) { return; }

                        //Fetching was complete, so now we store
                        try
                        {
                            Debug.Instance.DebugMsg("\tSaving "+changedRecords.Count+" list records to disk " + dumpFile);
                            // Only an IOException is caught and logged; the run then goes on with
                            // the in-memory map, so no dump may exist for a later pickup.
                            Serialization.Serialize(dumpFile, changedRecords);

                            parent.eventLogger.WriteLine(parent.ServiceInstanceName + " : Save complete", System.Diagnostics.EventLogEntryType.Information);
                        }
                        catch (System.IO.IOException ex)
                        {
                            Debug.Instance.DebugMsg("Error serializing" + ex.Message);
                        }

                        if (Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)) is var subSetsKey && subSetsKey != null)
                        {
                            subSetsKey.SetValue("Progress", "Recreate SubSets");

                            SelriVik.SetProgressSummmary("Progress", "Recreate SubSets");
                        }
                    }

                    entCol=null;
                    entIds = null;

                    Debug.Instance.DebugMsg("\tCache fetching complete, starting save");
                    foreach (KeyValuePair<string, List<Guid>> pair in changedRecords)
                    {
                        //cancel on service request

                        if (SelriVik.EvaluateCancel(parent, true)) { break; }


                        // During a resume every table before the one named in lastKey is skipped;
                        // if lastKey names no table in the map, every table is skipped.
                        if (!string.IsNullOrEmpty(lastKey))
                        {
                            if (lastKey != pair.Key)
                            {
                                continue;
                            }
                        }
                        counter++;
                        // Cleared once the resume table is reached, so later tables are processed
                        // in full.
                        lastKey = null;
                        //We have to recover from save errors 

                        Debug.Instance.DebugMsg("\tProcessing table "+pair.Key );

                        // Each table starts counting from zero, so the resume count applies to
                        // positions within the one table it names.
                        progBarUpdate = 0; //this is to allow for recovery on errors.
                        int batchNumber = 0;

                        int itmCounter = 0;
                        entIds = new List<object>();
                        foreach (Guid cotId in pair.Value)
                        {
                            itmCounter++;

                            //cancel on service request
                            if (SelriVik.EvaluateCancel(parent, true)) { return; }

                            //Did we recover?
                            if (progBarUpdate < maxProgSnapShot)
                            {
                                int tmpProg = progBarUpdate;
                                progBarUpdate = tmpProg + 1;
                            }
                            else
                            {
                                maxProgSnapShot = 0;
                                Debug.Instance.DebugMsg("\t\tReprocessing update from last saved item");
                                //We didnt recover, continue processing
                                if (batchNumber < parent.Configuration.BatchSize)
                                {
                                    //Keep increasing
                                    entIds.Add(cotId);
                                    batchNumber++;
                                }
                                else
                                {
                                    entIds.Add(cotId);
                                    batchNumber = 0;
                                    Debug.Instance.DebugMsg("\t\tready to process the batch");

                                    try
                                    {

                                        QueryExpression qry = new QueryExpression(pair.Key);
                                        qry.ColumnSet = new ColumnSet(changeSet[pair.Key].ToArray());
                                        // The primary id attribute name comes from the table's
                                        // metadata, and the In condition retrieves just the
                                        // batched records with the configured columns.
                                        qry.Criteria.AddCondition(Config.MetaData[pair.Key].PrimaryIdAttribute, ConditionOperator.In, entIds.ToArray());
                                        entCol = Debug.Instance.CrmCommunicator.RetrieveMultiple(qry);
                                        // Cleared only after a successful retrieve, so the retry
                                        // in the catch block uses the same batch of ids.
                                        entIds = new List<object>();
                                    }
                                    catch
                                    {
                                        // On a failed retrieve the connection is reset and the
                                        // retrieve retried once after 60 seconds; a second failure
                                        // leaves the method through the finally block.
                                        Config.ResetConnection();
                                        System.Threading.Thread.Sleep(60000);
                                        QueryExpression qry = new QueryExpression(pair.Key);
                                        qry.ColumnSet = new ColumnSet(changeSet[pair.Key].ToArray());
                                        qry.Criteria.AddCondition(Config.MetaData[pair.Key].PrimaryIdAttribute, ConditionOperator.In, entIds.ToArray());
                                        entCol = Debug.Instance.CrmCommunicator.RetrieveMultiple(qry);
                                        entIds = new List<object>();
                                    }


                                    Debug.Instance.DebugMsg("\t\tSend to processing");

                                    // The configuration is refreshed before every batch is saved.
                                    Config.Refresh();
                                    SelriVik.ServiceWorkState = Configuration.eWorkState.adding;
                                    if (entCol != null)
                                    {
                                        parent.eventLogger.WriteLine(parent.ServiceInstanceName + " : Saving : " + pair.Key + ": from Line : " + itmCounter + " records to " + pair.Value.Count, System.Diagnostics.EventLogEntryType.Information);
                                        // The table's full id count is passed so SaveData can show
                                        // progress as a position out of that total.
                                        SaveData(entCol, ref counter, pair.Value.Count, pluginToUse, parent);
                                    }


                                    #region Batch control
                                    //While we have data in the batch we process and then sleep for a while based on configuration

                                    if (parent.Configuration.BatchProcessing)
                                    {
                                        SelriVik.ServiceWorkState = Configuration.eWorkState.batchSleep;

                                        // Five one-second sleeps instead of one long one, so a
                                        // cancel is noticed within about a second.
                                        for (int i = 0; i < 5; i++)
                                        {
                                            System.Threading.Thread.Sleep(1000);
                                            //cancel on service request
                                            if (SelriVik.EvaluateCancel(parent, true)) { return; }
                                        }
                                    }
                                    //Active time processing
                                    if (parent.Configuration.StartTime.TimeOfDay != parent.Configuration.EndTime.TimeOfDay)
                                    {
                                        while (DateTime.Now.TimeOfDay < Config.StartTime.TimeOfDay || DateTime.Now.TimeOfDay > Config.EndTime.TimeOfDay)
                                        {
                                            SelriVik.ServiceWorkState = Configuration.eWorkState.activeTimeSleep;
                                            // 240 one-second sleeps between window checks, with a
                                            // cancel check after each one.
                                            for (int i = 0; i < 240; i++)
                                            {
                                                System.Threading.Thread.Sleep(1000);
                                                //cancel on service request
                                                if (SelriVik.EvaluateCancel(parent, true)) { return; }
                                            }
                                        }
                                    }
                                    #endregion

                                    // When ForceCancel is set, this table and all remaining tables are left
                                    // unsaved, and the run is not marked finished.
                                    if (parent.ForceCancel==true){
                                        break;
                                    }

                                    Debug.Instance.DebugMsg("\t\tBatch created complete - ready to process the next batch");

                                }

                            }
                        }
                        // A cancel here returns before the leftover batch is saved, so the resume
                        // value still points to the last saved record.
                        if (SelriVik.EvaluateCancel(parent, true)) { return; }
                        if (parent.ForceCancel == true)
                        {
                            break;
                        }

                        // Saves the leftover ids that did not fill a batch; after an exact flush
                        // entIds is empty and nothing is retrieved.
                        if ((entIds != null) && (entIds.Count > 0))
                        {
                            try
                            {
                                QueryExpression qry = new QueryExpression(pair.Key);
                                qry.ColumnSet = new ColumnSet(changeSet[pair.Key].ToArray());
                                qry.Criteria.AddCondition(Config.MetaData[pair.Key].PrimaryIdAttribute, ConditionOperator.In, entIds.ToArray());
                                entCol = Debug.Instance.CrmCommunicator.RetrieveMultiple(qry);
                            }
                            catch
                            {
                                Config.ResetConnection();
                                System.Threading.Thread.Sleep(60000);
                                QueryExpression qry = new QueryExpression(pair.Key);
                                qry.ColumnSet = new ColumnSet(changeSet[pair.Key].ToArray());
                                qry.Criteria.AddCondition(Config.MetaData[pair.Key].PrimaryIdAttribute, ConditionOperator.In, entIds.ToArray());
                                entCol = Debug.Instance.CrmCommunicator.RetrieveMultiple(qry);
                            }
                            SelriVik.ServiceWorkState = Configuration.eWorkState.adding;
                            if (entCol != null)
                            {
                                parent.eventLogger.WriteLine(parent.ServiceInstanceName + " : Saving : " + pair.Key + ": from Line : " + itmCounter + " records to " + pair.Value.Count, System.Diagnostics.EventLogEntryType.Information);
                                SaveData(entCol, ref counter, pair.Value.Count, pluginToUse, parent);

                            }
                        }

                    }
                    // The run counts as finished only if it was not stopped by ForceCancel or a cancel,
                    // so the dump file and the resume key are kept for the next run.
                    if (!parent.ForceCancel && !SelriVik.EvaluateCancel(parent, true))
                    {
                        UpdateProcessFinished = true;
                    }
                }
                // Reset after a successful run; on an exception this line is skipped and only the
                // finally block runs.
                progBarUpdate = 0;
            }
            finally
            {
                // Cleanup runs only when the static flag shows a finished run, so after a failed
                // or cancelled run the dump and the resume value stay in place for a pickup.
                if ((changeSet.Count > 0 ) && (UpdateProcessFinished))
                {

                    if (File.Exists(dumpFile)) { File.Delete(dumpFile); }
                    if (rkApp != null)
                    {
                        // Writing an empty string is read as no resume point, because the pickup
                        // code tests the value with IsNullOrEmpty.
                        rkApp.SetValue("ProcessNextAfterFetch"+ Debug.Instance.InitParameters.OrganisationName, string.Empty);
                    }
                }
            }


        }
        /// <summary>
        /// Passes each record of one retrieved batch to the plugin and records progress after each
        /// success. progressCounter and progBarUpdate both grow by one per record, and maxProg is
        /// only the total shown in the progress text.
        /// </summary>
        void SaveData(EntityCollection FieldList, ref int progressCounter, int maxProg, PhoneNumberPlugin plugin, SelriVik parent)
        {

            DefaultWorker<PluginDataTI> wkr ;
            ALVORIA.CrmDataProvider.PerfectCoding.IDebugger dbg = null;
            // A member debugger is started only when debugging is active; otherwise the worker
            // gets a null debugger.
            if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive) { dbg = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("SaveData", null); }

            RegistryKey rkApp = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot);
            // Both keys are opened once per batch rather than once per record.
            RegistryKey progSubKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(System.IO.Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, "ProgressDetail", parent.Configuration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation)); 

            wkr = new DefaultWorker<PluginDataTI>(Config.ManagedConnection.CrmCommunicator.GetBaseProvider(), null, "Northwind Phone Number - TIUpdate");
            // The Tag holds a PluginDataTI built around the worker itself, and the worker is
            // passed into every plugin call below.
            wkr.Tag = new PluginDataTI(wkr);
            wkr.Debugger = dbg;

            foreach (Microsoft.Xrm.Sdk.Entity rec in FieldList.Entities)
            {
                //cancel on service request
                if (SelriVik.EvaluateCancel(parent, true)) { return; }

                if (rec != null)
                {
                    progressCounter++;
                    Debug.Instance.DebugMsg("Percentage = " + progBarUpdate);
                    try
                    {
                        // Only the logical name and id of the record are passed; its retrieved
                        // column values are not handed to the plugin.
                        plugin.AddNumbersFailed(wkr, rec.LogicalName, rec.Id);

                        progBarUpdate += 1;
                        // Same format that UpdateRecords splits on a pickup. Example: the 121st
                        // contact record saved gives "contact : Progress : 121".
                        string progString = rec.LogicalName + " : Progress : " + progBarUpdate;
                        
                        if (rkApp != null)
                        {
                            rkApp.SetValue("ProcessNextAfterFetch" + Debug.Instance.InitParameters.OrganisationName, progString);
                        }

                        if (progSubKey != null)
                        {
                            // The value is named after the table and reads as position and total,
                            // such as "121 : 500".
                            progSubKey.SetValue(rec.LogicalName, progBarUpdate.ToString() + " : " + maxProg);
                        }

                        SelriVik.SetProgressSummmary(rec.LogicalName, progBarUpdate.ToString() + " : " + maxProg);
                    }
                    catch (Exception ex)
                    {

                        Debug.Instance.DebugMsg("Save data error = " + ex.Message);
                        // A failed record leaves progBarUpdate unchanged, so it is not counted in
                        // the resume value or the progress text.
                        Debug.Instance.DebugMsg("Offender is " + rec.LogicalName + "\\" + rec[Config.MetaData[rec.LogicalName].PrimaryIdAttribute].ToString() + "<-- Skipping save and refreshing connection");

                        Debug.Instance.ResetConnection();
                        // Clearing the device file may itself fail; that error is ignored so both
                        // connection resets still run and the loop moves to the next record.
                        try { DeviceIdManager.ClearDeviceFile(null); } catch { }
                        Config.ResetConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Static, so one run's finished state is seen by every instance in the process; it is set
        /// false only when a fresh id list is fetched and true at the end of an uncancelled save.
        /// </summary>
        public static bool UpdateProcessFinished { get => _UpdateFinished; set => _UpdateFinished = value; }
    }
}

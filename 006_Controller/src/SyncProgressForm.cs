/*
 * A Windows Forms dialog that shows how many CRM records a configuration change set touches and
 * then works through the change set on the UI thread when Start is clicked. The constructor counts
 * the records of each added and removed entity type with aggregate FetchXML queries, fills the
 * list view and sets the total. StartDeletion first collects the ids of each added type, saves
 * them to ListOfIds.xml and re-fetches them in batches of 250; a registry marker and the saved
 * file let a later run resume. It then deletes the application-data records tied to each removed
 * type, optionally pausing every 1000 steps or waiting for a time-of-day window. The cancel,
 * completion and debug flags are plain fields shared by the Start, Cancel and label double-click
 * handlers and the accessors, and the form stays responsive during long work only through
 * Application.DoEvents.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Win32;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using static OutBoundCallConfig.Controller.ConfigurationChangerDataManager;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.Plugins;
using Label = System.Windows.Forms.Label;

public sealed class SyncProgressForm : Form {
    #region Fields

    /// <summary>
    /// Sum over both change lists of record count times attribute count, set at the end of the
    /// public constructor; for example 120 records with 3 attributes add 360.
    /// </summary>
    int TotalAmount = 0;

    /// <summary>
    /// Both lists map an entity logical name to the attribute names involved: entitiesToAdd drives
    /// the id collection and batch phase, and entitiesToRemove drives the deletion phase.
    /// </summary>
    ChangeSet changeSet;

    /// <summary>
    /// Set to false before ids are collected and to true only when the add phase ends without
    /// cancel; the final cleanup of the id file and registry marker depends on it.
    /// </summary>
    bool isFinished = false;

    /// <summary>
    /// Raised by the Cancel button and read only between batches of the add phase, so the batch in
    /// progress always completes first.
    /// </summary>
    bool cancel = false;

    /// <summary>
    /// Copied into the provider's debugger switch when Start is clicked, so it must be set before
    /// then.
    /// </summary>
    bool debug = false;

    IContainer components;

    Label label1;

    Panel panel1;

    ListView resultContainer;

    Panel panel2;

    Button btnStart;

    Label lblMessage;

    ColumnHeader columnHeader1;

    ColumnHeader columnHeader2;

    ColumnHeader columnHeader3;

    ProgressBar progressBar1;

    GroupBox groupBox1;

    Label label2;

    Label label3;

    CheckBox cbxSleepPeriode;

    DateTimePicker dtpFromTime;

    DateTimePicker dtpToTime;

    CheckBox cbxOnlyTestDeletion;

    Button btnCancel;

    private StringBuilder errorString = new StringBuilder();

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Builds the designer controls and resets the total and the debug flag; the public constructor
    /// chains here before reading the change set.
    /// </summary>
    internal SyncProgressForm() {
        this.InitializeComponent();
        this.SetTotalOperations(0);
        this.SetDebugging(false);
    }

    /// <summary>
    /// Makes one CRM round trip per entity type to fill the Type, Amount and Entries columns, and
    /// derives TotalAmount from the same counts.
    /// </summary>
    public SyncProgressForm(ChangeSet changeSet) : this() {
        this.changeSet = changeSet;

        int noAddedConfigs = 0;
        int noRemovedConfigs = 0;
        // Both pickers get the same time, so the time window check in StartDeletion stays off
        // until the user changes one of them.
        this.dtpFromTime.Value = DateTime.Now;
        this.dtpToTime.Value = this.dtpFromTime.Value;

        #region Fill ListView data
        foreach (KeyValuePair<string, List<string>> entity in this.changeSet.entitiesToAdd) {
            int numberOfEntities = 0;
            try {
                // Aggregate count over the entity's primary id attribute, aliased CountID; the
                // primary id name comes from cached metadata looked up by the lowercased key.
                string request = "<fetch distinct='false' mapping='logical' aggregate='true' >" +
                    "  <entity name='" + entity.Key +
                    "'>" +
                    "<attribute name='" + ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.GetMetaData(AppSession.GetInstance().Connection, false, false, null)[entity.Key.ToLower()].PrimaryIdAttribute + "' alias='CountID' aggregate='count'/>" +
                    "  </entity>" +
                    "</fetch>";

                string respons = AppSession.GetInstance().Connection.CrmCommunicator.Fetch(request, false, null);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(respons);
                // Any failure in the metadata lookup, the fetch, the XML parse or int.Parse lands
                // in the catch and shows the row as "No access"; such a row adds nothing to the
                // total.
                numberOfEntities = int.Parse(XmlHelper.FindNode("CountID", doc.ChildNodes).InnerText);

                // Each record counts once per listed attribute, e.g. 40 records and 2 attributes
                // add 80 to the running sum.
                noAddedConfigs += numberOfEntities * entity.Value.Count;
            }
            catch {
                numberOfEntities = -1;
            }
            ListViewItem itemToBeAdded = new ListViewItem(string.Concat("Added: ", entity.Key));
            if (numberOfEntities < 0) {
                itemToBeAdded.SubItems.Add("No access");
                itemToBeAdded.SubItems.Add("No access");
            }
            else {
                itemToBeAdded.SubItems.Add(numberOfEntities.ToString());
                // Entries is the record count multiplied by the attribute count, matching what was
                // added to the running sum.
                itemToBeAdded.SubItems.Add((numberOfEntities * entity.Value.Count).ToString());
            }
            this.resultContainer.Items.Add(itemToBeAdded);
        }

        // Same count-and-row logic as the add loop, but it feeds the removed sum and labels rows
        // "Removed:".
        foreach (KeyValuePair<string, List<string>> entity in this.changeSet.entitiesToRemove) {
            int numberOfEntities = 0;
            try {
                string request = "<fetch distinct='false' mapping='logical' aggregate='true' >" +
                    "  <entity name='" + entity.Key +
                    "'>" +
                    "<attribute name='" + ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.GetMetaData(AppSession.GetInstance().Connection, false, false, null)[entity.Key.ToLower()].PrimaryIdAttribute + "' alias='CountID' aggregate='count'/>" +
                    "  </entity>" +
                    "</fetch>";

                string respons = AppSession.GetInstance().Connection.CrmCommunicator.Fetch(request, false, null);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(respons);
                numberOfEntities = int.Parse(XmlHelper.FindNode("CountID", doc.ChildNodes).InnerText);

                noRemovedConfigs += numberOfEntities * entity.Value.Count;
            }
            catch {
                numberOfEntities = -1;
            }
            ListViewItem itemToBeAdded = new ListViewItem(string.Concat("Removed: ", entity.Key));
            if (numberOfEntities < 0) {
                itemToBeAdded.SubItems.Add("No access");
                itemToBeAdded.SubItems.Add("No access");
            }
            else {
                itemToBeAdded.SubItems.Add(numberOfEntities.ToString());
                itemToBeAdded.SubItems.Add((numberOfEntities * entity.Value.Count).ToString());
            }
            this.resultContainer.Items.Add(itemToBeAdded);
        }
        #endregion

        // Rows marked "No access" contributed nothing, so the total only covers the types that
        // could be counted.
        this.TotalAmount = noAddedConfigs + noRemovedConfigs;
    }
    #endregion Constructors

    #region Properties
    public int GetTotalOperations() {
        return this.TotalAmount;
    }

    public void SetTotalOperations(int value) {
        this.TotalAmount = value;
    }

    /// <summary>
    /// The url is a format string whose {0} receives the page number, starting at 1. Each page's
    /// DataSet is merged into one result, and the loop ends when the first row of the first table
    /// has a ReachedEnd value of "1".
    /// </summary>
    private DataSet GetDataSet(string url) {
        int i = 1;
        bool reachedEnd = false;
        DataSet final = new DataSet();
        while (!reachedEnd) {
            DataSet temp;
            string currPage = string.Format(url, i);
            temp = GetDataSetInspect(currPage);

            final.Merge(temp);
            // Each page must return at least one table with a first row carrying a ReachedEnd
            // column, otherwise indexing throws.
            if (temp.Tables[0].Rows[0]["ReachedEnd"].ToString() == "1") {
                reachedEnd = true;
            }
            else {
                i++;
            }
        }
        return final;
    }

    /// <summary>
    /// Sends the raw fetch string and loads the XML reply straight into a new DataSet, letting
    /// ReadXml infer the tables.
    /// </summary>
    private DataSet GetDataSetInspect(string url) {
        string data = AppSession.GetInstance().Connection.CrmCommunicator.Fetch(url, false, null);
        DataSet output = new DataSet();
        StringReader s = new StringReader(data);
        output.ReadXml(s);
        return output;
    }

    /// <summary>
    /// The caller's query object itself receives the PageInfo, 250 records per page, and the loop
    /// follows the paging cookie until MoreRecords is false, returning every page in one list. For
    /// example, 600 matches arrive as pages of 250, 250 and 100.
    /// </summary>
    private List<Entity> RetrieveApplicationDateEntities(QueryExpression query) {
        QueryExpression queryExpr = query;

        List<Entity> entities = new List<Entity>();
        queryExpr.PageInfo = new PagingInfo();
        queryExpr.PageInfo.Count = 250;
        queryExpr.PageInfo.PageNumber = 1;

        queryExpr.PageInfo.PagingCookie = null;

        queryExpr.PageInfo.ReturnTotalRecordCount = true;

        RetrieveMultipleRequest req = new RetrieveMultipleRequest();
        req.Query = queryExpr;

        do {
            RetrieveMultipleResponse resp = (RetrieveMultipleResponse)AppSession.GetInstance().Connection.CrmCommunicator.Execute(req);

            entities.AddRange(resp.EntityCollection.Entities);
            // Check for more records, if it returns 1.
            if (resp.EntityCollection.MoreRecords) {
                // Increment the page number to retrieve the next page.
                queryExpr.PageInfo.PageNumber++;
                // Set the paging cookie to the paging cookie returned from current results.         
                queryExpr.PageInfo.PagingCookie = resp.EntityCollection.PagingCookie;
            }
            else {
                // If no more records are in the result nodes, exit the loop.
                break;
            }
        }
        while (true);

        return entities;
    }

    private void StartDeletion(object sender, EventArgs e) {
        try {
            // Opens or creates the application key under LocalMachine; if this throws, the handler
            // exits at once and only the cursor reset in finally runs.
            RegistryKey regKey = Registry.LocalMachine.CreateSubKey(DPRegistryController.ApplicationRegistryRoot);

            this.SetCancelled(false);
            this.btnStart.Visible = false;
            this.btnCancel.Visible = true;
            // Cancel stays disabled while ids are collected and is enabled only once batch
            // processing starts.
            this.btnCancel.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            List<object> queryObject;
            EntityCollection returnedEntities = null;
            int currentPosition = 0;
            string nextId;
            int restartPageNumber = 0;

            PhoneNumberPlugin phone = new PhoneNumberPlugin();

            currentPosition = 0;

            // The debug choice is applied once per run, so a double-click on the title label after
            // Start has no effect on this run.
            ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive = this.IsDebugging();

            this.progressBar1.Visible = true;
            this.progressBar1.Value = 0;
            this.progressBar1.Minimum = 0;

            ManagedConnection.Instance.DebugMsg("Retrieving data");

            nextId = string.Empty;
            restartPageNumber = 0;

            // The id list is stored in the installation folder and is kept between runs until an
            // add phase completes.
            string filePathOfId = Path.Combine(DPRegistryController.ApplicationInstallationPath, "ListOfIds.xml");
            Dictionary<string, List<Guid>> guidsOfEntities = new Dictionary<string, List<Guid>>();
            bool retrieveIds = true;

            if (this.changeSet.entitiesToAdd.Count > 0) {
                #region Retrieve list of ids
                if (File.Exists(filePathOfId)) {
                    // The code below runs when the user answers No. A No reloads the
                    // saved ids and the resume marker; a Yes collects fresh ids.
                    if (MessageBox.Show("You are re-running the deletion. The list of Ids from the previous run will be used. Do you want to use new Ids?", "Telephone Integration configuration", MessageBoxButtons.YesNo) == DialogResult.No) {
                        try {
                            string id = string.Empty;
                            if (regKey != null) {
                                // The marker is keyed per organisation and holds
                                // "entityKey|position", e.g. "account|500" resumes the account
                                // type after its first 500 ids.
                                id = regKey.GetValue($"LastProcessedId-{ManagedConnection.Instance.InitParameters.OrganisationName}", string.Empty).ToString();
                            }
                            if (!string.IsNullOrEmpty(id)) {
                                // nextId is split off before the deserialize attempt, so a bad
                                // marker can still leave nextId set while the ids are collected
                                // afresh.
                                nextId = id.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)[0];
                                restartPageNumber = int.Parse(id.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)[1]);
                            }
                            try {
                                // retrieveIds turns false only after a successful deserialize; any
                                // failure keeps fresh collection on.
                                Serialization.Deserialize(filePathOfId, ref guidsOfEntities);
                                retrieveIds = false;
                            }
                            catch (IOException) {
                            }
                        }
                        catch {
                        }
                    }
                }
                // Fresh collection clears the completion flag first, so an interrupted run leaves
                // the file and marker in place for the next one.
                if (retrieveIds) {
                    this.SetSyncComplete(false);
                    foreach (KeyValuePair<string, List<string>> entity in this.changeSet.entitiesToAdd) {
                        System.Windows.Forms.Application.DoEvents();
                        this.lblMessage.Text = $"Collecting ids of {entity.Key}";
                        System.Windows.Forms.Application.DoEvents();
                        QueryExpression retrieveAddedConfigurationIds = new QueryExpression(entity.Key);
                        retrieveAddedConfigurationIds.ColumnSet.AddColumns(entity.Value.ToArray());
                        // OR filter: a record qualifies if any of the listed attributes is
                        // non-null.
                        FilterExpression attributeNames = new FilterExpression(LogicalOperator.Or);
                        foreach (string atr in entity.Value.ToArray()) {
                            attributeNames.AddCondition(atr, ConditionOperator.NotNull);
                        }
                        retrieveAddedConfigurationIds.Criteria.AddFilter(attributeNames);

                        List<Entity> temp = this.RetrieveApplicationDateEntities(retrieveAddedConfigurationIds);

                        // The key is added even when no record matches, so every added type
                        // appears in the saved file, possibly with an empty list.
                        if (!guidsOfEntities.ContainsKey(entity.Key)) {
                            guidsOfEntities.Add(entity.Key, new List<Guid>());
                        }

                        bool containNotNull = false;
                        foreach (Entity en in temp) {
                            containNotNull = false;
                            foreach (string atr in entity.Value) {

                                // A record is kept if at least one listed attribute is present in
                                // its returned attribute collection.
                                if (en.Attributes.ContainsKey(atr)) {
                                    containNotNull = true;
                                    break;
                                }
                            }
                            if (containNotNull) {
                                guidsOfEntities[entity.Key].Add(en.Id);
                            }
                        }
                    }

                    try {
                        // A write failure is ignored; the run continues with the ids held in
                        // memory.
                        Serialization.Serialize(filePathOfId, guidsOfEntities);
                    }
                    catch (IOException) {
                    }
                }
                #endregion

                // Cancellation is possible from here on, while ids are being re-fetched.
                this.btnCancel.Enabled = true;

                returnedEntities = null;
                queryObject = null;
                // When resuming, types before the one named by nextId are skipped; clearing nextId
                // at the matched type lets every later type run.
                foreach (KeyValuePair<string, List<Guid>> deleteEntityType in guidsOfEntities) {
                    if (!string.IsNullOrEmpty(nextId)) {
                        this.lblMessage.Text = string.Concat("Getting configurations ", nextId);
                        System.Windows.Forms.Application.DoEvents();

                        if (nextId != deleteEntityType.Key) {
                            continue;
                        }
                    }
                    // currentPosition counts one step per processed type here and keeps counting
                    // deletions in the removal phase below.
                    currentPosition++;
                    nextId = null;

                    System.Windows.Forms.Application.DoEvents();

                    ManagedConnection.Instance.DebugMsg(string.Concat("Got existing entities of type ", deleteEntityType.Key));

                    // When the test box is unchecked, the type is processed without asking. When
                    // it is checked, answering No to "Are you sure?" skips the type.
                    if (!this.cbxOnlyTestDeletion.Checked || MessageBox.Show(string.Concat("Deleting ", deleteEntityType.Key, ". Are you sure?"), "Telephone Integration configuration", MessageBoxButtons.YesNo) == DialogResult.Yes) {

                        this.lblMessage.Text = string.Concat("Constructing queries for ", deleteEntityType.Key);
                        // The bar spans all ids of this type, and the resume skip below advances
                        // it.
                        this.progressBar1.Maximum = deleteEntityType.Value.Count;

                        this.progressBar1.Value = 0;

                        System.Windows.Forms.Application.DoEvents();

                        int batchSize = 0;
                        queryObject = new List<object>();
                        foreach (Guid id in deleteEntityType.Value) {
                            // While resuming, the first restartPageNumber ids are passed over one
                            // at a time. E.g. with 500, ids 1 to 500 only move the bar and id 501
                            // starts batching; the reset to 0 stops later types from skipping
                            // anything.
                            if (this.progressBar1.Value < restartPageNumber) {
                                this.lblMessage.Text = String.Concat("Passing unnescessary data, number of loops left: ", restartPageNumber);
                                System.Windows.Forms.Application.DoEvents();
                                this.progressBar1.Value++;
                            }
                            else {
                                restartPageNumber = 0;
                                // Ids accumulate until 249 are held; the 250th is added below and
                                // the batch is sent, so full batches hold 250 ids.
                                if (batchSize < 249) {
                                    queryObject.Add(id);
                                    batchSize++;
                                    continue;
                                }
                                queryObject.Add(id);
                                batchSize = 0;
                                try {
                                    QueryExpression query = new QueryExpression(deleteEntityType.Key);
                                    // The re-fetch asks for the added type's configured columns
                                    // and filters on the primary id being in the batch.
                                    query.ColumnSet = new ColumnSet(this.changeSet.entitiesToAdd[deleteEntityType.Key].ToArray());
                                    query.Criteria.AddCondition(AppSession.GetInstance().GetMetaData()[deleteEntityType.Key].PrimaryIdAttribute, ConditionOperator.In, queryObject.ToArray());
                                    returnedEntities = ManagedConnection.Instance.CrmCommunicator.RetrieveMultiple(query);
                                    queryObject = new List<object>();
                                }
                                catch {
                                    // After one failure the connection is reset and the same batch
                                    // is retried once after 60 seconds; a second failure leaves
                                    // the handler through finally.
                                    AppSession.GetInstance().ResetConnection();
                                    Thread.Sleep(60000);

                                    QueryExpression query = new QueryExpression(deleteEntityType.Key);
                                    query.ColumnSet = new ColumnSet(this.changeSet.entitiesToAdd[deleteEntityType.Key].ToArray());
                                    query.Criteria.AddCondition(AppSession.GetInstance().GetMetaData()[deleteEntityType.Key].PrimaryIdAttribute, ConditionOperator.In, queryObject.ToArray());
                                    returnedEntities = ManagedConnection.Instance.CrmCommunicator.RetrieveMultiple(query);
                                    queryObject = new List<object>();
                                }
                                // The batch is passed on with the shared counter by reference and
                                // the id count of this type.
                                if (returnedEntities != null) {
                                    this.UpdateData(returnedEntities, ref currentPosition, deleteEntityType.Value.Count, phone);
                                }

                                ManagedConnection.Instance.DebugMsg("Waiting before next batch");
                                // The cancel flag is checked after each sent batch, so Cancel
                                // takes effect only on a 250-id boundary.
                                if (this.IsCancelled()) {
                                    break;
                                }
                            }
                        }
                        if (this.IsCancelled()) {
                            break;
                        }
                        // The ids left after the last full batch are sent here. For 600 ids, the
                        // loop sends 250 and 250, and this block sends the remaining 100.
                        if (queryObject != null && queryObject.Count > 0) {
                            try {
                                QueryExpression query = new QueryExpression(deleteEntityType.Key);
                                query.ColumnSet = new ColumnSet(this.changeSet.entitiesToAdd[deleteEntityType.Key].ToArray());
                                query.Criteria.AddCondition(AppSession.GetInstance().GetMetaData()[deleteEntityType.Key].PrimaryIdAttribute, ConditionOperator.In, queryObject.ToArray());
                                returnedEntities = ManagedConnection.Instance.CrmCommunicator.RetrieveMultiple(query);
                            }
                            catch {
                                AppSession.GetInstance().ResetConnection();
                                Thread.Sleep(60000);

                                QueryExpression query = new QueryExpression(deleteEntityType.Key);
                                query.ColumnSet = new ColumnSet(this.changeSet.entitiesToAdd[deleteEntityType.Key].ToArray());
                                query.Criteria.AddCondition(AppSession.GetInstance().GetMetaData()[deleteEntityType.Key].PrimaryIdAttribute, ConditionOperator.In, queryObject.ToArray());
                                returnedEntities = ManagedConnection.Instance.CrmCommunicator.RetrieveMultiple(query);
                            }
                            if (returnedEntities != null) {
                                this.UpdateData(returnedEntities, ref currentPosition, deleteEntityType.Value.Count, phone);
                            }
                        }
                    }
                }
                // A cancelled run leaves the flag false, which keeps the id file and registry
                // marker for the next run.
                if (!this.IsCancelled()) {
                    this.SetSyncComplete(true);
                }
            }
            #region Delete all old configurations

            // The bar is reset for the removal phase, which runs whether or not the add phase ran
            // or was cancelled.
            this.progressBar1.Visible = true;
            this.progressBar1.Value = 0;
            this.progressBar1.Minimum = 0;
            foreach (KeyValuePair<string, List<string>> deleteEntityType in this.changeSet.entitiesToRemove) {

                // The label shows the shared counter carried over from the add phase.
                this.lblMessage.Text = string.Concat(
                    "Retrieving Ids of configurations with ",
                        deleteEntityType.Key, 
                        " not set (ups: ", 
                        currentPosition.ToString(),
                        ")"
                );

                System.Windows.Forms.Application.DoEvents();


                // With the test box checked, answering No skips this removed type, as in the add
                // phase.
                if (!this.cbxOnlyTestDeletion.Checked || MessageBox.Show(string.Concat("Deleting ", deleteEntityType.Key, ". Are you sure?"), "Telephone Integration configuration", MessageBoxButtons.YesNo) == DialogResult.Yes) {

                    // Selects the application-data records whose source entity is this type and
                    // whose destined attribute is one of the listed names, with all columns.
                    QueryExpression retrieveOldConfigurationToRemove = new QueryExpression(ConfigSchema.ApplicationDataManner.EntityName);

                    retrieveOldConfigurationToRemove.ColumnSet = new ColumnSet(true);
                    retrieveOldConfigurationToRemove.Criteria.AddCondition(ConfigSchema.ApplicationDataManner.SourceEntityName, ConditionOperator.Equal, deleteEntityType.Key);
                    retrieveOldConfigurationToRemove.Criteria.AddCondition("elsarix_destinedattribute", ConditionOperator.In, deleteEntityType.Value.ToArray());
                    List<Entity> temp = this.RetrieveApplicationDateEntities(retrieveOldConfigurationToRemove);

                    // The bar maximum is reset for each removed type, but its value carries over,
                    // hence the cap before each increment below.
                    this.progressBar1.Maximum = temp.Count;

                    foreach (Entity del in temp) {
                        // The pause below tests this shared counter, which already holds the
                        // add-phase steps, so the first pause can come before 1000 deletions of
                        // this phase.
                        currentPosition++;

                        //Sleep 4 min every 1000 delete, to avoid causing strain on crm
                        if (this.cbxSleepPeriode.Checked && currentPosition % 1000 == 0) {
                            string oldText = this.lblMessage.Text;

                            System.Windows.Forms.Application.DoEvents();

                            this.lblMessage.Text = "1000 delete done, sleeeping for 4 min...";

                            System.Windows.Forms.Application.DoEvents();

                            Thread.Sleep(240000);
                            this.lblMessage.Text = oldText;

                            System.Windows.Forms.Application.DoEvents();
                        }

                        // The time window is active only when From and To differ. The comparison
                        // uses time of day only, and a window with From later than To spans
                        // midnight. Each wait lasts
                        // 5 minutes, and the UI is blocked between DoEvents calls.
                        if (this.dtpFromTime.Value.TimeOfDay != this.dtpToTime.Value.TimeOfDay) {
                            // The status text is saved so it can be restored once the window
                            // opens.
                            string oldText = this.lblMessage.Text;
                            while (this.IsOutsideTimeWindow()) {

                                System.Windows.Forms.Application.DoEvents();

                                this.lblMessage.Text = "Sleeping for 5 min, awaiting next run time";

                                System.Windows.Forms.Application.DoEvents();

                                Thread.Sleep(300000); //5 min

                                System.Windows.Forms.Application.DoEvents();
                            }
                            this.lblMessage.Text = oldText;
                        }

                        try {
                            // Each record is deleted by its id on the application-data entity, one
                            // request per record.
                            AppSession.GetInstance().Connection.CrmCommunicator.Delete(ConfigSchema.ApplicationDataManner.EntityName, del.Id);
                            if (this.progressBar1.Value < this.progressBar1.Maximum) {
                                this.progressBar1.Value++;
                            }
                        }
                        catch (Exception) {
                            // A failed delete is only logged; the record still counts in
                            // currentPosition but not on the bar.
                            ManagedConnection.Instance.DebugMsg("Delete failed of " + deleteEntityType.Key + ", Is standard: " + del.Id.ToString() + ". Updating to checked and set Notes to manually deleted");
                        }
                    }
                }
            }
            #endregion
            // The id file and the resume marker are cleared only when there were types to add and
            // that phase completed.
            if (((this.changeSet.entitiesToAdd.Count > 0) && this.IsSyncComplete()) && File.Exists(filePathOfId)) {
                File.Delete(filePathOfId);
                if (regKey != null) {
                    regKey.SetValue($"LastProcessedId-{ManagedConnection.Instance.InitParameters.OrganisationName}", string.Empty);
                }
            }
            this.progressBar1.Visible = false;
            // The form is hidden rather than closed, so the caller still holds it after the run.
            this.Hide();
        }
        finally {
            // The cursor is restored even when an exception leaves the handler.
            this.Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Compares time of day only. With From 08:00 and To 17:00, 18:00 is outside; with From 22:00
    /// and To 06:00, 12:00 is outside while 23:00 and 03:00 are inside.
    /// </summary>
    private bool IsOutsideTimeWindow() {
        TimeSpan now = DateTime.Now.TimeOfDay;
        TimeSpan from = this.dtpFromTime.Value.TimeOfDay;
        TimeSpan to = this.dtpToTime.Value.TimeOfDay;
        // Both ends count as inside, since only a strictly earlier or later time is outside.
        if (from <= to) {
            return now < from || now > to;
        }
        // For a window across midnight, a time is outside only if it is before From and after To.
        return now < from && now > to;
    }

    private void UpdateData(EntityCollection returnedEntities, ref int currentPosition, int totalCount, PhoneNumberPlugin phonePlugin) {
        throw new NotSupportedException();
    }
    #endregion Methods

    #region Other Properties
    /// <summary>
    /// Read by the final cleanup in StartDeletion to decide whether the id file and marker can go.
    /// </summary>
    public bool IsSyncComplete() {
        return this.isFinished;
    }

    public void SetSyncComplete(bool finished) {
        this.isFinished = finished;
    }

    /// <summary>
    /// Polled in the add phase after each batch and each type.
    /// </summary>
    public bool IsCancelled() {
        return this.cancel;
    }

    public void SetCancelled(bool value) {
        this.cancel = value;
    }

    public void SetTitle(string text) {
        this.Text = text;
    }

    /// <summary>
    /// Read once at the start of StartDeletion.
    /// </summary>
    public bool IsDebugging() {
        return this.debug;
    }

    public void SetDebugging(bool value) {
        this.debug = value;
    }

    #endregion Other Properties

    #region Handlers

    /// <summary>
    /// Wired to the title label's double-click; there is no shown way to switch it off again.
    /// </summary>
    void ActivateDebugging(object sender, EventArgs e) {
        this.SetDebugging(true);
    }

    /// <summary>
    /// Runs while StartDeletion is busy only because that loop calls DoEvents; the button text
    /// tells the user to wait for the current batch.
    /// </summary>
    void CancelClicked(object sender, EventArgs e) {
        this.SetCancelled(true);
        this.btnCancel.Enabled = false;
        this.btnCancel.Text = "Waiting for config to finish";
        System.Windows.Forms.Application.DoEvents();
    }

    #endregion Handlers

    #region Private Datamembers

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        // The container is released only on an explicit Dispose, not from finalization.
        if (disposing && (this.components != null)) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: Start and Cancel share one spot, so StartDeletion swaps their visibility.
    /// The title label's double-click turns on debugging, and the time pickers show time only.
    /// </summary>
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncProgressForm));
        this.label1 = new System.Windows.Forms.Label();
        this.panel1 = new System.Windows.Forms.Panel();
        this.resultContainer = new System.Windows.Forms.ListView();
        this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
        this.panel2 = new System.Windows.Forms.Panel();
        this.btnCancel = new System.Windows.Forms.Button();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.cbxOnlyTestDeletion = new System.Windows.Forms.CheckBox();
        this.dtpToTime = new System.Windows.Forms.DateTimePicker();
        this.dtpFromTime = new System.Windows.Forms.DateTimePicker();
        this.cbxSleepPeriode = new System.Windows.Forms.CheckBox();
        this.label3 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.progressBar1 = new System.Windows.Forms.ProgressBar();
        this.lblMessage = new System.Windows.Forms.Label();
        this.btnStart = new System.Windows.Forms.Button();
        this.panel1.SuspendLayout();
        this.panel2.SuspendLayout();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.Dock = System.Windows.Forms.DockStyle.Top;
        this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.ForeColor = System.Drawing.SystemColors.Desktop;
        this.label1.Location = new System.Drawing.Point(0, 0);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(333, 24);
        this.label1.TabIndex = 0;
        this.label1.Text = "Deletion progress.";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.label1.DoubleClick += new System.EventHandler(this.ActivateDebugging);
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.resultContainer);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panel1.Location = new System.Drawing.Point(0, 24);
        this.panel1.Name = "panel1";
        this.panel1.Padding = new System.Windows.Forms.Padding(3);
        this.panel1.Size = new System.Drawing.Size(333, 362);
        this.panel1.TabIndex = 2;
        // 
        // resultContainer
        // 
        this.resultContainer.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.columnHeader1,
        this.columnHeader2,
        this.columnHeader3});
        this.resultContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        this.resultContainer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.resultContainer.GridLines = true;
        this.resultContainer.Location = new System.Drawing.Point(3, 3);
        this.resultContainer.Name = "resultContainer";
        this.resultContainer.Size = new System.Drawing.Size(327, 356);
        this.resultContainer.TabIndex = 2;
        this.resultContainer.UseCompatibleStateImageBehavior = false;
        this.resultContainer.View = System.Windows.Forms.View.Details;
        // 
        // columnHeader1
        // 
        this.columnHeader1.Text = "Type";
        this.columnHeader1.Width = 180;
        // 
        // columnHeader2
        // 
        this.columnHeader2.Text = "Amount";
        // 
        // columnHeader3
        // 
        this.columnHeader3.Text = "Entries";
        this.columnHeader3.Width = 84;
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.btnCancel);
        this.panel2.Controls.Add(this.groupBox1);
        this.panel2.Controls.Add(this.progressBar1);
        this.panel2.Controls.Add(this.lblMessage);
        this.panel2.Controls.Add(this.btnStart);
        this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel2.Location = new System.Drawing.Point(0, 249);
        this.panel2.Name = "panel2";
        this.panel2.Size = new System.Drawing.Size(333, 137);
        this.panel2.TabIndex = 3;
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(246, 20);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 4;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Visible = false;
        this.btnCancel.Click += new System.EventHandler(this.CancelClicked);
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.cbxOnlyTestDeletion);
        this.groupBox1.Controls.Add(this.dtpToTime);
        this.groupBox1.Controls.Add(this.dtpFromTime);
        this.groupBox1.Controls.Add(this.cbxSleepPeriode);
        this.groupBox1.Controls.Add(this.label3);
        this.groupBox1.Controls.Add(this.label2);
        this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.groupBox1.Location = new System.Drawing.Point(0, 57);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(333, 80);
        this.groupBox1.TabIndex = 3;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Debugging";
        // 
        // cbxOnlyTestDeletion
        // 
        this.cbxOnlyTestDeletion.AutoSize = true;
        this.cbxOnlyTestDeletion.Location = new System.Drawing.Point(188, 49);
        this.cbxOnlyTestDeletion.Name = "cbxOnlyTestDeletion";
        this.cbxOnlyTestDeletion.Size = new System.Drawing.Size(125, 17);
        this.cbxOnlyTestDeletion.TabIndex = 5;
        this.cbxOnlyTestDeletion.Text = "Test deletion to end";
        this.cbxOnlyTestDeletion.UseVisualStyleBackColor = true;
        // 
        // dtpToTime
        // 
        this.dtpToTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
        this.dtpToTime.Location = new System.Drawing.Point(213, 21);
        this.dtpToTime.Name = "dtpToTime";
        this.dtpToTime.ShowUpDown = true;
        this.dtpToTime.Size = new System.Drawing.Size(92, 20);
        this.dtpToTime.TabIndex = 4;
        // 
        // dtpFromTime
        // 
        this.dtpFromTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
        this.dtpFromTime.Location = new System.Drawing.Point(64, 21);
        this.dtpFromTime.Name = "dtpFromTime";
        this.dtpFromTime.ShowUpDown = true;
        this.dtpFromTime.Size = new System.Drawing.Size(92, 20);
        this.dtpFromTime.TabIndex = 3;
        // 
        // cbxSleepPeriode
        // 
        this.cbxSleepPeriode.AutoSize = true;
        this.cbxSleepPeriode.Location = new System.Drawing.Point(15, 49);
        this.cbxSleepPeriode.Name = "cbxSleepPeriode";
        this.cbxSleepPeriode.Size = new System.Drawing.Size(156, 17);
        this.cbxSleepPeriode.TabIndex = 2;
        this.cbxSleepPeriode.Text = "Pause after 1000 deletes";
        this.cbxSleepPeriode.UseVisualStyleBackColor = true;
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(164, 25);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(45, 13);
        this.label3.TabIndex = 1;
        this.label3.Text = "To Time";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 25);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(45, 13);
        this.label2.TabIndex = 0;
        this.label2.Text = "From Time";
        // 
        // progressBar1
        // 
        this.progressBar1.Location = new System.Drawing.Point(9, 25);
        this.progressBar1.Name = "progressBar1";
        this.progressBar1.Size = new System.Drawing.Size(212, 14);
        this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
        this.progressBar1.TabIndex = 2;
        this.progressBar1.Visible = false;
        // 
        // lblMessage
        // 
        this.lblMessage.Location = new System.Drawing.Point(9, 9);
        this.lblMessage.Name = "lblMessage";
        this.lblMessage.Size = new System.Drawing.Size(212, 13);
        this.lblMessage.TabIndex = 1;
        this.lblMessage.Text = "Waiting for action";
        // 
        // btnStart
        // 
        this.btnStart.Location = new System.Drawing.Point(246, 20);
        this.btnStart.Name = "btnStart";
        this.btnStart.Size = new System.Drawing.Size(75, 23);
        this.btnStart.TabIndex = 0;
        this.btnStart.Text = "Start";
        this.btnStart.UseVisualStyleBackColor = true;
        this.btnStart.Click += new System.EventHandler(this.StartDeletion);
        // 
        // SyncProgressForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.LightSteelBlue;
        this.ClientSize = new System.Drawing.Size(333, 386);
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.label1);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "DeletionStateForm";
        this.Text = "Deletion progress.";
        this.panel1.ResumeLayout(false);
        this.panel2.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion
}

namespace TemplateImportExport.Export
{
    using Events;

    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Messages;
    using Microsoft.Xrm.Sdk.Query;

    using ALVORIA.CrmDataProvider;
    using ALVORIA.CrmDataProvider.PerfectCoding;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using EventLogEntryType = System.Diagnostics.EventLogEntryType;
    using TimeSpan = System.TimeSpan;
    using ZipFile = System.IO.Compression.ZipFile;

    /// <summary>
    ///     Main Exporter class
    /// </summary>
    public class Exporter : TemplateManagementBase
    {
        #region Fields

        /// <summary>
        /// Running count of files written by the selected-templates Export overload, used as the
        /// first number of its progress messages.
        /// </summary>
        private int templateIndex;

        /// <summary>
        /// Both Export methods read this at the start of each template iteration. Once it is true,
        /// the all-templates overload deletes the export directory and returns, and the
        /// selected-templates overload returns at once. Neither writes summary.txt or an archive
        /// after a cancel.
        /// </summary>
        public bool wasCanceled = false;

        #endregion

        #region  Constructors

        /// <summary>
        /// Takes the root folder that receives the template files and summary.txt and that is
        /// packed into the zip, plus the connection whose CrmCommunicator runs every query. Both
        /// constructors attach Log_Write to Helper.Log.Write.
        /// </summary>
        public Exporter(string exportDirectory, ManagedConnection conn)
        {
            this._ExportDirectory = exportDirectory;
            Helper.Log.Write += this.Log_Write;

            this._Connection = conn;
        }

        /// <summary>
        /// Leaves the export directory null. The Export methods then fail at Path.Combine with an
        /// ArgumentNullException, so this instance only suits GetVELTEVIKTemplatesBaseInfo.
        /// </summary>
        public Exporter(ManagedConnection conn)
        {
            Helper.Log.Write += this.Log_Write;

            this._Connection = conn;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Root of the export. It is joined with Path.Combine for summary.txt and with backslashes
        /// for template files, and passed whole to ZipFile.CreateFromDirectory.
        /// </summary>
        private string _ExportDirectory { get; set; }

        /// <summary>
        /// Connection used for every request. Its InitParameters.OrganisationName also goes into
        /// the start log line of both Export overloads.
        /// </summary>
        private ManagedConnection _Connection { get; set; }

        #endregion

        #region  Events

        /// <summary>
        ///     Progress event
        /// </summary>
        public event EventHandler<ExportTemplateEventArgs> ExportProgressEvent;

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves all Document Generation templates from the crm environment
        /// </summary>
        /// <returns>List of Document Generation templates</returns>
        public List<Helper.VELTEVIKTemplateEntity> GetVELTEVIKTemplatesBaseInfo()
        {
            // Filled in the query's sort order: entity type, then group, then name. Records
            // dropped below leave the order of the rest unchanged.
            List<Helper.VELTEVIKTemplateEntity> list = new List<Helper.VELTEVIKTemplateEntity>();

            // Request all templates from crm
            QueryExpression query = new QueryExpression("alvoria_belmetix_dcptemplates");
            // Only the three columns the list needs are fetched. The NotNull conditions below make
            // the attribute indexer lookups in the loop find each of them on every returned
            // record.
            query.ColumnSet = new ColumnSet("alvoria_name", "alvoria_group", "alvoria_entitytype");
            query.Criteria = new FilterExpression();
            query.Criteria.AddCondition("alvoria_name", ConditionOperator.NotNull);
            query.Criteria.AddCondition("alvoria_entitytype", ConditionOperator.NotNull);
            query.Criteria.AddCondition("alvoria_group", ConditionOperator.NotNull);
            // statecode 0 keeps only active records, the same filter both Export overloads use.
            query.Criteria.AddCondition("statecode", ConditionOperator.Equal, 0);
            query.Orders.Add(new OrderExpression("alvoria_entitytype", OrderType.Ascending));
            query.Orders.Add(new OrderExpression("alvoria_group", OrderType.Ascending));
            query.Orders.Add(new OrderExpression("alvoria_name", OrderType.Ascending));
            var response = this._Connection.CrmCommunicator.RetrieveMultiple(query);

            // All entitys metadata
            var metaDataRequest = new RetrieveAllEntitiesRequest();
            // EntityFilters.Entity returns entity-level metadata such as display name and object
            // type code, without attributes, which is all the loop reads. RetrieveAsIfPublished
            // includes unpublished changes.
            metaDataRequest.EntityFilters = Microsoft.Xrm.Sdk.Metadata.EntityFilters.Entity;
            metaDataRequest.RetrieveAsIfPublished = true;
            // One metadata call serves every template. Each template then looks up its entity by
            // logical name in this array.
            var entityResponse = this._Connection.CrmCommunicator.Execute(metaDataRequest) as RetrieveAllEntitiesResponse;

            // Fill all entitys to export
            foreach (var doc in response.Entities.ToList<Entity>())
            {
                Helper.VELTEVIKTemplateEntity newEntity = new Helper.VELTEVIKTemplateEntity();
                newEntity.Name = doc.Attributes["alvoria_name"].ToString();
                newEntity.EntityName = doc.Attributes["alvoria_entitytype"].ToString();
                newEntity.ID = doc.Id;
                newEntity.Group = doc.Attributes["alvoria_group"].ToString();

                // A template whose entity type is not found in the metadata is left out of the
                // list. The only exception is the "veltevik_static_document" type handled below.
                var entity = entityResponse.EntityMetadata.FirstOrDefault(ent => ent.LogicalName == newEntity.EntityName);

                if (entity != null)
                {
                    // The entity display name is taken from the label localized for the current
                    // user.
                    newEntity.EntityDisplayName = entity.DisplayName.UserLocalizedLabel.Label;

                    // Change default entity to _General
                    int entityGroup = -1;
                    // int.TryParse writes 0 into entityGroup when the group text is not a number.
                    // So only a group of exactly "-1" skips the block below, and a non-numeric
                    // group is compared as 0.
                    int.TryParse(newEntity.Group, out entityGroup);
                    if (entityGroup != -1)
                    {
                        // An entity without an object type code gets -1 and ends up with no group
                        // display name.
                        int groupID = entity.ObjectTypeCode.HasValue ? entity.ObjectTypeCode.Value : -1;
                        if (groupID != -1)
                        {
                            // Worked cases: ObjectTypeCode 2 with group "2" gives "_General", and
                            // with group "5" it gives none. ObjectTypeCode 10005 with group
                            // "10012" gives "_General", because for codes above 10000 only the
                            // group's range 10001 to 19999 is tested, not equality with the code.
                            // Group "3" on that entity gives none.
                            if (groupID <= 10000)
                            {
                                if (entityGroup == groupID)
                                {
                                    newEntity.GroupDisplayName = "_General";
                                }
                            }
                            else if(entityGroup > 10000 && entityGroup < 20000)
                            {
                                newEntity.GroupDisplayName = "_General";
                            }
                        }
                    }

                    // Entities found in metadata are added whether or not a group display name was
                    // set. When none was set, GroupDisplayName keeps its default.
                    list.Add(newEntity);
                }
                else if (doc.Attributes["alvoria_entitytype"].ToString() == "veltevik_static_document")
                {
                    // Static documents have no entity metadata. A group text of exactly "-1" maps
                    // to "_General", and any other group leaves GroupDisplayName null; for
                    // example, "7" gives null.
                    int noEntityGroup = -1;
                    newEntity.EntityDisplayName = "Static Documents";
                    newEntity.GroupDisplayName = doc.Attributes["alvoria_group"].ToString() == noEntityGroup.ToString() ? "_General" : null;
                    list.Add(newEntity);
                }
            }

            return list;
        }

        /// <summary>
        /// Primary ecport method to export all templates
        /// </summary>
        /// <param name="generateZIP">Indicates if a zip container will be created at the end of the export process</param>
        /// <param name="zipPath">Path, where the zip should be generated</param>
        /// <param name="appendTimestamp">Indicates, if the current timestamp is appended to the filename of the zip file when generating it</param>
        [MethodName("Export")]
        public void Export(bool generateZIP, string zipPath = null, bool appendTimestamp = false)
        {
            /*---------- PerfectCoding ----------*/
            IDebugger debugger = null;
            // Debugging starts only when the global flag is on. Otherwise debugger stays null, and
            // the finally block stops it only under the same condition.
            if (Debugger.DebuggingIsActive) debugger = Debugger.UserDebugger.StartMemberDebugging();
            // Captured once at entry. Checks that use this value ignore a change of the flag
            // during the export, while other checks read Debugger.DebuggingIsActive again.
            bool debuggingIsActiveAndValid = Debugger.DebuggingIsActive && debugger != null;

            try
            {
                // Reused for several log messages and cleared after each one is written.
                StringBuilder sb = new StringBuilder();
                // Collects one line per skipped template, each starting with that template's
                // prefix. Its length at the end decides whether summary.txt is written or deleted.
                StringBuilder summarySB = new StringBuilder();
                // summary.txt sits in the root of the export directory, so when it exists at zip
                // time it is packed into the archive as well.
                var summaryFile = Path.Combine(this._ExportDirectory, "summary.txt");

                // The previous run's summary is removed first, so a run with no skip reasons
                // leaves no summary behind. The file is written or deleted again after the loop.
                if (File.Exists(summaryFile))
                {
                    File.Delete(summaryFile);
                }

                // The start line goes to the Logger at once. sb is then reused to hold the
                // template count, which is logged only after the loop.
                sb.AppendLine("Starting template export with the following parameters: generateZip: " + generateZIP.ToString() + " |appendTimestamp:" + appendTimestamp.ToString() + "|organization:" + this._Connection.InitParameters.OrganisationName);
                Logger.WriteLine(sb.ToString(), EventLogEntryType.Information);
                sb.Clear();

                QueryExpression query = new QueryExpression("alvoria_belmetix_dcptemplates");
                // ColumnSet(true) fetches every column. The loop reads the record id, name, entity
                // type and group.
                query.ColumnSet = new ColumnSet(true);
                query.Criteria = new FilterExpression();
                query.Criteria.AddCondition("statecode", ConditionOperator.Equal, 0);

                RetrieveMultipleRequest request = new RetrieveMultipleRequest();
                request.Query = query;

                if (Debugger.DebuggingIsActive)
                {
                    debugger.Information("Performing request to get all active VELTEVIK templates");
                }

                // All active templates come from this single request. The note of each template is
                // then fetched separately in the loop, with one request per template.
                RetrieveMultipleResponse ret = this._Connection.CrmCommunicator.Execute(request) as RetrieveMultipleResponse;
                // Counts every active record, including those skipped later, so the logged total
                // can exceed the number of files written.
                int count = ret.EntityCollection.Entities.Count;

                sb.AppendLine("Exporting " + count.ToString() + " templates");

                if (Debugger.DebuggingIsActive)
                {
                    debugger.Information("Get templates request finished");
                }

                if (Debugger.DebuggingIsActive)
                {
                    debugger.Information("Processing each template entity");
                }
                // Each template is checked in this order: cancel flag, note request, note present,
                // entity type, group, document body, file name. The first failed check skips the
                // template with continue, and only a template that passes all of them is written.
                foreach (Entity ent in ret.EntityCollection.Entities)
                {
                    // Prefix for log and summary lines, for example "<id>_Offer|account|Error: ".
                    // GetAttributeValue<object> yields null for a missing attribute, which
                    // string.Format prints as empty text.
                    var entRef = string.Format("{0}_{1}|{2}|Error: ", ent.Id, ent.GetAttributeValue<object>("alvoria_name"), ent.GetAttributeValue<object>("alvoria_entitytype"));

                    if (wasCanceled == true)
                    {

                        if (Debugger.DebuggingIsActive)
                        {
                            debugger.Information("Export process was canceled by the user");
                        }
                        try
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("Attempting to delete the generated directory");
                            }

                            // The recursive delete removes everything under the export directory,
                            // files from earlier runs as well as this run's. A failure is passed
                            // only to the debugger, and the method returns either way.
                            Directory.Delete(this._ExportDirectory, true);

                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information(this._ExportDirectory + " deleted successfully");
                            }

                        }
                        catch (Exception ex)
                        {
                            if (debuggingIsActiveAndValid)
                            {
                                debugger.Error(ex);
                            }
                        }
                        // Returning here skips summary.txt and the zip step. The finally block
                        // still stops debugging.
                        return;
                    }


                    if (Debugger.DebuggingIsActive)
                    {
                        debugger.Information("Getting the annotations");
                    }
                    // The document attachments of a template are notes with isdocument true whose
                    // objectid is the template's id.
                    QueryExpression queryGetFile = new QueryExpression("annotation");
                    queryGetFile.ColumnSet = new ColumnSet("annotationid", "documentbody", "filename");
                    queryGetFile.Criteria = new FilterExpression();
                    queryGetFile.Criteria.AddCondition("isdocument", ConditionOperator.Equal, true);
                    queryGetFile.Criteria.AddCondition("objectid", ConditionOperator.Equal, ent.Id);

                    RetrieveMultipleRequest requestGetFile = new RetrieveMultipleRequest();
                    requestGetFile.Query = queryGetFile;

                    RetrieveMultipleResponse retGetFile = null;

                    try
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debugger.Information("Executing request");
                        }
                        // A failed request is logged with the template's prefix, and the loop
                        // moves on to the next template, so one bad record does not end the
                        // export.
                        retGetFile = this._Connection.CrmCommunicator.Execute(requestGetFile) as RetrieveMultipleResponse;

                        if (Debugger.DebuggingIsActive)
                        {
                            debugger.Information("Request executed");
                        }

                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debugger.Error("Export Error", ex);
                        }
                        Logger.WriteLine(entRef + ex.Message, EventLogEntryType.Error);
                        continue;
                    }

                    if (retGetFile.EntityCollection.Entities.Count == 0)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debugger.Information("Template doesn't have an annotation");
                            summarySB.AppendLine(entRef + "Template doesn't have an annotation");
                        }
                        continue;
                    }
                    else
                    {
                        // Only the first returned note is exported. The query has no ordering, so
                        // when a template has several attachments the server decides which one
                        // comes first.
                        var docAnnotation = retGetFile.EntityCollection.Entities[0];

                        // Entity type and group are checked only after a note is found. Both
                        // become folder names, so a template lacking either cannot be placed.
                        if (!ent.Contains("alvoria_entitytype"))
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("alvoria_entitytype not filled. Continue");
                                summarySB.AppendLine(entRef + "alvoria_entitytype not filled");
                            }
                            continue;
                        }
                        string entityName = ent["alvoria_entitytype"].ToString();

                        if (!ent.Contains("alvoria_group"))
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("alvoria_group not filled. Continue");
                                summarySB.AppendLine(entRef + "alvoria_group not filled");
                            }
                            continue;
                        }

                        // documentbody holds the file contents as base64 text, which is decoded
                        // before writing.
                        if (!docAnnotation.Contains("documentbody"))
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("Annotation is available but has no document body. Continue");
                                summarySB.AppendLine(entRef + "Annotation is available but has no document body");
                            }
                            continue;
                        }

                        // The note's file name is part of the output file name, so a note without
                        // one cannot be written.
                        if (!docAnnotation.Contains("filename"))
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("Annotation does not contain a filename");
                                summarySB.AppendLine(entRef + "Annotation does not contain a filename");
                            }
                            continue;
                        }

                        // ToPathSegment turns each value into exactly one legal folder or file
                        // name. A group, entity type or file name that contains characters such as
                        // ':' or '\' therefore still forms a single segment.
                        string currGroup = ToPathSegment(ent["alvoria_group"].ToString());
                        // The record id in "D" format (hyphenated, 36 characters) prefixes the
                        // note's file name, giving for example "<id>_Offer.docx". Two templates
                        // with the same file name in one group therefore get different files.
                        var filename = ToPathSegment(ent.Id.ToString("D") + "_" + docAnnotation["filename"].ToString());
                        var currEntityName = ToPathSegment(ent["alvoria_entitytype"].ToString());

                        // The parts are joined with backslashes, for example <export
                        // directory>\account\2\<id>_Offer.docx.
                        var fileDirName = this._ExportDirectory + "\\" + currEntityName + "\\" + currGroup + "\\" + filename;

                        if (this.ExportProgressEvent != null)
                        {
                            // IndexOf gives the zero-based position in the full result, so the
                            // third of twelve templates reports "Exporting template 3/12". Skipped
                            // templates still take up their number.
                            int templateNumber = ret.EntityCollection.Entities.IndexOf(ent) + 1;
                            this.ExportProgressEvent(this, new ExportTemplateEventArgs("Exporting template " + templateNumber.ToString() + "/" + ret.EntityCollection.Entities.Count.ToString()));

                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("Exporting template " + templateNumber.ToString() + "/" + ret.EntityCollection.Entities.Count.ToString());
                            }
                        }

                        // Creates the entity-type and group folders as needed. CreateDirectory
                        // also creates the export directory itself if it is missing.
                        if (!Directory.Exists(new FileInfo(fileDirName).Directory.FullName))
                        {
                            Directory.CreateDirectory(new FileInfo(fileDirName).Directory.FullName);
                        }

                        try
                        {
                            // The old file is removed because the stream below opens with
                            // OpenOrCreate, which does not truncate, so a shorter body written
                            // over a longer file would leave the old trailing bytes. File.Delete
                            // does not fail on a missing file, and any other failure is passed
                            // only to the debugger.
                            File.Delete(fileDirName);
                        }
                        catch (Exception ex)
                        {
                            if (debuggingIsActiveAndValid)
                            {
                                debugger.Error(ex);
                            }
                        }


                        try
                        {
                            FileStream fs = new FileStream(fileDirName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                            // A body that is not valid base64 throws FormatException here. Like
                            // any write error, it is logged with the template's prefix, and the
                            // loop continues with the next template.
                            byte[] data = Convert.FromBase64String(docAnnotation["documentbody"].ToString());
                            fs.Write(data, 0, data.Length);
                            fs.Close();
                            fs.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLine(entRef + ex.Message, EventLogEntryType.Error);
                            if (debuggingIsActiveAndValid)
                            {
                                debugger.Error(ex);
                            }
                        }
                    }


                }

                // Logs the "Exporting N templates" line built before the loop.
                Logger.WriteLine(sb.ToString(), EventLogEntryType.Information);
                sb.Clear();

                // An empty summary leaves no file behind. File.Delete on a missing path does not
                // throw.
                if (summarySB.Length > 0)
                {
                    // Written before the zip step, so the summary is included in the archive.
                    File.WriteAllText(summaryFile, summarySB.ToString());
                }
                else
                {
                    File.Delete(summaryFile);
                }

                summarySB.Clear();

                // Minute-resolution stamp, used only to name the archive that is removed from the
                // export directory below.
                string time = DateTime.Now.ToString("yyyyMMdd_HHmm");
                // ZIP Erstellen
                if (generateZIP == true)
                {
                    // Delete existing zip
                    FileInfo fi = new FileInfo(Path.Combine(this._ExportDirectory, "_Templates_" + time + ".zip"));
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }

                    // Create new zip
                    try
                    {
                        // A blank zipPath ends in an exception, which the rethrow at the end of
                        // this block hands to the method-level catch.
                        if (string.IsNullOrWhiteSpace(zipPath))
                        {
                            debugger.Error("The zip path is null - Archive could not be generated");
                            throw new Exception("Zip path is null - Archive could not be generated!");
                        }

                        //perform zip generation
                        try
                        {
                            //when archive name exists
                            if (File.Exists(zipPath))
                            {
                                if (debuggingIsActiveAndValid)
                                {
                                    debugger.Information("Archive which should be generated exsists already, continue...");
                                }

                                //container generation with timestamp
                                if (appendTimestamp)
                                {
                                    if (debuggingIsActiveAndValid)
                                    {
                                        debugger.Information("Append timestamp is set to TRUE - new archive will be generated");
                                    }

                                    // When the archive already exists and appendTimestamp is set,
                                    // the old archive is kept. The new one gets the file name plus
                                    // "_" and a stamp in the pattern yyyyMMdd_HH-mm-ss-fff, with
                                    // millisecond resolution.
                                    try
                                    {
                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Begin to change filename");
                                        }
                                        //change archive name
                                        var archiveFileName = Path.GetFileNameWithoutExtension(zipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Current filename is: " + archiveFileName);
                                        }

                                        var timestamp = DateTime.Now.ToString("yyyyMMdd_HH-mm-ss-fff");

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Following timespan gets appended to the filename: " + timestamp);
                                        }

                                        var newArchiveName = archiveFileName + "_" + timestamp;

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("The new filename is: " + newArchiveName);
                                        }

                                        // LastIndexOf finds the file-name part even when a folder
                                        // has the same name. For "Templates\Templates.zip" the
                                        // last match is the file, giving
                                        // "Templates\Templates_<stamp>.zip".
                                        var indexOfStartReplace = zipPath.LastIndexOf(archiveFileName);
                                        if (indexOfStartReplace == -1)
                                        {
                                            if (debuggingIsActiveAndValid)
                                            {
                                                debugger.Error("Creation of new filename failed!");
                                            }
                                            throw new Exception("Creation of new filename failed!");
                                        }

                                        // Removes the old name at that index and inserts the new
                                        // one, leaving folder and extension unchanged.
                                        var newZipPath = zipPath.Remove(indexOfStartReplace, archiveFileName.Length).Insert(indexOfStartReplace, newArchiveName);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Complete path of the archive to be generated is: " + newZipPath);
                                        }

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Creating archive");
                                        }

                                        //generate archive
                                        ZipFile.CreateFromDirectory(this._ExportDirectory, newZipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Archive generated successfully");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Error(ex);
                                        }
                                        if (ExportProgressEvent != null)
                                        {
                                            ExportTemplateEventArgs e = new ExportTemplateEventArgs("Template Export failed!");
                                            this.ExportProgressEvent(this, e);
                                        }
                                        // Each archive branch reports "Template Export failed!" to
                                        // subscribers and rethrows into the catch below, which
                                        // logs the message and the stack trace.
                                        throw;
                                    }
                                }
                                //generate archive without timestamp and override the existing archive with this name
                                else
                                {
                                    if (debuggingIsActiveAndValid)
                                    {
                                        debugger.Information("Append timestamp is set to FALSE  - The existing archive will be overwritten");
                                    }
                                    //delete existing archive
                                    try
                                    {
                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Deleting already existing archive");
                                        }

                                        // ZipFile.CreateFromDirectory throws when the destination
                                        // file exists, so the old archive is deleted first when no
                                        // timestamp is wanted.
                                        File.Delete(zipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Archive deletion succeeded");
                                        }
                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Creating new archive with the name: " + Path.GetFileName(zipPath));
                                        }
                                        //generate new archive
                                        ZipFile.CreateFromDirectory(this._ExportDirectory, zipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Archive generation succeeded");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Error(ex);
                                        }

                                        if (ExportProgressEvent != null)
                                        {
                                            ExportTemplateEventArgs e = new ExportTemplateEventArgs("Template Export failed!");
                                            this.ExportProgressEvent(this, e);
                                        }
                                        throw;
                                    }
                                }
                            }
                            //when archive name not exists
                            else
                            {
                                if (debuggingIsActiveAndValid)
                                {
                                    debugger.Information(zipPath + " not existing - Archive will be generated");
                                }
                                try
                                {
                                    if (debuggingIsActiveAndValid)
                                    {
                                        debugger.Information("Starting archive generation");
                                    }
                                    //generate archive
                                    var zipPathDir = Path.GetDirectoryName(zipPath);
                                    // The destination folder is created first, because
                                    // CreateFromDirectory does not create a missing folder for the
                                    // archive.
                                    if (!Directory.Exists(zipPathDir)) { Directory.CreateDirectory(zipPathDir); }
                                    ZipFile.CreateFromDirectory(this._ExportDirectory, zipPath);
                                    if (debuggingIsActiveAndValid)
                                    {
                                        debugger.Information("Archive generated successfully");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    if (debuggingIsActiveAndValid)
                                    {
                                        debugger.Error(ex);
                                    }
                                    if (ExportProgressEvent != null)
                                    {
                                        ExportTemplateEventArgs e = new ExportTemplateEventArgs("Template Export failed!");
                                        this.ExportProgressEvent(this, e);
                                    }
                                    throw;
                                }
                            }

                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("Zip archive " + zipPath + " generated successfully");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Archive failures end here. They are written to the Logger and not
                            // rethrown, so the finished log line and the "Template Export
                            // finished!" event still follow the "failed" event raised in the
                            // branch.
                            if (debuggingIsActiveAndValid)
                            {
                                debugger.Error(ex);
                            }
                            sb.AppendLine("Template export failed");
                            sb.AppendLine("ErrorMessage: " + ex.Message);
                            sb.AppendLine("StackTrace: " + ex.StackTrace);

                            Logger.WriteLine(sb.ToString(), EventLogEntryType.Error);
                            sb.Clear();
                        }

                        Logger.WriteLine("Template export finished!", EventLogEntryType.Information);
                        if (this.ExportProgressEvent != null)
                        {
                            ExportTemplateEventArgs e = new ExportTemplateEventArgs("Template Export finished!");
                            this.ExportProgressEvent(this, e);
                        }
                    }
                    catch (System.Exception)
                    {

                        // Reached by the blank zip path check and by any failure in the finished
                        // logging or the event handlers.
                        throw;
                    }

                }

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("finished");
                }
            }

            catch (Exception exc)
            {
                // Writes the exception and each nested InnerException to the debugger, and keeps
                // the exception as LastException.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(exc);
                    for (Exception innerexc = exc.InnerException; innerexc != null; innerexc = innerexc.InnerException)
                    {
                        debugger.InnerError(innerexc);
                    }

                    debugger.LastException = exc;
                }

                // Unless ThrowOnException is set, the error is swallowed and Export returns
                // normally, so the caller learns of it only through the debugger.
                if (Debugger.ThrowOnException)
                {
                    throw exc;
                }
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("ExceptionHandling returning");
                }
            }

            finally
            {
                // Pairs with StartMemberDebugging at entry on every exit path, including the
                // cancel return.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Overloaded export method to export only selected templates
        /// </summary>
        /// <param name="templates">List of all templates to be exported</param>
        /// <param name="generateZIP">Indicates if a zip container will be created at the end of the export process</param>
        /// <param name="zipPath">Path, where the zip should be generated</param>
        /// <param name="appendTimestamp">Indicates, if the current timestamp is appended to the filename of the zip file when generating it</param>
        [MethodName("Export")]
        public void Export(List<KeyValuePair<Guid, string>> templates, bool generateZIP, string zipPath = null, bool appendTimestamp = false)
        {
            /*---------- PerfectCoding ----------*/
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive) debugger = Debugger.UserDebugger.StartMemberDebugging();
            bool debuggingIsActiveAndValid = Debugger.DebuggingIsActive && debugger != null;

            try
            {
                StringBuilder sb = new StringBuilder();
                StringBuilder summarySB = new StringBuilder();
                // Unlike the other overload, an existing summary.txt is not deleted at the start.
                // It is still written or deleted after the loop when the loop runs to its end.
                var summaryFile = Path.Combine(this._ExportDirectory, "summary.txt");
                sb.AppendLine("Template export was started with the following parameters: generateZip: " + generateZIP.ToString() + " |appendTimestamp: " + appendTimestamp.ToString() + "|organization:" + this._Connection.InitParameters.OrganisationName);
                Logger.WriteLine(sb.ToString(), EventLogEntryType.Information);
                sb.Clear();

                // Counts requested ids, not records found. This number is also the second number
                // in the progress messages.
                var templatesCount = templates.Count;

                sb.AppendLine("Exporting " + templatesCount.ToString() + " templates");

                foreach (KeyValuePair<Guid, string> selectedTemplate in templates)
                {
                    // A cancel returns at once. Files already written stay in place, and no
                    // summary or archive is produced.
                    if (wasCanceled == true)
                    {
                        return;
                    }
                    else
                    {

                        // One query per selected id. An id whose record no longer exists or is
                        // inactive returns no rows and is passed over without a log or summary
                        // line.
                        QueryExpression query = new QueryExpression("alvoria_belmetix_dcptemplates");
                        query.ColumnSet = new ColumnSet(true);
                        query.Criteria = new FilterExpression();
                        query.Criteria.AddCondition("statecode", ConditionOperator.Equal, 0);
                        query.Criteria.AddCondition("alvoria_belmetix_dcptemplatesid", ConditionOperator.Equal, selectedTemplate.Key);

                        RetrieveMultipleRequest retrieveDocumentsRequest = new RetrieveMultipleRequest();
                        retrieveDocumentsRequest.Query = query;
                        var ret = this._Connection.CrmCommunicator.Execute(retrieveDocumentsRequest) as RetrieveMultipleResponse;

                        // The filter on the record's own id matches at most one record, so this
                        // inner loop runs once or not at all.
                        foreach (Entity ent in ret.EntityCollection.Entities)
                        {
                            var entRef = string.Format("{0}_{1}|{2}|Error: ", ent.Id, ent.GetAttributeValue<object>("alvoria_name"), ent.GetAttributeValue<object>("alvoria_entitytype"));

                            QueryExpression queryGetFile = new QueryExpression("annotation");
                            queryGetFile.ColumnSet = new ColumnSet("annotationid", "documentbody", "filename");
                            queryGetFile.Criteria = new FilterExpression();
                            queryGetFile.Criteria.AddCondition("isdocument", ConditionOperator.Equal, true);
                            queryGetFile.Criteria.AddCondition("objectid", ConditionOperator.Equal, ent.Id);

                            RetrieveMultipleRequest requestGetFile = new RetrieveMultipleRequest();
                            requestGetFile.Query = queryGetFile;

                            RetrieveMultipleResponse retGetFile = null;

                            try
                            {
                                // A failed note request is logged with the template's prefix, and
                                // the template is skipped, as in the other overload.
                                retGetFile = this._Connection.CrmCommunicator.Execute(requestGetFile) as RetrieveMultipleResponse;
                            }
                            catch (Exception ex)
                            {
                                if (debuggingIsActiveAndValid)
                                {
                                    debugger.Error(ex);
                                }
                                Logger.WriteLine(entRef + ex.Message, EventLogEntryType.Error);
                                continue;
                            }

                            if (retGetFile.EntityCollection.Entities.Count == 0)
                            {
                                if (Debugger.DebuggingIsActive)
                                {
                                    debugger.Information("record does not have an annotation. Continue");
                                    summarySB.AppendLine(entRef + "record does not have an annotation");
                                }
                                continue;
                            }
                            else
                            {
                                // Only the first note is used, as in the other overload.
                                var docAnnotation = retGetFile.EntityCollection.Entities[0];

                                if (!ent.Contains("alvoria_entitytype"))
                                {
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        debugger.Information("alvoria_entitytype not filled. Continue");
                                        summarySB.AppendLine(entRef + "alvoria_entitytype not filled");
                                    }
                                    continue;
                                }
                                string entityName = ent["alvoria_entitytype"].ToString();

                                if (!ent.Contains("alvoria_group"))
                                {
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        debugger.Information("alvoria_group not filled. Continue");
                                        summarySB.AppendLine(entRef + "alvoria_group not filled");
                                    }
                                    continue;
                                }

                                if (!docAnnotation.Contains("documentbody"))
                                {
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        debugger.Information("Annotation is available, but has no documentbody. Continue");
                                        summarySB.AppendLine(entRef + "Annotation is available, but has no documentbody");
                                    }

                                    continue;
                                }

                                if (!docAnnotation.Contains("filename"))
                                {
                                    if (Debugger.DebuggingIsActive)
                                    {
                                        debugger.Information("Annotation does not contain a filename. Continue");
                                        summarySB.AppendLine(entRef + "Annotation does not contain a filename");
                                    }
                                    continue;
                                }

                                // The group is trimmed before it becomes a folder name here, so "
                                // 2 " lands in folder "2", while the other overload keeps the
                                // spaces.
                                string currGroup = ent["alvoria_group"].ToString().Trim();
                                int groupValue = -1;
                                int.TryParse(currGroup, out groupValue);

                                // Metadata is loaded through the shared MetaDataManager instance
                                // once for each template that reaches this point.
                                ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.LoadOnDemandRequired = true;
                                ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.GetMetaData(this._Connection, false, false, null);

                                currGroup = ToPathSegment(currGroup);
                                var filename = ToPathSegment(ent.Id.ToString("D") + "_" + docAnnotation["filename"].ToString());
                                var currEntityName = ToPathSegment(ent["alvoria_entitytype"].ToString());

                                var fileDirName = this._ExportDirectory + "\\" + currEntityName + "\\" + currGroup + "\\" + filename;
                                if (!Directory.Exists(new FileInfo(fileDirName).Directory.FullName))
                                {
                                    Directory.CreateDirectory(new FileInfo(fileDirName).Directory.FullName);
                                }

                                {

                                    try
                                    {
                                        // Incremented before writing, so the message reads, for
                                        // example, "Exporting Template 4/10" while the fourth file
                                        // is written.
                                        templateIndex++;
                                        if (ExportProgressEvent != null)
                                        {
                                            ExportProgressEvent(this, new ExportTemplateEventArgs("Exporting Template " + templateIndex.ToString() + "/" + templates.Count.ToString()));
                                        }
                                        // FileMode.Create truncates an existing file, so unlike
                                        // the other overload no delete is needed first.
                                        FileStream fs = new FileStream(fileDirName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                                        byte[] data = Convert.FromBase64String(docAnnotation["documentbody"].ToString());
                                        fs.Write(data, 0, data.Length);
                                        fs.Close();
                                        fs.Dispose();
                                    }
                                    catch (Exception)
                                    {
                                        // Unlike the other overload, a write or base64 failure
                                        // ends the whole export. The rethrow skips the remaining
                                        // templates, summary.txt and the archive, and goes to the
                                        // method-level catch.
                                        throw;
                                    }
                                }
                            }


                        }

                        var time = DateTime.Now.ToString("yyyyMMdd_HHmm");

                    }
                }
                // Logs the "Exporting N templates" line, where N is the number of requested ids.
                Logger.WriteLine(sb.ToString(), EventLogEntryType.Information);
                if (summarySB.Length > 0)
                {
                    File.WriteAllText(summaryFile, summarySB.ToString());
                }
                else
                {
                    File.Delete(summaryFile);
                }

                summarySB.Clear();
                sb.Clear();

                // ZIP Erstellen
                if (generateZIP == true)
                {
                    // Create new zip
                    try
                    {
                        // A blank zipPath throws into the catch at the end of this block, which
                        // passes it to the debugger without rethrowing. The method then returns
                        // normally without the finished event.
                        if (string.IsNullOrWhiteSpace(zipPath))
                        {
                            throw new System.Exception("Zip path is null - Archive could not be generated!");
                        }

                        try
                        {
                            // Without the export directory there is nothing to pack. The method
                            // returns before any archive step and without the finished event.
                            if (!Directory.Exists(this._ExportDirectory))
                            {

                                if (Debugger.DebuggingIsActive)
                                {
                                    debugger.Information("No templates exported! Annotation has no filename");
                                }

                                return;
                            }

                            // The archive's folder is created here for every branch, not only when
                            // the archive is new.
                            if (!Directory.Exists(Path.GetDirectoryName(zipPath)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
                            }

                            //when archive name exists
                            if (File.Exists(zipPath))
                            {
                                if (debuggingIsActiveAndValid)
                                {
                                    debugger.Information("Archive which should be generated exists already - continue");
                                }
                                //container generation with timestamp
                                if (appendTimestamp)
                                {
                                    if (debuggingIsActiveAndValid)
                                    {
                                        debugger.Information("Append timestamp is set to TRUE");
                                    }

                                    // Same naming as the other overload: "Templates.zip" becomes
                                    // "Templates_<yyyyMMdd_HH-mm-ss-fff>.zip" in the same folder,
                                    // and the existing archive stays.
                                    try
                                    {
                                        //change archive name
                                        var archiveFileName = Path.GetFileNameWithoutExtension(zipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Original archive name is: " + archiveFileName);
                                        }

                                        var timestamp = DateTime.Now.ToString("yyyyMMdd_HH-mm-ss-fff");


                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("The timestamp which gets appended is: " + timestamp);
                                        }

                                        var newArchiveName = archiveFileName + "_" + timestamp;

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("The name of the newly generated archive is: " + newArchiveName);
                                        }

                                        // LastIndexOf targets the file-name part even when a
                                        // folder shares that name.
                                        var indexOfStartReplace = zipPath.LastIndexOf(archiveFileName);
                                        if (indexOfStartReplace == -1)
                                        {
                                            if (debuggingIsActiveAndValid)
                                            {
                                                debugger.Error("Creation of new filename failed!");
                                            }
                                            throw new Exception("Creation of new filename failed!");
                                        }


                                        var newZipPath = zipPath.Remove(indexOfStartReplace, archiveFileName.Length).Insert(indexOfStartReplace, newArchiveName);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("The new complete path to the zip file is: " + newZipPath);

                                        }


                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Creating archive");
                                        }

                                        //generate archive
                                        ZipFile.CreateFromDirectory(this._ExportDirectory, newZipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Archive generated successfully");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Error(ex);
                                        }
                                        if (ExportProgressEvent != null)
                                        {
                                            ExportTemplateEventArgs e = new ExportTemplateEventArgs("Template Export failed!");
                                            this.ExportProgressEvent(this, e);
                                        }
                                        throw;
                                    }
                                }

                                //generate archive without timestamp and override the existing archive with this name
                                else
                                {
                                    if (debuggingIsActiveAndValid)
                                    {
                                        debugger.Information("Append timestamp is set to FALSE");
                                    }
                                    //delete existing archive
                                    try
                                    {
                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Deleting already existing archive");
                                        }

                                        // Deleted first because CreateFromDirectory fails when the
                                        // destination already exists.
                                        File.Delete(zipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Archive deletion succeeded");
                                        }

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Generating new archive");
                                        }

                                        //generate new archive
                                        ZipFile.CreateFromDirectory(this._ExportDirectory, zipPath);

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Information("Archive creation succeeded");
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                        if (debuggingIsActiveAndValid)
                                        {
                                            debugger.Error(ex);
                                        }



                                        if (ExportProgressEvent != null)
                                        {
                                            ExportTemplateEventArgs e = new ExportTemplateEventArgs("Template Export failed!");
                                            this.ExportProgressEvent(this, e);
                                        }
                                        throw;
                                    }
                                }
                            }
                            else
                            {
                                // This path has no try of its own, so a failure here goes straight
                                // to the catch below.
                                ZipFile.CreateFromDirectory(this._ExportDirectory, zipPath);
                            }

                            if (Debugger.DebuggingIsActive)
                            {
                                debugger.Information("Zip archive " + zipPath + " generated successfully");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Archive failures are logged with fixed text only, without message or
                            // stack trace, and are not rethrown. The finished log line and event
                            // still follow.
                            debugger.Error(ex);
                            sb.AppendLine("Template export failed");

                            Logger.WriteLine(sb.ToString(), EventLogEntryType.Error);
                            sb.Clear();
                        }


                        Logger.WriteLine("Template Export finished!", EventLogEntryType.Information);
                        if (this.ExportProgressEvent != null)
                        {
                            ExportTemplateEventArgs e = new ExportTemplateEventArgs("Template Export finished!");
                            this.ExportProgressEvent(this, e);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors that reach this catch, such as the blank zip path, go only to the
                        // debugger and are not rethrown. The method-level catch and its
                        // ThrowOnException rule do not apply to them.
                        debugger.Error(ex);
                    }
                }

                if (Debugger.DebuggingIsActive && debugger != null && Debugger.DebuggingIsActive)
                {
                    debugger.Information("finished");
                }
            }

            catch (Exception exc)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(exc);
                    for (Exception innerexc = exc.InnerException; innerexc != null; innerexc = innerexc.InnerException)
                    {
                        debugger.InnerError(innerexc);
                    }

                    debugger.LastException = exc;
                }

                // As in the other overload, errors are rethrown only when ThrowOnException is set.
                // Otherwise Export returns normally.
                if (Debugger.ThrowOnException)
                {
                    throw exc;
                }
                if (Debugger.DebuggingIsActive && debugger != null && Debugger.DebuggingIsActive)
                {
                    debugger.Information("ExceptionHandling returning");
                }
            }

            finally
            {
                // Stops member debugging on every path, including the cancel return and the
                // missing-directory return.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Turns a value into a single folder or file name below the export directory
        /// </summary>
        private static string ToPathSegment(string value)
        {
            // On Windows, Path.GetInvalidFileNameChars includes both path separators and ':', so a
            // value such as "a/b" or "a\b" becomes "a_b" and stays one segment.
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                value = value.Replace(c, '_');
            }
            // A non-empty value made only of dots and spaces, such as "." or "..", would name the
            // current or parent folder. Its dots become underscores, giving "_" or "__". An empty
            // value is returned unchanged.
            if (value.Length > 0 && value.Trim('.', ' ').Length == 0)
            {
                value = value.Replace('.', '_');
            }
            return value;
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Both constructors attach this to Helper.Log.Write. It takes no action, so log writes
        /// raised there do not affect the export.
        /// </summary>
        private void Log_Write(object sender, Events.WriteLogEventArgs e)
        {
        }

        #endregion
    }
}

/*
 * Imports Word template files into CRM as records of the template entity, each with the file
 * itself attached as a document note. PerformImport drives the run: it loads the active templates
 * once and keys them by name, entity type and group folder. For each file it derives the same key,
 * asks through TemplateOverwriteEvent or a dialog what to do on a match, and stores the answer in
 * the shared fields templateExsits, memoryBox_result, newFilename, templateNameHasGuid and
 * templateGuidFromName. ImportTemplate reads those fields right after, so PerformImport must set
 * them before each call. ImportTemplate reads the file's properties, creates or updates the
 * record, attaches the file and calls GeneratePreviewImage. Results gather in GlobalSuccess,
 * TemplatesWithErrors and the exception list, and ImportFinished reports them.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Security.Principal;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using Interop.DSOFile;
using Microsoft.Win32;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Office.CustomUI;
using ZetaLongPaths;
using ALVORIA.CrmDataProvider;
using Aspose.Words;
using Aspose.Words.Saving;

using Titan = ALVORIA.CrmDataProvider.Titan;
using Crm5 = ALVORIA.CrmDataProvider.Crm5;

using TemplateImportExport;
using ALVORIA.CrmDataProvider.PerfectCoding;

using MemoryBox = TemplateImportExport.TemplateImportManager.MemoryBox;
using MemoryBoxResult = TemplateImportExport.TemplateImportManager.MemoryBoxResult;
using MemoryBoxEventArgs = TemplateImportExport.TemplateImportManager.MemoryBoxEventArgs;
using CreateNewExistingArgs = global::TemplateImportManager.CreateNewExistingArgs;



#endregion Using Directives

namespace QuameRel
{
    public class TemplateImportManager
    {
        #region Member-Variablen

        /// <summary>
        /// Holds the number of files handed in through the Templates setter.
        /// </summary>
        int totalRecords = 0;
        /// <summary>
        /// The 1-based position of the file being processed; PerformImport and ImportDirectory
        /// raise it at the start of each loop pass. Nothing here resets it, so a second run on the
        /// same instance continues from the previous count.
        /// </summary>
        int currentRecord = 0;

        /// <summary>
        /// Set by PerformImport for the current file: true when its key or its name GUID matched an
        /// existing template and the answer was not Cancel. ImportTemplate reads it to choose
        /// between the skip, update and create-new paths and a plain create.
        /// </summary>
        bool templateExsits = false;
        /// <summary>
        /// True only when the current file name starts with a non-empty GUID; PerformImport clears
        /// it for each file before it checks.
        /// </summary>
        bool templateNameHasGuid = false;
        /// <summary>
        /// Written by Guid.TryParse in PerformImport and again in ImportTemplate. A failed TryParse
        /// stores Guid.Empty here, and a name of 36 characters or fewer leaves the previous file's
        /// value in place.
        /// </summary>
        Guid templateGuidFromName = Guid.Empty;
        /// <summary>
        /// Snapshot of the active templates, taken once at the start of PerformImport to build
        /// templateList and list_template_guids.
        /// </summary>
        EntityCollection existingTemplates;

        /// <summary>
        /// Summary properties of the last .dot-family file opened through odpc; ImportTemplate
        /// fills and then reads them within the same call.
        /// </summary>
        SummaryProperties summaryProperties = null;

        /// <summary>
        /// One shared property reader for all .dot-family files. Every Open is preceded by
        /// Close(false), so the handle on the previous file is released before the next one is
        /// opened.
        /// </summary>
        OleDocumentPropertiesClass odpc = new OleDocumentPropertiesClass();
        /// <summary>
        /// Custom properties of the file last opened through odpc; both PerformImport and
        /// ImportTemplate read "WordMailMerge" from it.
        /// </summary>
        CustomProperties customProperties = null;

        /// <summary>
        /// Comparison keys of the existing templates: name, entity type and group joined with no
        /// separator. For example, "Letter.dotx", "contact" and "Sales" give
        /// "Letter.dotxcontactSales".
        /// </summary>
        List<string> templateList = new List<string>();
        /// <summary>
        /// Ids of the existing templates, used to match a file whose name starts with a record's
        /// GUID even when its key differs.
        /// </summary>
        List<Guid> list_template_guids = new List<Guid>();

        /// <summary>
        /// Entity metadata loaded by the constructor; ImportTemplate uses it to turn a numeric
        /// group folder into an object type code.
        /// </summary>
        ALVORIA.CrmDataProvider.MetaData.MetaDataCollection ptmcrmMetaCollection = null;

        /// <summary>
        /// Dialog helper used when no TemplateOverwriteEvent handler is attached; the third
        /// constructor presets its lastResult.
        /// </summary>
        MemoryBox memoryBox = new MemoryBox();
        /// <summary>
        /// The overwrite answer for the current file. ImportTemplate acts on No, Yes and CreateNew;
        /// any other value under templateExsits writes nothing.
        /// </summary>
        TemplateImportExport.TemplateImportManager.MemoryBoxResult memoryBox_result;

        /// <summary>
        /// Files to import, set by a constructor or by the Templates setter.
        /// </summary>
        ZlpFileInfo[] files = null;
        /// <summary>
        /// Every exception passed to the LastException setter is appended here in order; nothing
        /// clears the list.
        /// </summary>
        ArrayList exceptionList = new ArrayList();

        /// <summary>
        /// Makes the debug dump of the existing templates in the update path run once per instance.
        /// </summary>
        bool existingTemplatesLogged = false;
        #endregion Member-Variablen

        #region Properties

        /// <summary>
        /// Name chosen by the overwrite handler for the CreateNew path. It is only written when the
        /// handler returns a non-None result, so otherwise it keeps the value from an earlier file.
        /// </summary>
        private string newFilename { get; set; }
        /// <summary>
        /// Setting this stores the array and its length. With null, files.Length throws inside the
        /// try and is ignored, so files becomes null while totalRecords keeps its old value.
        /// </summary>
        public ZlpFileInfo[] Templates
        {
            get { return files; }
            set {
                try
                {
                    this.files = value;
                    this.totalRecords = files.Length;
                }

                catch (Exception exp)
                {
                }

            }
        }

        /// <summary>
        /// The counter PerformImport and ImportDirectory advance, exposed for progress display.
        /// </summary>
        public int CurrentRecordNumber
        {
            get { return currentRecord; }
        }

        /// <summary>
        /// The getter indexes Count - 1, so it throws ArgumentOutOfRangeException while the list is
        /// still empty; read it only after ExecptionList.Count &gt; 0. The private setter appends
        /// rather than replaces.
        /// </summary>
        public Exception LastException
        {
            get { return (Exception)exceptionList[(exceptionList.Count - 1)]; }
            private set { this.exceptionList.Add(value); }
        }

        /// <summary>
        /// Returns the live list object, so it holds every recorded exception, not a copy.
        /// </summary>
        public ArrayList ExecptionList
        {
            get { return exceptionList; }
        }


        /// <summary>
        /// Maps a file's full path to its error message. Dictionary.Add throws ArgumentException
        /// for a path already present, so each failing path can be recorded only once per instance.
        /// </summary>
        public Dictionary<string, string> TemplatesWithErrors
        {
            get;
            private set;
        }

        /// <summary>
        /// PerformImport resets this to true and ANDs in each file's result, so a single failed
        /// file makes the whole run false.
        /// </summary>
        public bool GlobalSuccess
        {
            get;
            private set;
        }


        /// <summary>
		/// Environment-Objekt, Wrapper um IOrganizationService Objekt.
		/// </summary>
        ManagedConnection iManagedConn = null;


        #endregion Properties

        #region Events

        public event EventHandler<TemplateImportFinishedEventArgs> ImportFinished;
        public event EventHandler<ProgressEventArgs> UpdateProgress;
        public event EventHandler<MemoryBoxEventArgs> TemplateOverwriteEvent;
        public event EventHandler<CreateNewExistingArgs> CreateNewEvent;

        #endregion Events

        #region Constructor

        /// <summary>
        /// The metadata manager is switched to on-demand loading before the metadata is fetched
        /// with this connection; the collection feeds the group mapping in ImportTemplate.
        /// </summary>
        public TemplateImportManager(ManagedConnection _iManagedConn)
        {
            this.iManagedConn = _iManagedConn;

            this.TemplatesWithErrors = new Dictionary<string, string>();
            ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.LoadOnDemandRequired = true;
            this.ptmcrmMetaCollection = ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.GetMetaData(iManagedConn, false, false);
        }

        /// <summary>
        /// Chains to the first constructor, then assigns files directly rather than through the
        /// Templates setter, so totalRecords stays 0 here.
        /// </summary>
        public TemplateImportManager(ManagedConnection _iManagedConn, ZlpFileInfo[] _templates)
            : this(_iManagedConn)
        {
            this.files = _templates;
            ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.LoadOnDemandRequired = true;
            this.ptmcrmMetaCollection = ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.GetMetaData(iManagedConn, false, false);
        }

        /// <summary>
        /// Hand over choice from MM_ImportExport
        /// </summary>
        /// <param name="_iManagedConn"></param>
        /// <param name="_templates"></param>
        /// <param name="_overwriteExistingTemplates"></param>
        public TemplateImportManager(ManagedConnection _iManagedConn, ZlpFileInfo[] _templates, Enum _overwriteExistingTemplates)
            : this(_iManagedConn)
        {
            this.files = _templates;
            // _overwriteExistingTemplates must box a MemoryBoxResult value; unboxing any other
            // enum type throws InvalidCastException.
            this.memoryBox.lastResult = (MemoryBoxResult) _overwriteExistingTemplates;
            ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.LoadOnDemandRequired = true;
            this.ptmcrmMetaCollection = ALVORIA.CrmDataProvider.MetaData.MetaDataManager.Instance.GetMetaData(iManagedConn, false, false);
        }

        #endregion Constructor

        #region Methods


        /// <summary>
        /// Generates the preview image attachment for the template
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="templateEntity"></param>
        /// <param name="templateID"></param>
        [MethodName("GeneratePreviewImage")]
        private void GeneratePreviewImage(string templatePath, Entity templateEntity, Guid templateID)
        {
            // m is only obtained while debugging is active, and every logging call below is
            // guarded by a null check or by writeDebugMessages.
            IDebugger m = null;
            if (Debugger.DebuggingIsActive)

            {
                m = Debugger.UserDebugger.StartMemberDebugging();
            }

            bool writeDebugMessages = (Debugger.DebuggingIsActive && (m != null) ? true : false);

            try
            {
                // A preview is made only when the live version is strictly greater than this. The
                // undefined build and revision of a two-part Version count as -1, so a live
                // "2017.183" is equal and skipped, while "2017.183.0.0" is greater and passes.
                Version minimumSoftwareVersion = new Version(2017, 183);

                // Version.TryParse below overwrites this initial value; a failed parse stores
                // null, and the comparison with the minimum then does not pass, so no preview is
                // made.
                Version AutoMergeServerCoreVersion = new Version("0.0.0.0");

                if (writeDebugMessages)
                {
                    m.Information("VELTEVIK minimum version specified: " + minimumSoftwareVersion.ToString());
                }

                if (writeDebugMessages)
                {
                    m.Information("Retrieve AutoMergeServerCore live version");
                }

                // When no version string is returned, the method ends here without a preview.
                var liveVersionString = Crm5.Solutions.MsCrmLiveSolution.RetrieveLatestSolutions("AutoMergeServerCore", iManagedConn).Version;
                if (liveVersionString == null)
                {
                    if (writeDebugMessages)
                    {
                        m.Information("No version number found, cancel preview image generation");
                    }

                    return;
                }

                if (writeDebugMessages)
                {
                    m.Information("Got " + liveVersionString);
                }

                if (writeDebugMessages)
                {
                    m.Information("Trying to parse version");
                }

                Version.TryParse(liveVersionString, out AutoMergeServerCoreVersion);

                if (writeDebugMessages)
                {
                    m.Information("Got " + AutoMergeServerCoreVersion.ToString());
                }

                if (writeDebugMessages)
                {
                    m.Information("Reading settingskey");
                }

                // This is the settings key that can switch off preview uploads.
                var settingsKeyValue = Titan.Settings.SimpleSettings.RetrieveSingleSettingsKey(Titan.Settings.eProduct.AutoMerge, "DisableTemplatePreviewImageUpload", iManagedConn);
                if (writeDebugMessages)
                {
                    m.Information("Gotte value: " + settingsKeyValue);
                }

                // The comparison is case-sensitive. Only null or exactly "false" leave previews
                // enabled, so "False", "0" or "true" all disable them.
                bool disableTemplateUploadBool = (settingsKeyValue == null || settingsKeyValue == "false" ? false : true);

                if (writeDebugMessages)
                {
                    m.Information("Disabel preview image generation is " + disableTemplateUploadBool.ToString());
                }

                if (AutoMergeServerCoreVersion > minimumSoftwareVersion && disableTemplateUploadBool == false)

                {
                    if (writeDebugMessages)
                    {
                        m.Information("Requirements met, live version is greater than " + minimumSoftwareVersion.ToString() + " and disable preview generation is " + disableTemplateUploadBool.ToString());
                    }

                    // The caller passes the template's ZlpFileInfo.ToString(); when no file exists
                    // at that path the method returns early.
                    if (!File.Exists(templatePath))
                    {
                        if (m != null)
                        {
                            m.Error("Template not existing - aborting");
                        }

                        return;
                    }

                    Document doc;
                    ImageSaveOptions opts;

                    try
                    {
                        // The license is read from an embedded resource whose name contains the
                        // given text. Single throws when there are none or several, and any
                        // failure here ends the method without a preview.
                        var resource = GetType().Assembly.GetManifestResourceNames().Single(asm => asm.Contains("Aspose.Words.lic"));
                        var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
                        var license = new Aspose.Words.License();
                        license.SetLicense(stream);
                    }
                    catch (Exception e)
                    {
                        if (writeDebugMessages)
                        {
                            m.Error(e);
                            m.Information("Error getting aspose license. Abort");
                        }

                        return;
                    }


                    doc = null;
                    try
                    {
                        if (m != null)
                        {
                            m.Information("Creating new ASPOSE.Words document");
                        }

                        // If the template cannot be loaded, the error is logged and the method
                        // returns with no preview.
                        doc = new Document(templatePath);
                    }
                    catch (Exception e)
                    {
                        if (m != null)
                        {
                            m.Error(e);
                        }
                        return;
                    }

                    // The preview is a PNG of the first page only: page index 0 with a page count
                    // of 1.
                    opts = new ImageSaveOptions(Aspose.Words.SaveFormat.Png);
                    opts.PageIndex = 0;
                    opts.PageCount = 1;

                    if (m != null)
                    { 
                        m.Information("Preview image file save format set to .emf");
                        m.Information("Set page index and page count for the preview image");
                    }


                    try
                    {
                        if (m != null) { m.Information("Starting to generate the preview image"); }

                        if (m != null) { m.Information("Starting to generate the preview image"); }
                        // Images go into a subfolder of the temp directory under a fresh GUID
                        // name, so earlier or parallel previews never share a path.
                        var tempPath = Path.Combine(Path.GetTempPath(), "PREVIEW IMAGES");
                        var previewimagepath = Path.Combine(tempPath, Guid.NewGuid().ToString() + ".png");

                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }

                        doc.Save(previewimagepath, opts);

                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Creating belmetix temp setting for the preview image");
                        }

                        // A separate temporary record carries the image as a note, and the
                        // template points to it through alvoria_previewimageid.
                        Entity tempEntity = new Entity("alvoria_belmetixtemp");

                        // This strips the extension from the template name. For "Invoice.docx"
                        // (length 12, last dot at 7), difference is 5 and the substring is
                        // "Invoice", giving "preview_Invoice". A name with no dot gives difference
                        // = length + 1 and a negative substring length, which throws into the
                        // catch below, so no preview is stored.
                        int difference = (templateEntity.Attributes["alvoria_name"].ToString().Length - templateEntity.Attributes["alvoria_name"].ToString().LastIndexOf('.'));

                        var previewImageEntityName = "preview_" + templateEntity.Attributes["alvoria_name"].ToString().Substring(0, templateEntity.Attributes["alvoria_name"].ToString().Length - difference);
                        tempEntity.Attributes.Add("alvoria_name", previewImageEntityName);
                        var previewEntityId = iManagedConn.CrmCommunicator.Create(tempEntity);

                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Creating annotation");
                        }

                        // The note is linked to the temporary record; documentbody holds the PNG
                        // bytes as Base64 and filesize holds their count.
                        Entity annotationEntity = new Entity("annotation");
                        annotationEntity.Attributes.Add("objectid", new EntityReference("alvoria_belmetixtemp", previewEntityId));
                        annotationEntity.Attributes.Add("filename", previewImageEntityName + ".png");
                        // The filesize attribute receives the length of the image in bytes.
                        annotationEntity.Attributes.Add("filesize", File.ReadAllBytes(previewimagepath).Length);
                        annotationEntity.Attributes.Add("mimetype", "image/png");
                        annotationEntity.Attributes.Add("subject", previewImageEntityName);
                        annotationEntity.Attributes.Add("documentbody", Convert.ToBase64String((File.ReadAllBytes(previewimagepath))));

                        iManagedConn.CrmCommunicator.Create(annotationEntity);

                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Updating template entity with preview image");
                        }

                        // A fresh entity holding only the preview lookup is sent, so the update
                        // touches that one field and none of templateEntity's other attributes.
                        templateEntity.Id = templateID;
                        var templateEnityUpdate = new Entity(templateEntity.LogicalName, templateID);
                        templateEnityUpdate.Attributes.Add("alvoria_previewimageid", new EntityReference("alvoria_belmetixtemp", previewEntityId));
                        iManagedConn.CrmCommunicator.Update(templateEnityUpdate);

                    }
                    catch (Exception e)
                    {
                        if (m != null)
                        {
                            m.Error(e);
                        }
                    }
                }
                else
                {
                    if (writeDebugMessages)
                    {
                        m.Information("Requirements not met, skipping preview image generation");
                    }

                    return;
                }

                if (Debugger.DebuggingIsActive && m != null) { m.Information("finished"); }

                return;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.Error(ex);
                    for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        m.InnerError(inner);
                    }
                    m.LastException = ex;
                }

                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && m != null) { m.Information("ExceptionHandling returning"); }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (m != null)
                    {
                        m.StopMemberDebugging();
                    }
                }
            }
        }

        /// <summary>
        /// Used by the overwrite path to collect the old document notes before the new one is
        /// attached.
        /// </summary>
        [MethodName("GetAnnotations")]
        private DataCollection<Entity> GetAnnotations(Entity templateEntity)
        {
            IDebugger m = null;
            if (Debugger.DebuggingIsActive)
            {
                m = Debugger.UserDebugger.StartMemberDebugging();
            }

            bool writeDebugMessages = (Debugger.DebuggingIsActive && (m != null) ? true : false);

            try
            {
                if (writeDebugMessages)
                {
                    m.Information("Creating RetrieveMultipleRequest for annotations of the template with the id " + templateEntity.Id.ToString());
                }

                // Selects notes that carry a document and are attached to the given record;
                // documentbody is fetched as well, so each result carries its file content.
                QueryExpression qex = new QueryExpression("annotation");

                qex.ColumnSet = new ColumnSet("annotationid", "documentbody", "filename", "createdon");

                qex.Criteria = new FilterExpression(LogicalOperator.And);
                qex.Criteria.AddCondition("isdocument", ConditionOperator.Equal, true);
                qex.Criteria.AddCondition("objectid", ConditionOperator.Equal, templateEntity.Id);

                var request = new RetrieveMultipleRequest();

                request.Query = qex;
                if (writeDebugMessages)
                {
                    m.Information("Query build and attached to the request");
                }

                if (writeDebugMessages)
                {
                    m.Information("Executing query");
                }

                // The response is cast to RetrieveMultipleResponse; what is returned is the entity
                // list of that single response.
                var response = (RetrieveMultipleResponse)iManagedConn.CrmCommunicator.Execute(request);

                if (writeDebugMessages)
                {
                    m.Information("Query executed successfully, got " + response.EntityCollection.Entities.Count.ToString() + " entities");
                }

                if (Debugger.DebuggingIsActive && m != null) { m.Information("finished"); }
                return response.EntityCollection.Entities;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && m != null)
                {
                    m.Error(ex);
                    for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        m.InnerError(inner);
                    }
                    m.LastException = ex;
                }

                // A failure is rethrown only when ThrowOnException is set; otherwise execution
                // falls through to return null.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && m != null) { m.Information("ExceptionHandling returning"); }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    if (m != null)
                    {
                        m.StopMemberDebugging();
                    }
                }
            }
            // Reached only after a swallowed exception, so callers get null rather than an empty
            // collection.
            return null;
        }

        /// <summary>
		/// Performs all preperations and iterates through all templates in the files collection.
		/// Sequentially imports the selected template with the Import-Methods.
		/// 
		/// </summary>
		public void PerformImport()
        {
            // Builds keys for the existing templates, then handles each file in order: derive the
            // key, resolve conflicts, report progress, import. Failures per file are collected; a
            // failure outside a single file's import ends the whole run.
            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport");

            // Starts true so that the &= below can only lower it.
            this.GlobalSuccess = true;


            try
            {

                // A null files array throws here and goes straight to the outer catch, which
                // reports ImportFinished with false.
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(string.Format("Import {0} Templates", files.Length));
                // The server is queried once per run; conflicts between files imported in this
                // same run are not in this snapshot.
                existingTemplates = ExistingTemplates();

                // Each key must be built exactly like combinedKeyFile below (name, then entity
                // type, then group), or no file will ever match.
                foreach (var template in existingTemplates.Entities)
                {
                    templateList.Add(template.GetAttributeValue<string>("alvoria_name") +
                                                                             template.GetAttributeValue<string>("alvoria_entitytype") +
                                                                             template.GetAttributeValue<string>("alvoria_group"));

                    list_template_guids.Add(template.Id);
                }

                    //for each existing template a list of combined key pieces (name, entity and group) is created



                foreach (ZlpFileInfo template in files)
                {
                    
                        // Counted before any check, so the progress text below shows this file's
                        // 1-based position.
                        currentRecord++;
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("loop: " + currentRecord.ToString());


                        //Zusammengesetzt wird der compare-String aus Titel und Entität, also dem Inhalt des benutzerdefinierten Datenblatt der Vorlage (hinter WordMailMerge ist Entity gekürzt)
                        string templateName = template.Name; 
                        // Reset for each file so a GUID from the previous name does not carry
                        // over.
                        templateNameHasGuid = false;

                        //pruefen, ob im Filename eine Guid drin ist
                        if (templateName.Length > 36 && Guid.TryParse(template.Name.Substring(0, 36), out templateGuidFromName))
                        {
                            //filename strippen
                            templateName = template.Name.Substring(37); //Product Interface Extension saves the templates like guid_templatename.ext
                            templateGuidFromName = Guid.Parse(template.Name.Substring(0, 36));
                            if(templateGuidFromName != Guid.Empty)
                            {
                                templateNameHasGuid = true;
                            }
                        }

                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("after find guid");
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("extension: " + template.Extension);
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("filename: " + template.Name);

                        string combinedKeyFile = "";

                        //The first 36 characters of the filename may hold a Guid.

                        FileStream filestream = null;

                        try
                        {
                            // Extension.Contains(".dot") also matches ".dotx" and ".dotm", so
                            // those take the DSOFile branch as well.
                            if (template.Extension.Contains(".dot"))
                            {
                                odpc.Close(false);
                                // Opened read-only when write access is missing; the previous file
                                // was released by the Close(false) just above.
                                odpc.Open(template.FullName, true, dsoFileOpenOptions.dsoOptionOpenReadOnlyIfNoWriteAccess);
                                customProperties = odpc.CustomProperties;

                                // Example key: "Letter.dotx" + "contact" + "Sales". A missing
                                // WordMailMerge property throws, and the catch below leaves the
                                // key as "", which no existing template matches.
                                combinedKeyFile = templateName + customProperties["WordMailMerge"].Value.ToString() + template.Directory.Name;

                                odpc.Close(false);


                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("create filestream");

                                // The handle is opened with FileShare.None, so no other process
                                // can open the file until the finally block closes it.
                                filestream = new FileStream(template.CreateHandle(ZetaLongPaths.Native.CreationDisposition.OpenExisting, ZetaLongPaths.Native.FileAccess.GenericRead, ZetaLongPaths.Native.FileShare.None), FileAccess.Read);

                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("create filestream success");

                                // The key for Open XML files is built the same way, with the
                                // property read from the package's custom properties part.
                                combinedKeyFile = templateName + WDRetrieveCustomProperty(filestream, "WordMailMerge") + template.Directory.Name;

                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("filetocompare: " + combinedKeyFile);

                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("filestream disposed");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("ReadCustomProperties Error: " + ex.Message);
                        }
                        finally
                        {
                            //filestream must be disposed, otherwise template gets locked here
                            if(filestream != null)
                            {
                                filestream.Close();
                                filestream.Dispose();
                            }                      
                        }

                        // An exact key match takes precedence; the GUID check is only reached when
                        // the key is not found.
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("templatelist contains: " + templateList.Contains(combinedKeyFile).ToString());

                        if (templateList.Contains(combinedKeyFile))
                        {
                            //DestinationSystem enthält identischen Key. Handeln.
                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("call show memory dialog function");
                            //show memory dialog

                            //throw event with name
                            if (TemplateOverwriteEvent != null)
                            {
                                // The handler fills Result and may set newFilename. A result of
                                // None means "no answer"; it becomes CreateNew only when the entry
                                // assembly's name matches "*InstallerService*", and otherwise
                                // stays None.
                                try
                                {
                                    MemoryBoxEventArgs mBoxEventArgs = new MemoryBoxEventArgs(templateName, templateGuidFromName);
                                    TemplateOverwriteEvent(this, mBoxEventArgs);
                                    if (mBoxEventArgs.Result == MemoryBoxResult.None)
                                    {
                                        // you only get into this case logic when you use the plugin servicebus registration tool
                                        if (System.Reflection.Assembly.GetEntryAssembly().FullName.Like("*InstallerService*"))
                                        {
                                            ManagedConnection.Instance.DebugMsg("!!!!!!!!!!!!!!!!!   INSIDE THE FALLBACK  !!!!!!!!!!!!!!!!! THIS IS NOT SUPPOSED TO HAPPEN");
                                            this.memoryBox_result = MemoryBoxResult.CreateNew;
                                        }
                                        // keeping logic of default import
                                        else
                                        {
                                            this.memoryBox_result = MemoryBoxResult.None;
                                        }
                                    }
                                    else
                                    {
                                        // newFilename is only refreshed here, when the handler
                                        // gives a real answer.
                                        this.memoryBox_result = mBoxEventArgs.Result;
                                        this.newFilename = mBoxEventArgs.newFilename;
                                    }
                                }
                                catch (Exception e)
                                {
                                    // An exception from the handler is rethrown with only its
                                    // message. It reaches the outer catch, so the whole run stops
                                    // with ImportFinished(false).
                                    throw new Exception(e.Message);
                                }

                            }
                            else
                                memoryBox_result = memoryBox.ShowMemoryDialog("Template: " + templateName + "\n Do you want to owerrite the Template?", "Template already exsits");

                            // Cancel leaves the loop, so the remaining files are not imported and
                            // the run ends normally with ImportFinished carrying the current
                            // GlobalSuccess. Any other answer, None included, marks the template
                            // as existing.
                            if (memoryBox_result == MemoryBoxResult.Cancel)
                                break;
                            else
                                templateExsits = true;
                        }
                        else if (templateNameHasGuid && list_template_guids.Contains(templateGuidFromName)) //guid explicit overwrite
                        {
                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("guid found, call show memory dialog function");
                            //show memory dialog

                            //throw event with name
                            if (TemplateOverwriteEvent != null)
                            {
                                try
                                {
                                    MemoryBoxEventArgs mBoxEventArgs = new MemoryBoxEventArgs(templateName, templateGuidFromName);
                                    TemplateOverwriteEvent(this, mBoxEventArgs);
                                    // Unlike the key branch above, None is kept as None here
                                    // whatever the entry assembly is.
                                    if (mBoxEventArgs.Result == MemoryBoxResult.None)
                                    {
                                        this.memoryBox_result = MemoryBoxResult.None;
                                    }
                                    else
                                    {
                                        this.memoryBox_result = mBoxEventArgs.Result;
                                        this.newFilename = mBoxEventArgs.newFilename;
                                    }
                                }
                                catch (Exception e)
                                {
                                    throw new Exception(e.Message);
                                }

                            }
                            else
                                memoryBox_result = memoryBox.ShowMemoryDialog("Template: " + templateName + "\n Do you want to owerrite the Template?", "Template already exsits");

                            // Same handling as the key branch: Cancel stops the run; None, No, Yes
                            // and CreateNew all go on to ImportTemplate with templateExsits set.
                            if (memoryBox_result == MemoryBoxResult.Cancel)
                                break;
                            else
                                templateExsits = true;
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("set template exists to false");
                            // No match, so ImportTemplate will create a new record.
                            templateExsits = false;
                        }

                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("call updateprogress:" + (UpdateProgress != null).ToString());

                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("files length: " + files.Length);

                        //throw event with name
                        if (UpdateProgress != null)
                            UpdateProgress(this, new ProgressEventArgs("Import Template " + currentRecord + "/" + files.Length, true));

                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("after call updateprogress");

                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport file " + template.FullName);
                        bool tempSuccess = false;
                        string message = "No Error Message available";
                        try
                        {
                            // ImportTemplate receives the conflict answer through the fields set
                            // above, not through parameters.
                            tempSuccess = ImportTemplate(template, out message);
                        }
                        catch (Exception ex)
                        {
                            // An exception from one file is turned into a failed result for that
                            // file; the loop carries on with the next.
                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("PerformImport Error: " + ex.Message + Environment.NewLine + ex.StackTrace);
                            tempSuccess = false;
                            message = ex.Message;
                        }

                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport file finished: " + template.FullName);
                        this.GlobalSuccess &= tempSuccess;

                        if (!tempSuccess)
                        {
                            // The file's full path becomes the key; its message is either
                            // ImportTemplate's error text or the caught exception's message.
                            this.TemplatesWithErrors.Add(template.FullName, message);
                        }
                    }
                
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("PerformImport Error: " + ex.Message);
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("PerformImport StackTrace: " + ex.StackTrace);


                // On an outer failure ImportFinished is raised once here with false, and the
                // method returns.
                this.GlobalSuccess = false;
                if (this.ImportFinished != null)
                    this.ImportFinished(this, new TemplateImportFinishedEventArgs(false, null));
                return;
            }

            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport finished");
            // TemplatesWithErrors is the instance's dictionary, so it also holds entries recorded
            // by earlier runs on the same instance.
            if (this.ImportFinished != null)
                this.ImportFinished(this, new TemplateImportFinishedEventArgs(GlobalSuccess, TemplatesWithErrors));

        }


        /// <summary>
        /// Imports all templates of the directory and its subdirectories.
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
		public bool ImportDirectory(ZlpDirectoryInfo directory)
        {
            // Imports every file under the directory, subfolders included, with no conflict check.
            // The shared conflict fields keep whatever PerformImport last left, and on a fresh
            // instance templateExsits is false, so every file is created as new.
            bool success = true;
            try
            {
                // This local shadows the files field; the Templates array and totalRecords are
                // left untouched.
                var files = directory.GetFiles("*", SearchOption.AllDirectories);


                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(string.Format("Import {0} Templates", files.Length));

                foreach (ZlpFileInfo template in files)
                {
                    currentRecord++;
                    bool tempSuccess = false;
                    string message = "noerror";
                    // Not wrapped per file, so an exception here ends the loop, skips the
                    // remaining files and makes the method return false.
                    tempSuccess = ImportTemplate(template, out message);
                    success &= tempSuccess;

                    if (!tempSuccess)
                    {
                        // Failures are recorded in the same dictionary that PerformImport uses.
                        this.TemplatesWithErrors.Add(template.FullName, message);
                    }
                }
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("PerformImport Error: " + ex.Message);
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("PerformImport StackTrace: " + ex.StackTrace);

                return false;
            }

            return success;
        }


        /// <summary>
        /// Imports the template into the destination crm.
        /// It reads the mandatory created properties within in the word template and create a new
        /// entity of the type alvoria_belmetix_dcptemplates in crm.
        /// </summary>
        /// <param name="template">The FileInfo Object of the template.</param>
        public bool ImportTemplate(ZlpFileInfo template, out string errorMessage)
        {
            // Reads the template's properties, builds the record, then, depending on
            // templateExsits and memoryBox_result, skips, updates the existing record, creates a
            // renamed copy or creates a new record. In every writing path the file is attached as
            // a note and a preview is attempted. Returns false with errorMessage set on a handled
            // failure; exceptions inside the write path also become false.
            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import");

            // basic definition variables
            string name = "";
            // The group is the name of the folder that holds the file; it can be remapped below
            // for Open XML files.
            string file = "";
            string group = "";
            string entitytype = "";

            // initial assigning
            file = template.FullName;
            name = template.Name;
            group = template.Directory.Name;

            // The same GUID-prefix stripping as in PerformImport. It rewrites templateGuidFromName
            // but not templateNameHasGuid, which stays as PerformImport set it.
            if(name.Length > 36 && Guid.TryParse(name.Substring(0, 36), out templateGuidFromName))
            {
                name = name.Substring(37);
            }

            //Create new Request for new Crm entity creation
            Entity targetMsCrmTemplateEntity = new Entity();
            // The create request's Target is this same object, so every attribute later added to
            // crmentity ends up in the request without reassigning it.
            targetMsCrmTemplateEntity.LogicalName = "alvoria_belmetix_dcptemplates";
            CreateRequest createTemplateRequest = new CreateRequest();
            createTemplateRequest.Target = targetMsCrmTemplateEntity;

            // check for temp file
            if (name.StartsWith("~$"))
            {
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(string.Format("PerformImport - {0} - skipped! It's a temporary file.", file));
                errorMessage = "noerror";
                return true;
            }


            string title, comment, category, company, manager, checksum, filestring, subject, keywords, labeltemplate, templates_properties;
            //		Open Read OLE2 Information
            if (template.Extension.Contains("dot"))
            {

                try
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import impersonate");
                    WindowsImpersonationContext impersonationContext = null;
                    // The impersonation context is undone only after the properties have been read
                    // without error.
                    impersonationContext = WindowsIdentity.GetCurrent().Impersonate();

                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import close");
                    // Releases whatever file the shared reader still had open before this one is
                    // opened.
                    odpc.Close(false);

                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import open " + file);
                    odpc.Open(file, true, dsoFileOpenOptions.dsoOptionOpenReadOnlyIfNoWriteAccess);

                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read summaryprops");
                    summaryProperties = odpc.SummaryProperties;

                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read customprops");
                    customProperties = odpc.CustomProperties;


                    if (impersonationContext != null)
                    {
                        impersonationContext.Undo();
                    }

                } //end try
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("import failed: " + ex.Message + Environment.NewLine + ex.StackTrace);
                    errorMessage = ex.Message;
                    return false;
                }
            }


            // All text fields start empty. A file whose extension contains neither "dot" nor
            // "docx"/"docm", such as ".doc", keeps them empty, reaches the record creation with an
            // empty entity type, and is still imported.
            title = "";
            comment = "";
            category = "";
            company = "";
            manager = "";
            keywords = "";
            subject = "";
            labeltemplate = "";
            checksum = "";
            templates_properties = "";
            if (template.Extension.Contains("dot"))
            {

                //--------Read comments
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import DOT!!!!");
                try
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read custom prop wordmailmerge");
                    // A missing WordMailMerge property throws here and fails this file; the
                    // summary fields below are optional and stay "" on error.
                    entitytype = customProperties["WordMailMerge"].Value.ToString();

                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import entity type " + entitytype);
                    try
                    {
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read summaryprops");
                        manager = summaryProperties.Manager;
                        keywords = summaryProperties.Keywords;
                        comment = summaryProperties.Comments;
                        company = summaryProperties.Company;
                        category = summaryProperties.Category;
                        subject = summaryProperties.Subject;
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import error read summary props " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    this.LastException = ex;
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(string.Format("PerformImport - {0} - Error: {1}", file, ex.Message));
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(string.Format("PerformImport - {0} - StackTrace: {1}", file, ex.StackTrace));

                    errorMessage = ex.Message;
                    return false;
                }
                finally
                {
                    // The reader is closed with saving only when the file was not opened
                    // read-only; errors on close are only logged.
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import close stream");
                    try
                    {
                        if (!odpc.IsReadOnly)
                        {
                            odpc.Close(true);
                        }

                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import error close stream");
                    }
                }

            }

            // The Open XML path covers only ".docx" and ".docm"; ".dotx" does not contain "docx"
            // and was already handled above.
            if (template.Extension.Contains("docx") || template.Extension.Contains("docm"))
            {

                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import DOCX!!!!");
                // FileShare.Read here lets other readers open the file while this stream is held.
                FileStream filestream = new FileStream(template.CreateHandle(ZetaLongPaths.Native.CreationDisposition.OpenExisting, ZetaLongPaths.Native.FileAccess.GenericRead, ZetaLongPaths.Native.FileShare.Read), FileAccess.Read);

                entitytype = WDRetrieveCustomProperty(filestream, "WordMailMerge");
                // A group folder named with an entity type code is mapped to the object type code of the entity
                // found in the metadata. The entity type stays as read from the template.

                int value_from_grouping = -1;

                try
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Try to parse group folder name to integer");
                    if (Int32.TryParse(group, out value_from_grouping))
                    {
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Parse succeded, got: " + value_from_grouping.ToString());
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Check if value is greater than 10000");

                        //EntityType Code start at 10000
                        if (value_from_grouping > 10000)
                        {
                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Value is greater than 10000, proceed with metadata");
                            if (this.ptmcrmMetaCollection != null)
                            {
                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Metadata collection not empty, searching for matching entity");
                                EntityMetadata metadataForEntityType = this.ptmcrmMetaCollection.Entities.FirstOrDefault(x => x.LogicalName == entitytype);

                                if (metadataForEntityType != null)
                                {
                                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Found matching entity, setting new group");
                                    var objectcode = metadataForEntityType.ObjectTypeCode;
                                    @group = objectcode == null ? null : objectcode.GetValueOrDefault().ToString();

                                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Newly set group is " + group);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Parse failed, proceed with original group name");
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(ex.Message);
                }

                // Checked after the group mapping; an empty or missing WordMailMerge property
                // fails the file with a fixed message.
                if (String.IsNullOrEmpty(entitytype))
                {
                    errorMessage = "No valid veltevik template";
                    return false;
                }

                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import entity type: " + entitytype);
                try
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read summaryprops");

                    // Each call reopens the package from the same stream. The second argument is a
                    // fallback element name with prefix; "" means no fallback.
                    manager = WDRetrieveCoreProperty(filestream, "Manager", "");
                    keywords = WDRetrieveCoreProperty(filestream, "Keywords", "cp:keywords");
                    comment = WDRetrieveCoreProperty(filestream, "Comments", "dc:description");
                    company = WDRetrieveCoreProperty(filestream, "Company", "");
                    category = WDRetrieveCoreProperty(filestream, "Category", "cp:category");
                    subject = WDRetrieveCoreProperty(filestream, "Subject", "dc:subject");
                    // A label template is signalled by the value "true" of this custom property,
                    // compared without regard to case further down.
                    labeltemplate = WDRetrieveCustomProperty(filestream, "WordMailMergeLabelTemplate");
                    // "all" returns an XML summary of the mail-merge custom properties rather than
                    // a single value.
                    templates_properties = WDRetrieveCustomProperty(filestream, "all");
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import error read summary props " + ex.Message);
                }
                finally
                {
                    // Closes the stream only on this path; the early return for a missing entity
                    // type above happens before this point.
                    filestream.Close();
                    filestream.Dispose();
                }
            }

            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read file");
            // The whole file goes into the note body as Base64, whichever branch read its
            // properties.
            filestring = Convert.ToBase64String((template.ReadAllBytes()));


            /*
			 * Create the base Entity which will be used for creation of new template
			 * If NOT existing, it gets created singularily and if existing by overwrite
			 */


            Entity crmentity = targetMsCrmTemplateEntity;

            try
            {
                // The same setting is read again in each write path below for the note owner.
                var settingValue = Titan.Settings.SimpleSettings.RetrieveSingleSettingsKey(Titan.Settings.eProduct.AutoMerge, "doNotOverwriteOwnerOnImport", iManagedConn);
                // Every file in the run goes through this crmentity; Add would throw on a key
                // already present, which is why the finally block clears the attributes after each
                // import.
                crmentity.Attributes.Add("alvoria_name", name);
                crmentity.Attributes.Add("alvoria_entitytype", entitytype);
                crmentity.Attributes.Add("alvoria_group", group);
                crmentity.Attributes.Add("alvoria_keywords", keywords);
                crmentity.Attributes.Add("alvoria_manager", manager);
                crmentity.Attributes.Add("alvoria_subject", subject);
                crmentity.Attributes.Add("alvoria_category", category);
                crmentity.Attributes.Add("alvoria_checksum", checksum);
                crmentity.Attributes.Add("alvoria_comments", comment);
                crmentity.Attributes.Add("alvoria_company", company);
                crmentity.Attributes.Add("alvoria_properties", templates_properties);

                //Overwrite the owner unless the setting disables it
                if (String.IsNullOrWhiteSpace(settingValue) || settingValue.ToLower() == "false")
                    crmentity.Attributes.Add("ownerid", (new EntityReference("systemuser", this.iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId)));

                // Label Template nur wenn es diese Property gibt!
                if (CheckFieldExists(targetMsCrmTemplateEntity.LogicalName, "alvoria_labeltemplate"))
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import Labeltemplate: " + labeltemplate);

                    // For the DSOFile branch labeltemplate stays "", so those templates are always
                    // stored with false.
                    if (labeltemplate.ToLower() == "true")
                        crmentity.Attributes.Add("alvoria_labeltemplate", true);
                    else
                        crmentity.Attributes.Add("alvoria_labeltemplate", false);
                }
                else
                {
                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import Field: alvoria_labeltemplate does not exists");
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Template Entity Attributes error: " + ex.Message);
                errorMessage = ex.Message;
                return false;
            }

            CreateResponse createResponse = null;
            Entity existingTemplate = null;
            try
            {

                // templateExsits and memoryBox_result come from PerformImport's conflict handling
                // for this same file.
                if (templateExsits)
                {
                    // "No" ends here with success and nothing written.
                    if (memoryBox_result == TemplateImportExport.TemplateImportManager.MemoryBoxResult.No)
                    {
                        //Template and all its informations will completely be skipped on user request - No Writeactions here
                        errorMessage = "noerror";
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("template exists and no overwrite. return from importtemplate");
                        return true;
                    }

                    else
                    {
                        // "Yes" updates the existing record in place and swaps its document note.
                        if (memoryBox_result == TemplateImportExport.TemplateImportManager.MemoryBoxResult.Yes)
                        {
                            // Decides below whether the new note gets the current user as owner;
                            // the check there uses IsNullOrEmpty, so a value of only spaces sets
                            // no owner here.
                            var doNotOverwriteOwner = Titan.Settings.SimpleSettings.RetrieveSingleSettingsKey(Titan.Settings.eProduct.AutoMerge, "doNotOverwriteOwnerOnImport", iManagedConn);

                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import update template in crm");

                            try
                            {

                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Searching for template name:" + crmentity.Attributes["alvoria_name"] + " type:" + crmentity.Attributes["alvoria_entitytype"] + " group:" + crmentity.Attributes["alvoria_group"]);

                                #region Debug existing Templates
                                if (!this.existingTemplatesLogged)
                                {
                                    // Issues one more server query, only to log the existing
                                    // templates; the flag stops this after the first overwrite.
                                    foreach (var iterTemplate in ExistingTemplates().Entities)
                                    {
                                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Iterate existing name:" + iterTemplate.GetAttributeValue<string>("alvoria_name") + "  type:" + iterTemplate.GetAttributeValue<string>("alvoria_entitytype") + "  group:" + iterTemplate.GetAttributeValue<string>("alvoria_group"));
                                    }
                                    this.existingTemplatesLogged = true;
                                }
                                #endregion


                                // The match uses the group after the numeric mapping, or the
                                // file's GUID when its name carried one. SingleOrDefault throws if
                                // several records match, for example the key matching one record
                                // and the GUID another.
                                existingTemplate =
                                    ExistingTemplates().Entities.SingleOrDefault(
                                        d =>
                                        d.GetAttributeValue<string>("alvoria_name") + d.GetAttributeValue<string>("alvoria_entitytype") + d.GetAttributeValue<string>("alvoria_group") == (name + entitytype + group)
                                        || (templateNameHasGuid && d.Id == templateGuidFromName));

                                // A missing or ambiguous match is only logged by the catch below;
                                // existingTemplate stays null. The steps below that read it then
                                // throw, and the outer catch fails the file with that exception's
                                // message.
                                if (existingTemplate == null)
                                {
                                    string msg = String.Format("Template not found on target system! name:{0} type:{1} group:{2} templateGuid:{3} ", name, entitytype, group, templateGuidFromName);
                                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(msg);

                                    throw new Exception(msg);
                                }
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(ex.Message);
                            }

                            // These branches only log; the update below is what replaces the
                            // record's content.
                            if (existingTemplate != null) //reuse the existing guid for the overwrite - only the new document has to be set
                            {

                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import delete existing template in crm");
                            }
                            else if (templateNameHasGuid)
                            {
                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import delete existing template in crm (same guid)");
                            }

                            //The template is updated instead of deleted and created again, keeping its original guid

                            if (existingTemplate != null)
                            {
                                // Taking the existing id turns crmentity into an update of that
                                // record, so its id and every link to it stay the same.
                                crmentity.Id = existingTemplate.Id;

                                var updateTemplateRequest = new UpdateRequest();
                                updateTemplateRequest.Target = crmentity;

                                var updateTemplateResponse = (UpdateResponse)iManagedConn.CrmCommunicator.Execute(updateTemplateRequest);
                            }

                            // Old notes are listed before the new one is created, so the new note
                            // is not among the ones deleted below.
                            var list_annotations = GetAnnotations(existingTemplate);

                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import create template in crm");

                            Entity annotationEntity = new Entity();
                            annotationEntity.LogicalName = "annotation";
                            annotationEntity.Attributes.Add("isdocument", true);
                            annotationEntity.Attributes.Add("filename", name);
                            // The MIME type is fixed for every format, .docx and .dotx included.
                            annotationEntity.Attributes.Add("mimetype", "application/msword");
                            annotationEntity.Attributes.Add("documentbody", filestring);
                            if (String.IsNullOrEmpty(doNotOverwriteOwner) || doNotOverwriteOwner.ToLower() == "false")
                                annotationEntity.Attributes.Add("ownerid", (new EntityReference("systemuser", this.iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId)));
                            annotationEntity.Attributes.Add("objectid", new EntityReference(existingTemplate.LogicalName, existingTemplate.Id));

                            CreateRequest createAnnotationRequest = new CreateRequest();
                            createAnnotationRequest.Target = annotationEntity;

                            try
                            {
                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation");
                                // The new note is created first and the old ones are deleted
                                // after, so a failed create leaves the old document attached. The
                                // exception is rethrown to the outer catch.
                                CreateResponse createResponseAnnotation = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createAnnotationRequest);

                                //remove the previous annotations
                                list_annotations.ToList().ForEach(x => {
                                    iManagedConn.CrmCommunicator.Delete(x.LogicalName, x.Id);
                                });
                            }
                            catch (Exception ex)
                            {

                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation error " + ex.Message);

                                throw ex;

                            }
                        }

                        else if (memoryBox_result == TemplateImportExport.TemplateImportManager.MemoryBoxResult.CreateNew)
                        {
                            var doNotOverwriteOwner = Titan.Settings.SimpleSettings.RetrieveSingleSettingsKey(Titan.Settings.eProduct.AutoMerge, "doNotOverwriteOwnerOnImport", iManagedConn);

                            //Check non-existing number-extensions for duplicate handling
                            int i = 1;
                            // Looks for the first free number. For "Letter.dotx" with ".dotx", the
                            // base is "Letter"; i = 1 checks "Letter(1).dotx" + type + group.
                            // Single succeeding means taken, so i becomes 2. Single throws on no
                            // match (or on several), and the catch takes that number and sets i to
                            // 0, ending the loop. Each pass queries the server again.
                            while (i >= 1)
                            {
                                try
                                {
                                    ExistingTemplates().Entities.Single(
                                                        d =>
                                                            d.GetAttributeValue<string>("alvoria_name") +
                                                            d.GetAttributeValue<string>("alvoria_entitytype") +
                                                            d.GetAttributeValue<string>("alvoria_group") ==
                                                            name.Substring(0, (name.Length - template.Extension.Length)) + "(" + i +
                                                            ")" + template.Extension + entitytype + group);
                                    i++;
                                }
                                catch
                                {
                                    // The extension is cut by length, so this expects the name to
                                    // end with template.Extension.
                                    crmentity["alvoria_name"] = name.Substring(0, (name.Length - template.Extension.Length)) + "(" + i + ")" +
                                                            template.Extension;

                                    //a new filename chosen by the user replaces the numbered name
                                    if (!String.IsNullOrWhiteSpace(newFilename))
                                    {
                                        // A user-chosen name wins over the number, for example
                                        // "Offer" becomes "Offer.dotx".
                                        crmentity["alvoria_name"] = newFilename + template.Extension;
                                    }

                                    //throw event to notify new entity name
                                    if (CreateNewEvent != null)
                                        CreateNewEvent(this, new CreateNewExistingArgs(crmentity["alvoria_name"].ToString()));
                                    i = 0;
                                }
                            }

                            if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import create new template with same name in crm");

                            // When the file name carried a GUID, the record is first created with
                            // that id; on any failure the create is repeated with Guid.Empty,
                            // leaving the id to the server.
                            if (templateNameHasGuid)
                            {
                                try
                                {
                                    crmentity.Id = templateGuidFromName;
                                    createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createTemplateRequest);
                                }
                                catch(Exception cexp)
                                {
                                    crmentity.Id = Guid.Empty;
                                    createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createTemplateRequest);
                                }
                                
                            }
                            else
                            {
                                createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createTemplateRequest);
                            }

                            Entity annotationEntity = new Entity();
                            annotationEntity.LogicalName = "annotation";
                            annotationEntity.Attributes.Add("isdocument", true);
                            // The note's file name follows the renamed record, not the original
                            // file name.
                            annotationEntity.Attributes.Add("filename", crmentity["alvoria_name"]);
                            annotationEntity.Attributes.Add("mimetype", "application/msword");
                            annotationEntity.Attributes.Add("documentbody", filestring);

                            if (String.IsNullOrWhiteSpace(doNotOverwriteOwner) || doNotOverwriteOwner.ToLower() == "false")
                                annotationEntity.Attributes.Add("ownerid", (new EntityReference("systemuser", this.iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId)));

                            // The note is linked to the id returned by the create call, which may
                            // differ from the GUID in the file name.
                            annotationEntity.Attributes.Add("objectid", new EntityReference(crmentity.LogicalName, createResponse.id));

                            CreateRequest createAnnotationRequest = new CreateRequest();
                            createAnnotationRequest.Target = annotationEntity;

                            try
                            {
                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation");
                                CreateResponse createResponseAnnotation = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createAnnotationRequest);
                            }
                            catch (Exception ex)
                            {

                                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation error " + ex.Message);

                                throw ex;

                            }


                        }
                    }
                }
                else
                {
                    var doNotOverwriteOwner = Titan.Settings.SimpleSettings.RetrieveSingleSettingsKey(Titan.Settings.eProduct.AutoMerge, "doNotOverwriteOwnerOnImport", iManagedConn);

                    if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import create template in crm");

                    if (templateNameHasGuid)
                    {
                        try
                        {
                            crmentity.Id = templateGuidFromName;
                            createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createTemplateRequest);
                        }
                        catch (Exception cexp)
                        {
                            crmentity.Id = Guid.Empty;
                            createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createTemplateRequest);
                        }

                    }
                    else
                    {
                        createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createTemplateRequest);
                    }

                    Entity annotationEntity = new Entity();
                    annotationEntity.LogicalName = "annotation";
                    annotationEntity.Attributes.Add("isdocument", true);
                    annotationEntity.Attributes.Add("filename", name);
                    annotationEntity.Attributes.Add("mimetype", "application/msword");
                    annotationEntity.Attributes.Add("documentbody", filestring);

                    if (String.IsNullOrWhiteSpace(doNotOverwriteOwner) || doNotOverwriteOwner.ToLower() == "false")
                        annotationEntity.Attributes.Add("ownerid", (new EntityReference("systemuser", this.iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId)));
                    annotationEntity.Attributes.Add("objectid", new EntityReference(crmentity.LogicalName, createResponse.id));


                    CreateRequest createAnnotationRequest = new CreateRequest();
                    createAnnotationRequest.Target = annotationEntity;

                    try
                    {
                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation");
                        CreateResponse createResponseAnnotation = (CreateResponse)iManagedConn.CrmCommunicator.Execute(createAnnotationRequest);
                    }
                    catch (Exception ex)
                    {

                        if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation error " + ex.Message);

                        throw ex;

                    }
                }

                // The create paths leave createResponse set and existingTemplate null; the update
                // path does the opposite. Skip, or an answer like None, sets neither, so no
                // preview is made. This runs before the finally clears crmentity, which the
                // preview still needs for alvoria_name.
                if (existingTemplate == null && createResponse != null)
                {
                    GeneratePreviewImage(template.ToString(), crmentity, createResponse.id);
                }
                else if (createResponse == null && existingTemplate != null)
                {
                    GeneratePreviewImage(template.ToString(), existingTemplate,existingTemplate.Id);
                }
            }
            catch (System.Web.Services.Protocols.SoapException webEx)
            {
                this.LastException = webEx;
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Template Entity could not be created error: " + webEx.Message);
                errorMessage = webEx.Message;
                return false;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("Template Entity could not be created error: " + ex.Message);
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                //Clear the CRM entity
                crmentity.Attributes.Clear();
            }


            // Every path that writes, and the None answer under templateExsits, ends here with
            // success.
            errorMessage = "noerror";
            return true;
        }

        /// <summary>
		/// Custo method to read a custom property from an Office 2007 docx.
		/// </summary>
		/// <param name="docstream"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public static string WDRetrieveCustomProperty(Stream docStream, string propertyName)
        {
            // Returns "" when the package has no custom properties part or no property of that
            // name.
            string docPropValue = string.Empty;

            // The package is opened read-only over the caller's stream; the caller keeps ownership
            // and closes it.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docStream, false))
            {
                //xmlns: d = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
                //xmlns: vt = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
                CustomFilePropertiesPart pullCustomProps = doc.CustomFilePropertiesPart;

                if (pullCustomProps != null)
                {
                    XmlNamespaceManager xmlNsManager = new XmlNamespaceManager(new NameTable());
                    xmlNsManager.AddNamespace("d", "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties");
                    xmlNsManager.AddNamespace("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");

                    XmlDocument customPropXml = new XmlDocument(new NameTable());
                    customPropXml.Load(pullCustomProps.GetStream());
                    // "all" does not look up a property of that name: it returns a new XML
                    // document whose root DocumentProperties holds one element per matching
                    // property.
                    if (propertyName == "all")
                    {
                        XmlDocument parentDocument = new XmlDocument();
                        XmlDeclaration xdecl = parentDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
                        XmlElement root = parentDocument.DocumentElement;
                        parentDocument.InsertBefore(xdecl, root);

                        // parentDocument
                        #region XML Output
                        XmlElement properties = parentDocument.CreateElement(string.Empty, "DocumentProperties", string.Empty);
                        parentDocument.AppendChild(properties);

                        // ChildNodes[1] is taken as the Properties element, the node after the XML
                        // declaration; when the part has no second node, only the empty root is
                        // returned.
                        if (customPropXml.ChildNodes[1] != null)
                            foreach (XmlNode customProperty in customPropXml.ChildNodes[1].ChildNodes)
                            {
                                // The name is read from the element's third attribute by position,
                                // not by attribute name.
                                string name = customProperty.Attributes[2].Value;
                                string value = customProperty.InnerText;
                                // Properties starting with "wmm_condition" are left out; of the
                                // rest, only names starting with "wordmailmerge" or "wmm" (any
                                // case) are kept. For example, WordMailMerge = "contact" yields
                                // the element WordMailMerge with the text "contact". The property
                                // name becomes the element name, so it has to be a valid XML name
                                // or CreateElement throws.
                                if (!name.ToLower().StartsWith("wmm_condition")) // WordMailMerge to custom type VELTEVIK
                                {
                                    if (name.ToLower().StartsWith("wordmailmerge") || name.ToLower().StartsWith("wmm")) // WordMailMerge to custom type MMC General
                                    {
                                        // <neu>
                                        XmlElement prop = parentDocument.CreateElement(string.Empty, name, string.Empty);
                                        XmlText textProp = parentDocument.CreateTextNode(value);
                                        prop.AppendChild(textProp);
                                        properties.AppendChild(prop);
                                        // </neu>
                                    }
                                }
                            }
                        return parentDocument.InnerXml;
                        #endregion
                    }
                    // Selects the property element whose name attribute equals propertyName
                    // exactly, in the custom-properties namespace registered as "d".
                    string xPathQry = string.Format("d:Properties/d:property[@name='{0}']", propertyName);
                    XmlNode prodProp = customPropXml.SelectSingleNode(xPathQry, xmlNsManager);
                    if (prodProp != null)
                    {
                        docPropValue = prodProp.InnerText;
                    }
                }
            }

            return docPropValue;
        }



        /// <summary>
		/// Custo method to read a core property from an Office 2007 docx.
		/// </summary>
		/// <param name="docstream"></param>
		/// <param name="propertyName"></param>
		/// <param name="propertyNameNew"></param>
		/// <returns></returns>
		public static string WDRetrieveCoreProperty(Stream docStream, string propertyName, string propertyNameNew)
        {
            // Looks in three places in turn: an unprefixed element under cp:coreProperties, any
            // element with that tag name in the extended properties, then the prefixed fallback
            // name under cp:coreProperties. The first hit wins; with no hit the result is "".
            try
            {
                string docPropValue = string.Empty;

                using (WordprocessingDocument doc = WordprocessingDocument.Open(docStream, false))
                {
                    //	cp: coreProperties;
                    //	xmlns:cp = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
                    //	
                    //	dc: creator
                    //	dc: description
                    //	dc: subject
                    //	dc: title
                    //	
                    //	dcterms: modified|dcterms: W3CDTF
                    //	dcterms: created|dcterms: W3CDTF
                    //	
                    //	xmlns: dcterms = "http://purl.org/dc/terms/"
                    //	xmlns: dc="http://purl.org/dc/elements/1.1/"

                    CoreFilePropertiesPart pullCoreProps = doc.CoreFilePropertiesPart;
                    ExtendedFilePropertiesPart pullExtProps = doc.ExtendedFilePropertiesPart;
                    XmlNamespaceManager xmlNsManager = new XmlNamespaceManager(new NameTable());
                    xmlNsManager.AddNamespace("cp", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
                    xmlNsManager.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
                    xmlNsManager.AddNamespace("dcterms", "http://purl.org/dc/terms/");

                    XmlDocument coreDocXml = new XmlDocument(new NameTable());
                    XmlDocument extDocXml = new XmlDocument();
                    // Both the core and the extended properties parts must be present; a package
                    // lacking either throws here and the exception passes to the caller.
                    coreDocXml.Load(pullCoreProps.GetStream());
                    extDocXml.Load(pullExtProps.GetStream());


                    // An unprefixed name in XPath matches only elements without a namespace. Core
                    // properties carry the dc or cp namespace, so named fields are usually found
                    // by the later lookups.
                    string xPathQry = string.Format("//cp:coreProperties/{0}", propertyName);
                    string xPathQryNew = string.Format("//cp:coreProperties/{0}", propertyNameNew);
                    XmlNode coreProp = coreDocXml.SelectSingleNode(xPathQry, xmlNsManager);
                    if (coreProp != null)
                    {
                        docPropValue = coreProp.InnerText;
                    }

                    else if (extDocXml.GetElementsByTagName(propertyName).Count > 0)
                    {
                        docPropValue = extDocXml.GetElementsByTagName(propertyName)[0].InnerText;
                    }


                    else if (propertyNameNew != "" && coreDocXml.SelectSingleNode(xPathQryNew, xmlNsManager) != null)
                    {
                        docPropValue = coreDocXml.SelectSingleNode(xPathQryNew, xmlNsManager).InnerText;
                    }

                }
                return docPropValue;
            }
            catch (Exception e)
            {
                // Rethrows to the caller; in ImportTemplate that catch only logs, and the
                // remaining fields stay "".
                throw e;
            }
        }
        /// <summary>
		/// Method to retrieve a list of all existing templates in the Crm.
		/// </summary>
		/// <returns></returns>
		public EntityCollection ExistingTemplates()
        {
            // Asks the server afresh on every call; PerformImport calls it once per run, the
            // update path up to twice per file, and the CreateNew loop once per number it tries.
            var query = new QueryExpression("alvoria_belmetix_dcptemplates");

            query.ColumnSet = new ColumnSet("alvoria_name", "statuscode", "statecode", "alvoria_entitytype", "alvoria_group");
            //nur die aktiven haben

            query.Criteria = new FilterExpression();
            // Only active records count, so an inactive template with the same key is neither
            // matched nor overwritten.
            query.Criteria.AddCondition(new ConditionExpression("statecode", ConditionOperator.Equal, "Active"));

            return iManagedConn.CrmCommunicator.RetrieveMultiple(query);
        }

        /// <summary>
        /// Returns true only when the entity's attribute metadata lists an attribute with exactly
        /// that logical name; any failed request returns false.
        /// </summary>
        private bool CheckFieldExists(string entityName, string fieldName)
        {
            try
            {

                RetrieveEntityRequest retrieveEntityRequest = new RetrieveEntityRequest()
                {
                    EntityFilters = EntityFilters.Attributes,
                    LogicalName = entityName
                };

                RetrieveEntityResponse retrieveEntityResponse = (RetrieveEntityResponse)iManagedConn.CrmCommunicator.Execute(retrieveEntityRequest);

                return retrieveEntityResponse.EntityMetadata.Attributes.FirstOrDefault(element => element.LogicalName == fieldName) != null;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import Error CheckFieldExists: " + ex.Message);
                return false;
            }
        }

        #endregion Methods
    }
}

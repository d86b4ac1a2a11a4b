/*
 * Imports Word template files as CRM template records, with each file attached as an annotation
 * and an optional rendered preview image. PerformImport takes one snapshot of the active
 * templates. For each file it builds a key from the file name, the WordMailMerge custom property
 * and the folder name. When that key, or a GUID prefix in the file name, matches an existing
 * record, it asks a TemplateOverwriteEvent handler or a dialog whether to overwrite, copy, skip or
 * cancel. That answer and the match result are left in instance fields that ImportTemplate reads,
 * so ImportTemplate's choice depends on what the loop last set. ImportTemplate reads document
 * properties through the Open XML helpers, creates or updates the record and its annotation, and
 * then hands the record to GeneratePreviewImage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using ALVORIA.CrmDataProvider.MetaData;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Aspose.Words;
using Aspose.Words.Saving;
using ZetaLongPaths;
using TemplateImportExport;
using MetaDataCollection = ALVORIA.CrmDataProvider.MetaData.MetaDataCollection;
using FileAccess = ZetaLongPaths.Native.FileAccess;
using MemoryBox = TemplateImportExport.TemplateImportManager.MemoryBox;
using MemoryBoxResult = TemplateImportExport.TemplateImportManager.MemoryBoxResult;
using MemoryBoxEventArgs = TemplateImportExport.TemplateImportManager.MemoryBoxEventArgs;
using CreateNewExistingArgs = global::TemplateImportManager.CreateNewExistingArgs;

namespace QuameRel {
  /// <summary>
  /// Imports Word templates into alvoria_belmetix_dcptemplates records, each with its file attached
  /// as an annotation. Per-file results are collected in TemplatesWithErrors, and the overall
  /// result is reported through ImportFinished.
  /// </summary>
  public class TemplateImportManager {
    /// <summary>
    /// Uploads a PNG of the template's first page as an annotation on a new alvoria_belmetixtemp
    /// record, then links that record from the template through alvoria_previewimageid. It runs
    /// only when the AutoMergeServerCore solution version is above 2017.183 and the
    /// DisableTemplatePreviewImageUpload setting is absent or "false".
    /// </summary>
    [MethodName("GeneratePreviewImage")]
    private void GeneratePreviewImage(string templatePath, Entity templateEntity, Guid templateID) {

      // The debugger handle is obtained only while debugging is active. Every later log call is
      // guarded by debug or an iDebugger null check, and the finally block stops member debugging
      // on every exit path, including the early returns.
      IDebugger iDebugger = null;
      if (Debugger.DebuggingIsActive) {
        iDebugger = Debugger.UserDebugger.StartMemberDebugging("GeneratePreviewImage", null);
      }
      var debug = Debugger.DebuggingIsActive && iDebugger != null;
      try {
        var version = new Version("2017.183");
        var liveVersion = new Version("0.0.0.0");

        if (debug)
          iDebugger.Information("VELTEVIK minimum version specified: " + version);

        if (debug)
          iDebugger.Information("Retrieve AutoMergeServerCore live version");

        var aMVersion =
          MsCrmLiveSolution.RetrieveLatestSolutions("AutoMergeServerCore", iManagedConn, false).Version;

        if (aMVersion == null) {
          if (debug)
            iDebugger.Information("No version number found, cancel preview image generation");
          return;
        }

        if (debug)
          iDebugger.Information("Got " + aMVersion);

        if (debug)
          iDebugger.Information("Trying to parse version");
        // The TryParse result is ignored. A string that does not parse leaves liveVersion null,
        // and a null liveVersion does not compare as greater below, so generation is skipped.
        Version.TryParse(aMVersion, out liveVersion);
        if (debug)
          iDebugger.Information("Got " + liveVersion);

        if (debug)
          iDebugger.Information("Reading settingskey");

        var disabelPreviewGeneration =  SimpleSettings.RetrieveSingleSettingsKey(eProduct.Titan, "DisableTemplatePreviewImageUpload", iManagedConn);

        if (debug)
          iDebugger.Information("Gotte value: " + disabelPreviewGeneration);

        // The check is case-sensitive. Only a missing key or the exact text "false" keeps
        // generation enabled, so "False", "true" or any other stored text disables it.
        var disabelPreviewGenerationBool = disabelPreviewGeneration != null && disabelPreviewGeneration != "false";
        if (debug)
          iDebugger.Information("Disabel preview image generation is " + disabelPreviewGenerationBool);

        
        if (liveVersion > version && !disabelPreviewGenerationBool) {
          if (debug)
            iDebugger.Information("Requirements met, live version is greater than " + version +
                                  " and disable preview generation is " + disabelPreviewGenerationBool);
          // templatePath is whatever ImportTemplate passes as template.ToString(). A path that
          // File.Exists does not find ends the method before any license or rendering work.
          if (!File.Exists(templatePath)) {
            if (iDebugger != null)
              iDebugger.Error("Template not existing - aborting");
            return;
          }
          Document doc;
          try {
            var _assembly = Assembly.GetExecutingAssembly();
            // Single throws when the assembly has no manifest resource whose name contains this
            // text, or has more than one. Either case lands in the catch below and aborts preview
            // generation before anything is written to the server.
            var resourceName = _assembly.GetManifestResourceNames().Single(asm => asm.Contains("Aspose.Words.lic"));
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            var license = new License();
            license.SetLicense(stream);
          }
          catch (Exception ex) {
            if (debug) {
              iDebugger.Error(ex);
              iDebugger.Information("Error getting aspose license. Abort");
            }
            return;
          }
          doc = null;
          try {
            if (iDebugger != null)
              iDebugger.Information("Creating new ASPOSE.Words document");
            doc = new Document(templatePath);
          }
          catch (Exception ex) {
            if (iDebugger != null)
              iDebugger.Error(ex);
            return;
          }
          // Only the first page is rendered: PageIndex is zero-based, and a PageCount of 1 limits
          // the output to a single PNG image.
          var imageOptions = new ImageSaveOptions(SaveFormat.Png);
          imageOptions.PageIndex = 0;
          imageOptions.PageCount = 1;
          if (iDebugger != null) {
            iDebugger.Information("Preview image file save format set to .emf");
            iDebugger.Information("Set page index and page count for the preview image");
          }

          try {
            if (iDebugger != null)
              iDebugger.Information("Starting to generate the preview image");
            if (iDebugger != null)
              iDebugger.Information("Starting to generate the preview image");
            // The image goes to a "PREVIEW IMAGES" folder under the user's temp path, with a fresh
            // GUID as its file name, so repeated imports write separate files.
            string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PREVIEW IMAGES");
            string thumbnailPath = System.IO.Path.Combine(tempPath, Guid.NewGuid().ToString() + ".png");
            if (!Directory.Exists(tempPath))
              Directory.CreateDirectory(tempPath);
            // Save with these options writes the PNG of page one to thumbnailPath. The file is
            // then read back twice, once for its size and once for its Base64 content.
            doc.Save(thumbnailPath, imageOptions);

            if (Debugger.DebuggingIsActive)
              ManagedConnection.Instance.DebugMsg("Creating belmetix temp setting for the preview image");
            var belmetixTempEntity = new Entity("alvoria_belmetixtemp");
            // postfixIndex is the length of the extension, dot included, counted from the last
            // dot. For "Offer.docx" (length 10, last dot at 5) it is 5, so the substring keeps the
            // first 5 characters and the preview name becomes "preview_Offer".
            var postfixIndex = ((String)templateEntity.Attributes["alvoria_name"]).Length -
                               ((String)templateEntity.Attributes["alvoria_name"]).LastIndexOf('.');
            var previewNamePart =
              "preview_" + ((String)templateEntity.Attributes["alvoria_name"]).Substring(0,
                ((String)templateEntity.Attributes["alvoria_name"]).Length - postfixIndex);
            belmetixTempEntity.Attributes.Add("alvoria_name", previewNamePart);
            // The holder record is created first because the annotation below needs its id as
            // objectid. The template update after that needs the same id for
            // alvoria_previewimageid.
            Guid belmetixTempId = iManagedConn.CrmCommunicator.Create(belmetixTempEntity);

            if (Debugger.DebuggingIsActive)
              ManagedConnection.Instance.DebugMsg("Creating annotation");
            var annotationEntity = new Entity("annotation");
            annotationEntity.Attributes.Add("objectid", new EntityReference("alvoria_belmetixtemp", belmetixTempId));
            annotationEntity.Attributes.Add("filename", previewNamePart + ".png");
            annotationEntity.Attributes.Add("filesize", File.ReadAllBytes(thumbnailPath).Length);
            annotationEntity.Attributes.Add("mimetype", "image/png");
            annotationEntity.Attributes.Add("subject", previewNamePart);
            annotationEntity.Attributes.Add("documentbody", Convert.ToBase64String(File.ReadAllBytes(thumbnailPath)));
            iManagedConn.CrmCommunicator.Create(annotationEntity);
            if (Debugger.DebuggingIsActive)
              ManagedConnection.Instance.DebugMsg("Updating template entity with preview image");
            // Update receives a new Entity that carries only the id and the lookup, so none of the
            // other attributes held in templateEntity are written again.
            templateEntity.Id = templateID;
            var templatEntity = new Entity(templateEntity.LogicalName, templateID);
            templatEntity.Attributes.Add("alvoria_previewimageid",
              new EntityReference("alvoria_belmetixtemp", belmetixTempId));
            iManagedConn.CrmCommunicator.Update(templatEntity);
          }
          catch (Exception ex) {
            // Any failure after the license and document load is logged and swallowed. Records
            // already created by then, such as the alvoria_belmetixtemp record, are left in place.
            if (iDebugger != null)
              iDebugger.Error(ex);
          }
        }
        else {
          if (debug)
            iDebugger.Information("Requirements not met, skipping preview image generation");
          return;
        }
        if (Debugger.DebuggingIsActive)
          if (iDebugger != null)
            iDebugger.Information("finished");
      }
      catch (Exception e) {
        // Handles failures outside the inner try blocks, such as the solution or settings lookups.
        // The exception and its inner chain are logged. It is rethrown only when
        // Debugger.ThrowOnException is set; otherwise the method returns without a preview.
        if (Debugger.DebuggingIsActive) {
          if (iDebugger != null) {
            iDebugger.Error(e);
            for (var ex = e.InnerException; ex != null; ex = ex.InnerException)
              iDebugger.InnerError(ex);
            iDebugger.LastException = e;
          }
        }
        if (Debugger.ThrowOnException)
          throw e;
        if (Debugger.DebuggingIsActive)
          if (iDebugger != null)
            iDebugger.Information("ExceptionHandling returning");
      }
      finally {
        if (Debugger.DebuggingIsActive)
          if (iDebugger != null)
            iDebugger.StopMemberDebugging();
      }
    }

    /// <summary>
    /// Fetches the document annotations attached to a template, which ImportTemplate uses to find
    /// the old file attachments before replacing them. The query keeps only annotations with
    /// isdocument true whose objectid equals the template's id. On any exception, including a null
    /// templateEntity, the method returns null unless Debugger.ThrowOnException makes it rethrow.
    /// </summary>
    [MethodName("GetAnnotations")]
    private DataCollection<Entity> GetAnnotations(Entity templateEntity) {

      IDebugger iDebugger = null;
      if (Debugger.DebuggingIsActive) {
        iDebugger = Debugger.UserDebugger.StartMemberDebugging("GetAnnotations", null);
      }
      var debug = Debugger.DebuggingIsActive && iDebugger != null;
      try {
        if (debug)
          iDebugger.Information("Creating RetrieveMultipleRequest for annotations of the template with the id " +
                                templateEntity.Id);
        var qe = new QueryExpression("annotation") {
          ColumnSet = new ColumnSet("annotationid", "documentbody", "filename", "createdon"),
          Criteria = new FilterExpression(LogicalOperator.And)
        };
        qe.Criteria.AddCondition("isdocument", ConditionOperator.Equal, true);
        qe.Criteria.AddCondition("objectid", ConditionOperator.Equal, templateEntity.Id);
        var retriveMulti = new RetrieveMultipleRequest {
          Query = qe
        };
      if (debug) iDebugger.Information("Query build and attached to the request");
        if (debug) iDebugger.Information("Executing query");

      var response = (RetrieveMultipleResponse)iManagedConn.CrmCommunicator.Execute(retriveMulti);

      if (debug)
        iDebugger.Information("Query executed successfully, got " + response.EntityCollection.Entities.Count +
                              " entities");
      if (Debugger.DebuggingIsActive)
        if (iDebugger != null)
          iDebugger.Information("finished");
      return response.EntityCollection.Entities;
    }
    catch (Exception e) {
      if (Debugger.DebuggingIsActive) {
        if (iDebugger != null) {
          iDebugger.Error(e);
          for (var ex = e.InnerException; ex != null; ex = ex.InnerException)
            iDebugger.InnerError(ex);
          iDebugger.LastException = e;
        }
      }
      if (Debugger.ThrowOnException)
        throw e;
      if (Debugger.DebuggingIsActive)
        if (iDebugger != null)
          iDebugger.Information("ExceptionHandling returning");
    }
    finally {
      if (Debugger.DebuggingIsActive)
        if (iDebugger != null)
          iDebugger.StopMemberDebugging();
    }
    return null;
    }

    /// <summary>
    /// Raised once per PerformImport run. After the loop it carries GlobalSuccess and
    /// TemplatesWithErrors; when an exception escapes the loop it carries false and null.
    /// </summary>
    public event EventHandler<TemplateImportFinishedEventArgs> ImportFinished;
    /// <summary>
    /// UpdateProgress is raised before each file's import with a "current/total" text.
    /// TemplateOverwriteEvent lets a handler answer the overwrite question instead of the dialog.
    /// CreateNewEvent reports the name chosen for a copy.
    /// </summary>
    public event EventHandler<ProgressEventArgs> UpdateProgress;
    public event EventHandler<MemoryBoxEventArgs> TemplateOverwriteEvent;
    public event EventHandler<CreateNewExistingArgs> CreateNewEvent;
    /// <summary>
    /// Metadata is loaded here with on-demand loading switched on. This gives ImportTemplate the
    /// entity list it uses to turn a numeric group folder name into an object type code.
    /// </summary>
    public TemplateImportManager(ManagedConnection _iManagedConn) {
      iManagedConn = _iManagedConn;
      TemplatesWithErrors = new Dictionary<string, string>();
      // Load metadata
      MetaDataManager.Instance.LoadOnDemandRequired = true;
      ptmcrmMetaCollection = MetaDataManager.Instance.GetMetaData(iManagedConn);
    }

    /// <summary>
    /// Templates can also be set later through the Templates property. PerformImport iterates
    /// files, so a null array throws inside its try and ends the run with ImportFinished(false,
    /// null).
    /// </summary>
    public TemplateImportManager(ManagedConnection _iManagedConn, ZlpFileInfo[] _templates)
      : this(_iManagedConn) {
      files = _templates;

      // Load metadata
      MetaDataManager.Instance.LoadOnDemandRequired = true;
      ptmcrmMetaCollection = MetaDataManager.Instance.GetMetaData(iManagedConn);
    }

    public TemplateImportManager(ManagedConnection _iManagedConn, ZlpFileInfo[] _templates, System.Enum _overwriteExistingTemplates)
      : this(_iManagedConn) {
      files = _templates;
      memoryBox.lastResult = (MemoryBoxResult)_overwriteExistingTemplates;
      // Load metadata
      MetaDataManager.Instance.LoadOnDemandRequired = true;
      ptmcrmMetaCollection = MetaDataManager.Instance.GetMetaData(iManagedConn);
    }

    //Properties
    public ZlpFileInfo[] Templates {
      get { return files; }
      // Setting null stores null in files and then throws on files.Length. The empty catch
      // swallows that exception, so totalRecords keeps its previous value.
      set {
        try {
          files = value;
          totalRecords = files.Length;
        }
        catch (Exception) {
        }
      }
    }

    public int CurrentRecordNumber {
      // PerformImport and ImportDirectory each increment currentRecord once per file, skipped .dot
      // files included. It is never reset, so it keeps counting across calls on the same instance.
      get { return currentRecord; }
    }

    public Exception LastException {
      // The getter returns the most recent entry, so at least one exception must have been
      // recorded before it is read. The private setter appends rather than replaces, so
      // ExecptionList keeps the whole history.
      get { return (Exception)exceptionList[exceptionList.Count - 1]; }
      private set { exceptionList.Add(value); }
    }

    public ArrayList ExecptionList {
      get { return exceptionList; }
    }

    public Dictionary<String, String> TemplatesWithErrors { get; private set; }
    public bool GlobalSuccess { get; private set; }
    private String newFilename { get; set; }

    //Helpers
    private Guid templateGuidFromName = Guid.Empty;

    /// <summary>
    /// templateList holds one key per active template: alvoria_name, alvoria_entitytype and
    /// alvoria_group concatenated with no separator. list_template_guids holds the ids of the same
    /// records. PerformImport appends to both at its start.
    /// </summary>
    private List<string> templateList = new List<string>();

    List<Guid> list_template_guids = new List<Guid>();

    private MemoryBox memoryBox = new MemoryBox();

    private int totalRecords;
    private int currentRecord;
    private bool templateExsits;
    private bool templateNameHasGuid;
    private EntityCollection existingTemplates;
    private MetaDataCollection ptmcrmMetaCollection;

    private MemoryBoxResult memoryBox_result;
    private ArrayList exceptionList = new ArrayList();

    //Template files
    private ZlpFileInfo[] files;
    /// <summary>
    /// Limits the debug listing of every existing record in ImportTemplate to the first update on
    /// this instance.
    /// </summary>
    private bool existingTemplatesLogged = false;

    private ManagedConnection iManagedConn;

    /// <summary>
    /// Imports each entry of files in order. For each file it builds a match key, asks whether to
    /// overwrite when a match exists, calls ImportTemplate, and folds the result into
    /// GlobalSuccess. Failures are recorded by full path in TemplatesWithErrors.
    /// </summary>
    public void PerformImport() {
      if (Debugger.DebuggingIsActive) {
        ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport");
      }
      GlobalSuccess = true;
      try {
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg(string.Format("Import {0} Templates", files.Length));
        }

        // The snapshot of existing templates is taken once, before the loop, so records created
        // during this run are not in templateList. ImportTemplate queries the server again when it
        // needs the current set.
        existingTemplates = ExistingTemplates();
          foreach (var existingTemplate in existingTemplates.Entities) {
          templateList.Add(existingTemplate.GetAttributeValue<String>("alvoria_name") + existingTemplate.GetAttributeValue<String>("alvoria_entitytype") + existingTemplate.GetAttributeValue<String>("alvoria_group"));
          list_template_guids.Add(existingTemplate.Id);
        }
          foreach (ZlpFileInfo template in files) {
          currentRecord++;
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("loop: " + currentRecord);
          }
          // The test uses Contains rather than equality, so ".dotx" and ".dotm" are skipped as
          // well as ".dot". Skipped files are counted in currentRecord but raise no progress event
          // and are not imported.
          if (template.Extension.Contains(".dot")) {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("NO_DSO - cancel dot template");
            }
            continue;
          }

          var filename = template.Name;
          templateNameHasGuid = false;
          //Strip out templateGUID and "-" if present
          if (filename.Length > 36 && Guid.TryParse(template.Name.Substring(0, 36), out templateGuidFromName)) {
            filename = template.Name.Substring(37);
            templateGuidFromName = Guid.Parse(template.Name.Substring(0, 36));
            if (templateGuidFromName != Guid.Empty) {
              templateNameHasGuid = true;
            }
          }
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("after find guid");
            ManagedConnection.Instance.DebugMsg("extension: " + template.Extension);
            ManagedConnection.Instance.DebugMsg("filename: " + template.Name);
          }
          string re = "";
          FileStream mytemplate = null;
          try {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("create filestream");
            }
            // The file is opened read-only and exclusively (FileShare.None) through a long-path
            // handle, so paths beyond the classic length limit can be read.
            mytemplate = new FileStream(template.CreateHandle(Native.CreationDisposition.OpenExisting, FileAccess.GenericRead, Native.FileShare.None), System.IO.FileAccess.Read);
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("create filestream success");
            }
            // The key mirrors templateList: the stripped file name, then the WordMailMerge custom
            // property, then the parent folder name. For "Offer.docx" with property "account" in
            // folder "Sales" the key is "Offer.docxaccountSales". If reading fails, the catch
            // leaves re empty.
            re = filename + WDRetrieveCustomProperty(mytemplate, "WordMailMerge") + template.Directory.Name;
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("filetocompare: " + re);
            }
            
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("filestream disposed");
            }
          }
          catch (Exception e) {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("ReadCustomProperties Error: " + e.Message);
            }
          }
          finally {
            if (mytemplate != null) {
              mytemplate.Close();
              mytemplate.Dispose();
            }
          }

          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("templatelist contains: " + templateList.Contains(re));
          }

          //check the templatelist for an annomally and if found call dialog
          if (templateList.Contains(re)) {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("call show memory dialog function");
            }
            // A subscribed handler answers through tempArgs.Result and may supply newFilename;
            // without a handler the modal dialog asks. When the handler leaves Result at None and
            // the entry assembly name matches *InstallerService*, the answer becomes CreateNew.
            // Otherwise None is kept, and ImportTemplate then neither updates nor creates anything
            // for this file and reports success.
            if (TemplateOverwriteEvent != null) {
              try {
                var tempArgs = new MemoryBoxEventArgs(filename, templateGuidFromName);
                TemplateOverwriteEvent(this, tempArgs);
                if (tempArgs.Result == MemoryBoxResult.None)
                  if (System.Extensions.Like(Assembly.GetEntryAssembly().FullName, "*InstallerService*")) {
                    ManagedConnection.Instance.DebugMsg("!!!!!!!!!!!!!!!!!   INSIDE THE FALLBACK  !!!!!!!!!!!!!!!!! THIS IS NOT SUPPOSED TO HAPPEN");
                    memoryBox_result = MemoryBoxResult.CreateNew;
                  }
                  else {
                    memoryBox_result = MemoryBoxResult.None;
                  }
                else {
                  memoryBox_result = tempArgs.Result;
                  newFilename = tempArgs.newFilename;
                }
              }
              catch (Exception e) {
                // The handler's exception is rethrown with only its message. It leaves the loop
                // and reaches the outer catch, so the whole run ends with ImportFinished(false,
                // null).
                throw new Exception(e.Message);
              }
            }
            else {
              memoryBox_result = memoryBox.ShowMemoryDialog("Template: " + filename + "\n Do you want to owerrite the Template?", "Template already exsits");
            }

            // Cancel stops the loop. This file and all remaining files are left unimported, and
            // ImportFinished still reports the results collected so far.
            if (memoryBox_result == MemoryBoxResult.Cancel) {
              break;
            }
            templateExsits = true;
          }
          //guid matching
          else if (templateNameHasGuid && list_template_guids.Contains(templateGuidFromName)) {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("guid found, call show memory dialog function");
            }
            // This is the second way a file is treated as existing: the GUID from its file name
            // equals an active record's id even though the name key did not match. Unlike the
            // first branch, a None answer here is never turned into CreateNew.
            if (TemplateOverwriteEvent != null) {
              try {
                var tempArgs = new MemoryBoxEventArgs(filename, templateGuidFromName);
                TemplateOverwriteEvent(this, tempArgs);
                if (tempArgs.Result == MemoryBoxResult.None)
                  memoryBox_result = MemoryBoxResult.None;
                else {
                  memoryBox_result = tempArgs.Result;
                  newFilename = tempArgs.newFilename;
                }
              }
              catch (Exception e) {
                throw new Exception(e.Message);
              }
            }
            else {
              memoryBox_result = memoryBox.ShowMemoryDialog("Template: " + filename + "\n Do you want to owerrite the Template?", "Template already exsits");
            }

            if (memoryBox_result == MemoryBoxResult.Cancel) {
              break;
            }
            templateExsits = true;
          }
          else {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("set template exists to false");
            }
            // Neither check matched, so ImportTemplate will create a new record for this file.
            templateExsits = false;
          }
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("call updateprogress:" + (UpdateProgress != null));
          }
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("files length: " + files.Length);
          }
          if (UpdateProgress != null) {
            // The total shown is files.Length, which includes the skipped .dot files.
            UpdateProgress(this, new ProgressEventArgs("Import Template " + currentRecord + "/" + files.Length, true));
          }
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("after call updateprogress");
          }

          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport file " + template.FullName);
          }
          var success = false;
          var errorMessage = "No Error Message available";
          try {
            // ImportTemplate returns false with a message for the failures it handles. Anything it
            // throws is turned here into a failure for this file only, and the loop goes on with
            // the next file.
            success = ImportTemplate(template, out errorMessage);
          }
          catch (Exception e) {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("PerformImport Error: " + e.Message + Environment.NewLine + e.StackTrace);
            }
            success = false;
            errorMessage = e.Message;
          }
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport file finished: " + template.FullName);
          }

          // GlobalSuccess starts true and is combined with AND with each file's result, so one
          // failed file makes the run report false. Skipped files leave it unchanged.
          GlobalSuccess &= success;

          if (!success) {
            // Dictionary.Add throws when the same full path appears twice. That exception reaches
            // the outer catch, which raises ImportFinished(false) once and returns.
            TemplatesWithErrors.Add(template.FullName, errorMessage);
          }
        }
      }
      catch (Exception ex) {
        LastException = ex;
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("PerformImport Error: " + ex.Message);
        }
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("PerformImport StackTrace: " + ex.StackTrace);
        }
        GlobalSuccess = false;
        if (ImportFinished != null) {
          ImportFinished(this, new TemplateImportFinishedEventArgs(false, null));
        }
        return;
      }

      if (Debugger.DebuggingIsActive) {
        ManagedConnection.Instance.DebugMsg("TemplateImportManager.PerformImport finished");
      }
      if (ImportFinished != null) {
        ImportFinished(this, new TemplateImportFinishedEventArgs(GlobalSuccess, TemplatesWithErrors));
      }
    }

    /// <summary>
    /// Imports every file under the directory, subfolders included, with no .dot filter, no
    /// match-key check and no overwrite question. ImportTemplate still reads templateExsits and
    /// memoryBox_result, which this method does not set; on a fresh instance templateExsits is
    /// false, so each file is created as a new record. An exception from ImportTemplate, or a path
    /// already present in TemplatesWithErrors, ends the loop and returns false. ImportFinished is
    /// not raised.
    /// </summary>
    public bool ImportDirectory(ZlpDirectoryInfo directory) {
      var globalSuccess = true;
      try {
        var directoryFiles = directory.GetFiles("*", SearchOption.AllDirectories);
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg(string.Format("Import {0} Templates", directoryFiles.Length));
        }
        foreach (ZlpFileInfo template in directoryFiles) {
          currentRecord++;

          var success = false;
          var errorMessage = "noerror";
          success = ImportTemplate(template, out errorMessage);
          globalSuccess &= success;
          if (!success) {
            TemplatesWithErrors.Add(template.FullName, errorMessage);
          }
        }
      }
      catch (Exception ex) {
        LastException = ex;
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("PerformImport Error: " + ex.Message);
        }
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("PerformImport StackTrace: " + ex.StackTrace);
        }
        return false;
      }
      return globalSuccess;
    }

    /// <summary>
    /// Builds the template record from the file's properties and then creates it, updates it, skips
    /// it or copies it, depending on templateExsits and memoryBox_result. Returns false with a
    /// message when the file is not a VELTEVIK template or when the attributes cannot be built.
    /// </summary>
    public bool ImportTemplate(ZlpFileInfo template, out string errorMessage) {
      if (Debugger.DebuggingIsActive) {
        ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import");
      }
      string name = "";
      string fullname = "";
      string group = "";
      string entitytype = "";

      fullname = template.FullName;
      name = template.Name;
      group = template.Directory.Name;

      // This is the same GUID-prefix strip as in PerformImport, so name is the bare file name used
      // for alvoria_name and for matching. It also overwrites templateGuidFromName, setting it to
      // empty when the prefix does not parse.
      if (name.Length > 36 && Guid.TryParse(name.Substring(0, 36), out templateGuidFromName)) {
        name = name.Substring(37);
      }

      Entity templateEntity = new Entity();
      templateEntity.LogicalName = "alvoria_belmetix_dcptemplates";
      // The request gets templateEntity as its target now. Attributes and the Id set further down
      // go onto the same object, so the create requests below send them.
      CreateRequest request = new CreateRequest();
      request.Target = templateEntity;

      // Names starting with "~$" are the owner files Word keeps beside open documents. They are
      // skipped and counted as success.
      if (name.StartsWith("~$")) {
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg(string.Format("PerformImport - {0} - skipped! It's a temporary file.", fullname));
        }
        errorMessage = "noerror";
        return true;
      }

      string labeltemplate = "";
      string keywords = "";
      string comments = "";
      string subject = "";
      string company = "";
      string manager = "";
      string checksum = "";
      string label = "";
      string properties = "";
      string category = "";
      string base64data;
      // Only .docx and .docm files have their properties read. Files with other extensions skip
      // this block, keep an empty entity type and empty properties, and are still uploaded.
      if (template.Extension.Contains("docx") || template.Extension.Contains("docm")) {
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import DOCX!!!!");
        }

        //get summaryProperties
        FileStream mytemplate = new FileStream(template.CreateHandle(Native.CreationDisposition.OpenExisting, FileAccess.GenericRead, Native.FileShare.Read), System.IO.FileAccess.Read);
        // WordMailMerge holds the entity type. When it is empty, the file is rejected below as not
        // a template.
        entitytype = WDRetrieveCustomProperty(mytemplate, "WordMailMerge");

        // A purely numeric folder name above 10000 is replaced by the ObjectTypeCode of the entity
        // named in WordMailMerge, taken from the loaded metadata. Folder "10025" with a matching
        // entity becomes that entity's type code as text, or null when it has none. Folder "5", a
        // non-numeric name, or no matching entity keeps the folder name.
        int groupAsInt = -1;
        try {
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("Try to parse group folder name to integer");
          }
          if (Int32.TryParse(group, out groupAsInt)) {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("Parse succeded, got: " + groupAsInt);
              ManagedConnection.Instance.DebugMsg("Check if value is greater than 10000");
            }
            if (groupAsInt > 10000) {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg("Value is greater than 10000, proceed with metadata");
              }
              if (ptmcrmMetaCollection != null) {
                if (Debugger.DebuggingIsActive) {
                  ManagedConnection.Instance.DebugMsg("Metadata collection not empty, searching for matching entity");
                }
                EntityMetadata originalEntity = ptmcrmMetaCollection.Entities.FirstOrDefault(x => x.LogicalName == entitytype);
                if (originalEntity != null) {
                  if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg("Found matching entity, setting new group");
                  }
                  group = !originalEntity.ObjectTypeCode.HasValue ? null : originalEntity.ObjectTypeCode.Value.ToString();
                  if (Debugger.DebuggingIsActive) {
                    ManagedConnection.Instance.DebugMsg("Newly set group is " + group);
                  }
                }
              }
            }
          }
          else {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("Parse failed, proceed with original group name");
            }
          }
        }
        catch (Exception ex) {
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg(ex.Message);
          }
        }

        // The entity type check comes after the group lookup. An empty WordMailMerge ends the
        // import of this file with a failure message.
        if (String.IsNullOrEmpty(entitytype)) {
          errorMessage = "No valid veltevik template";
          return false;
        }
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import entity type: " + entitytype);
        }

        try {
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read summaryprops");
          }
          // Each call opens the package again from the same stream. An exception from any read is
          // only logged, and that property and every property after it keep their empty defaults.
          manager = WDRetrieveCoreProperty(mytemplate, "Manager", "");
          keywords = WDRetrieveCoreProperty(mytemplate, "Keywords", "cp:keywords");
          comments = WDRetrieveCoreProperty(mytemplate, "Comments", "dc:description");
          company = WDRetrieveCoreProperty(mytemplate, "Company", "");
          category = WDRetrieveCoreProperty(mytemplate, "Category", "cp:category");
          subject = WDRetrieveCoreProperty(mytemplate, "Subject", "dc:subject");
          labeltemplate = WDRetrieveCustomProperty(mytemplate, "WordMailMergeLabelTemplate");
          properties = WDRetrieveCustomProperty(mytemplate, "all");
        }
        catch (Exception e) {
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import error read summary props " + e.Message);
          }
        }
        finally {
          mytemplate.Close();
          mytemplate.Dispose();
        }
      }
      // The whole file is read into memory and Base64-encoded, because every create or update
      // branch below stores it as an annotation documentbody.
      if (Debugger.DebuggingIsActive) {
        ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import read file");
      }
      //get base64 data
      base64data = Convert.ToBase64String(template.ReadAllBytes());

      try {
        // The owner is set to the current user unless the setting holds a non-blank value other
        // than "false". The comparison is case-insensitive, so "FALSE" still sets the owner, while
        // "true" leaves the owner unchanged.
        var doNotOverwriteOwnerOnImport = SimpleSettings.RetrieveSingleSettingsKey(eProduct.Titan, "doNotOverwriteOwnerOnImport", iManagedConn);
        templateEntity.Attributes.Add("alvoria_name", name);
        templateEntity.Attributes.Add("alvoria_entitytype", entitytype);
        templateEntity.Attributes.Add("alvoria_group", group);
        templateEntity.Attributes.Add("alvoria_keywords", keywords);
        templateEntity.Attributes.Add("alvoria_manager", manager);
        templateEntity.Attributes.Add("alvoria_subject", subject);
        templateEntity.Attributes.Add("alvoria_category", category);
        templateEntity.Attributes.Add("alvoria_checksum", checksum);
        templateEntity.Attributes.Add("alvoria_comments", comments);
        templateEntity.Attributes.Add("alvoria_company", company);
        if (String.IsNullOrWhiteSpace(doNotOverwriteOwnerOnImport) || doNotOverwriteOwnerOnImport.ToLower() == "false") {
          templateEntity.Attributes.Add("ownerid",
            new EntityReference("systemuser", iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId));
        }
        templateEntity.Attributes.Add("alvoria_properties", properties);
        // alvoria_labeltemplate is written only when the field exists in the target
        // organisation's schema, so the import also works on systems that lack it.
        if (CheckFieldExists(templateEntity.LogicalName, "alvoria_labeltemplate")) {
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import Labeltemplate: " + labeltemplate);
          }
          // Only the text "true", in any case, marks a label template. A missing property reads as
          // empty and gives false.
          if (labeltemplate.ToLower() == "true") {
            templateEntity.Attributes.Add("alvoria_labeltemplate", true);
          }
          else {
            templateEntity.Attributes.Add("alvoria_labeltemplate", false);
          }
        }
        else {
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import Field: alvoria_labeltemplate does not exists");
          }
        }
      }

      catch (Exception e) {
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("Template Entity Attributes error: " + e.Message);
        }
        errorMessage = e.Message;
        return false;
      }
      CreateResponse createResponse = null;
      Entity templateEntityExecuted = null;

      try {
        // templateExsits and memoryBox_result come from PerformImport's decision for this file. No
        // leaves the record untouched and succeeds, Yes updates the matched record and replaces
        // its file, and CreateNew adds a renamed copy. Any other value does nothing and, like No,
        // returns success.
        if (templateExsits) {
          if (memoryBox_result == MemoryBoxResult.No) {
            errorMessage = "noerror";
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("template exists and no overwrite. return from importtemplate");
            }
            return true; //just pass and return
          }
          if (memoryBox_result == MemoryBoxResult.Yes) {
            var doNotOverwriteOwnerOnImport = SimpleSettings.RetrieveSingleSettingsKey(eProduct.Titan, "doNotOverwriteOwnerOnImport", iManagedConn);
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import update template in crm");
            }
            Entity templateEntityExisting = null;
            try {
              if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Searching for template name:" + name + " type:" + entitytype + " group:" + group);
                if (!existingTemplatesLogged) {
                  foreach (var temp in ExistingTemplates().Entities) {
                    if (Debugger.DebuggingIsActive)
                      ManagedConnection.Instance.DebugMsg("Iterate existing name:" + temp.GetAttributeValue<String>("alvoria_name") + "  type:" + temp.GetAttributeValue<String>("alvoria_entitytype") + "  group:" + temp.GetAttributeValue<String>("alvoria_group"));
                  }
                  existingTemplatesLogged = true;
                }
              // A fresh query finds the record by the same name, type and group key, or by id when
              // the file name carried a GUID. SingleOrDefault throws when two records match. That
              // exception and the explicit not-found exception are both only logged by the catch,
              // which leaves templateEntityExisting null.
              templateEntityExisting =
                ExistingTemplates().
                Entities.
                  SingleOrDefault(d => d.GetAttributeValue<String>("alvoria_name") + d.GetAttributeValue<String>("alvoria_entitytype") + d.GetAttributeValue<String>("alvoria_group") == name + entitytype + group
                  || (templateNameHasGuid && d.Id == templateGuidFromName));
              if (templateEntityExisting == null) {
                var message = string.Format("Template not found on target system! name:{0} type:{1} group:{2} templateGuid:{3} ", name, entitytype, group, templateGuidFromName);
                if (Debugger.DebuggingIsActive)
                  ManagedConnection.Instance.DebugMsg(message);
                throw new Exception(message);
              }
            }
            catch (Exception f) {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg(f.Message);
              }
            }
            if (templateEntityExisting != null) {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import delete existing template in crm");
              }
            }
            else if (templateNameHasGuid) {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import delete existing template in crm (same guid)");
              }
            }
            //update
            if (templateEntityExisting != null) {
              // The update writes every attribute built above, including alvoria_name and the
              // optional ownerid, onto the matched record's id.
              templateEntity.Id = templateEntityExisting.Id;
              var update = new UpdateRequest();
              update.Target = templateEntity;
              iManagedConn.CrmCommunicator.Execute(update);
            }

            //Delete present annotation
            DataCollection<Entity> appropriateAnnotations = GetAnnotations(templateEntityExisting);

            // The old attachments are fetched before the new annotation is created, so the list
            // cannot contain the new one.
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import create template in crm");
            }
            // Setting templateEntityExecuted marks this as the update path, so the preview at the
            // end is generated for the existing record and its id.
            templateEntityExecuted = templateEntityExisting;
            //create annotation for template
            Entity annotation = new Entity();
            annotation.LogicalName = "annotation";
            annotation.Attributes.Add("isdocument", true);
            annotation.Attributes.Add("filename", name);
            annotation.Attributes.Add("mimetype", "application/msword");
            annotation.Attributes.Add("documentbody", base64data);
            if (String.IsNullOrEmpty(doNotOverwriteOwnerOnImport) || doNotOverwriteOwnerOnImport.ToLower() == "false") {
              annotation.Attributes.Add("ownerid",
                new EntityReference("systemuser", iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId));
            }
            // When no existing record was found, templateEntityExisting is null and this line
            // throws NullReferenceException, which the catch below reports as a failure for the
            // file.
            annotation.Attributes.Add("objectid",
                new EntityReference(templateEntityExisting.LogicalName, templateEntityExisting.Id));

            CreateRequest cr = new CreateRequest();
            cr.Target = annotation;
            try {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation");
              }
              iManagedConn.CrmCommunicator.Execute(cr);

              // The old annotations are deleted only after the new one was created, so if the
              // create throws, the old file stays attached.
              appropriateAnnotations.ToList().ForEach(x => iManagedConn.CrmCommunicator.Delete(x.LogicalName, x.Id));
            }
            catch (Exception e) {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation error " + e.Message);
              }
              throw e;
            }
          }
          if (memoryBox_result == MemoryBoxResult.CreateNew) {
            var doNotOverwriteOwnerOnImport = SimpleSettings.RetrieveSingleSettingsKey(eProduct.Titan, "doNotOverwriteOwnerOnImport", iManagedConn);
            //create a new one
            var count = 1;
            // Finds the first free copy name by counting up. For "Offer.docx" it checks
            // "Offer(1).docx", then "Offer(2).docx", as long as each exists with the same type and
            // group. Single throws when no record matches, or when several do. The catch then uses
            // that count and sets count to 0 to end the loop. Each step queries the server again.
            while (count >= 1) {
              try {
                ExistingTemplates().
                Entities.
                  Single(d => d.GetAttributeValue<String>("alvoria_name") + d.GetAttributeValue<String>("alvoria_entitytype") + d.GetAttributeValue<String>("alvoria_group")
                              == name.Substring(0, name.Length - template.Extension.Length) + "(" + count + ")" + template.Extension + entitytype + group);
                count++;
              }
              catch (Exception) {
                templateEntity["alvoria_name"] = name.Substring(0, name.Length - template.Extension.Length) + "(" + count + ")" + template.Extension;
                // A newFilename from the overwrite handler replaces the numbered name. It carries
                // no extension, so the file's extension is appended.
                if (!String.IsNullOrWhiteSpace(newFilename)) {
                  templateEntity["alvoria_name"] = newFilename + template.Extension;
                }
                // CreateNewEvent is raised only when a handler is subscribed to it.
                if (CreateNewEvent != null)
                  CreateNewEvent(this, new CreateNewExistingArgs(templateEntity["alvoria_name"].ToString()));
                count = 0;
              }
            }

            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import create new template with same name in crm");
            }
            // The create first uses the GUID from the file name as the record id. If that request
            // throws for any reason, the id is cleared and the same request is sent again, so the
            // server assigns an id. The plain create branch below uses the same pattern.
            if (templateNameHasGuid) {
              try {
                templateEntity.Id = templateGuidFromName;
                createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(request);
              }
              catch (Exception) {
                templateEntity.Id = Guid.Empty;
                createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(request);
              }
            }
            else {
              createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(request);
            }
            //create annotation for template
            Entity annotation = new Entity();
            annotation.LogicalName = "annotation";
            annotation.Attributes.Add("isdocument", true);
            // The copy's annotation takes the new numbered name as its file name, while the plain
            // create branch below uses the original name.
            annotation.Attributes.Add("filename", templateEntity["alvoria_name"]);
            annotation.Attributes.Add("mimetype", "application/msword");
            annotation.Attributes.Add("documentbody", base64data);
            if (String.IsNullOrWhiteSpace(doNotOverwriteOwnerOnImport) || doNotOverwriteOwnerOnImport.ToLower() == "false") {
              annotation.Attributes.Add("ownerid",
                new EntityReference("systemuser", iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId));
            }
            annotation.Attributes.Add("objectid",
               new EntityReference(templateEntity.LogicalName, createResponse.id));

            CreateRequest cr = new CreateRequest();
            cr.Target = annotation;
            try {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation");
              }
              iManagedConn.CrmCommunicator.Execute(cr);
            }
            catch (Exception e) {
              if (Debugger.DebuggingIsActive) {
                ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation error " + e.Message);
              }
              throw e;
            }
          }
        }

        //no existing template
        else {
          // No match was found in PerformImport, so a new record is created from the built
          // attributes and its file is attached as an annotation.
          var doNotOverwriteOwnerOnImport = SimpleSettings.RetrieveSingleSettingsKey(eProduct.Titan, "doNotOverwriteOwnerOnImport", iManagedConn);
          //create new template
          if (Debugger.DebuggingIsActive) {
            ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import create template in crm");
          }
          if (templateNameHasGuid) {
            try {
              templateEntity.Id = templateGuidFromName;
              createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(request);
            }
            catch (Exception) {
              templateEntity.Id = Guid.Empty;
              createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(request);
            }
          }
          else {
            createResponse = (CreateResponse)iManagedConn.CrmCommunicator.Execute(request);
          }
          //create annotation for template
          Entity annotation = new Entity();
          annotation.LogicalName = "annotation";
          annotation.Attributes.Add("isdocument", true);
          annotation.Attributes.Add("filename", name);
          annotation.Attributes.Add("mimetype", "application/msword");
          annotation.Attributes.Add("documentbody", base64data);
          if (String.IsNullOrWhiteSpace(doNotOverwriteOwnerOnImport) || doNotOverwriteOwnerOnImport.ToLower() == "false") {
            annotation.Attributes.Add("ownerid",
              new EntityReference("systemuser", iManagedConn.CrmCommunicator.GetCurrentCrmUser().UserId));
          }
          annotation.Attributes.Add("objectid",
              new EntityReference(templateEntity.LogicalName, createResponse.id));
          CreateRequest cr = new CreateRequest();
          cr.Target = annotation;
          try {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation");
            }
            iManagedConn.CrmCommunicator.Execute(cr);
          }
          catch (Exception e) {
            if (Debugger.DebuggingIsActive) {
              ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import add annotation error " + e.Message);
            }
            throw e;
          }
        }
        // After a create only createResponse is set, and after an update only
        // templateEntityExecuted, so the preview is generated for the record that was just
        // written. The No answer and unmatched results set neither, so they get no preview.
        if (templateEntityExecuted == null && createResponse != null) {
          GeneratePreviewImage(template.ToString(), templateEntity, createResponse.id);
        }
        else if (createResponse == null && templateEntityExecuted != null) {
          GeneratePreviewImage(template.ToString(), templateEntityExecuted, templateEntityExecuted.Id);
        }

      }
      catch (SoapException ex) {
        // Both handlers record the exception, pass its message back and return false, so
        // PerformImport lists the file in TemplatesWithErrors and goes on.
        LastException = ex;
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("Template Entity could not be created error: " + ex.Message);
        }
        errorMessage = ex.Message;
        return false;
      }
      catch (Exception ex) {
        LastException = ex;
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("Template Entity could not be created error: " + ex.Message);
        }
        errorMessage = ex.Message;
        return false;
      }
      finally {
        // Runs on every exit from the create and update block, including the No return, after
        // GeneratePreviewImage has already read alvoria_name.
        templateEntity.Attributes.Clear();
      }
      errorMessage = "noerror";
      return true;
    }

    /// <summary>
    /// Reads one custom document property from a Word package and returns its inner text. The
    /// result is an empty string when the package has no custom properties part or no property of
    /// that name. The name "all" instead returns an XML string with a DocumentProperties root that
    /// holds one element per selected property.
    /// </summary>
    public static String WDRetrieveCustomProperty(Stream docStream, String propertyName) {
      String returnString = string.Empty;
      using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(docStream, false)) {
        CustomFilePropertiesPart customProps = wordDoc.CustomFilePropertiesPart;
        if (customProps != null) {
          NameTable nt = new NameTable();
          XmlNamespaceManager nsManager = new XmlNamespaceManager(nt);
          nsManager.AddNamespace("d", "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties");
          nsManager.AddNamespace("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
          XmlDocument customXml = new XmlDocument(nt);
          // customXml shares its name table with nsManager, so the d: and vt: prefixes resolve in
          // the XPath query below.
          customXml.Load(customProps.GetStream());

          if (propertyName == "all") {
            XmlDocument xmldoc = new XmlDocument();
            XmlDeclaration dec = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlElement root = xmldoc.DocumentElement;
            xmldoc.InsertBefore(dec, root);
            XmlElement properties = xmldoc.CreateElement(string.Empty, "DocumentProperties", string.Empty);
            xmldoc.AppendChild(properties);


            // ChildNodes[1] is the root element when the part starts with an XML declaration, and
            // each property's name is taken from its third attribute. Only names starting with
            // "wordmailmerge" or "wmm", in any case, are copied, and names starting with
            // "wmm_condition" are left out. For WordMailMerge, wmm_Title and wmm_condition1, the
            // result holds WordMailMerge and wmm_Title.
            if (customXml.ChildNodes[1] != null) {
              foreach (XmlNode child in customXml.ChildNodes[1].ChildNodes) {
                var childName = child.Attributes[2].Value;
                var childValue = child.InnerText;
                if (!childName.ToLower().StartsWith("wmm_condition")) {
                  if (childName.ToLower().StartsWith("wordmailmerge") || childName.ToLower().StartsWith("wmm")) {
                    XmlElement tmpelement = xmldoc.CreateElement(string.Empty, childName, string.Empty);
                    XmlText text = xmldoc.CreateTextNode(childValue);
                    tmpelement.AppendChild(text);
                    properties.AppendChild(tmpelement);
                  }
                }
              }
            }
            return xmldoc.InnerXml;
          }

          // Matches a property element by its name attribute under the Properties root; the first
          // match wins.
          String xpath = string.Format("d:Properties/d:property[@name='{0}']", propertyName);
          XmlNode prop = customXml.SelectSingleNode(xpath, nsManager);
          if (prop != null) {
            returnString = prop.InnerText;
          }
        }
      }
      return returnString;
    }

    /// <summary>
    /// Tries three lookups in order and returns the first hit. First, propertyName under
    /// coreProperties in the core part; then, the first element with that tag name in the extended
    /// part; last, propertyNameNew in the core part, unless it is empty. No hit gives an empty
    /// string. A missing core or extended part makes the load throw, and the exception reaches the
    /// caller.
    /// </summary>
    public static String WDRetrieveCoreProperty(Stream docStream, String propertyName, String propertyNameNew) {
      try {
        String returnString = string.Empty;
        using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(docStream, false)) {
          CoreFilePropertiesPart coreProps = wordDoc.CoreFilePropertiesPart;
          ExtendedFilePropertiesPart extendeProps = wordDoc.ExtendedFilePropertiesPart;
          NameTable nt = new NameTable();
          XmlNamespaceManager nsManager = new XmlNamespaceManager(nt);
          nsManager.AddNamespace("cp", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
          nsManager.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
          nsManager.AddNamespace("dcterms", "http://purl.org/dc/terms/");
          XmlDocument coreXml = new XmlDocument(nt);
          XmlDocument extendedXml = new XmlDocument();
          coreXml.Load(coreProps.GetStream());
          extendedXml.Load(extendeProps.GetStream());
          string xpath = string.Format("//cp:coreProperties/{0}", propertyName);
          string xpath_new = string.Format("//cp:coreProperties/{0}", propertyNameNew);

          XmlNode prop = coreXml.SelectSingleNode(xpath, nsManager);
          if (prop != null) {
            returnString = prop.InnerText;
          }
          else if (extendedXml.GetElementsByTagName(propertyName).Count > 0) {
            returnString = extendedXml.GetElementsByTagName(propertyName)[0].InnerText;
          }
          else if (propertyNameNew != "" && coreXml.SelectSingleNode(xpath_new, nsManager) != null) {
            returnString = coreXml.SelectSingleNode(xpath_new, nsManager).InnerText;
          }
        }
        return returnString;
      }
      catch (Exception e) {
        throw e;
      }
    }

    /// <summary>
    /// Returns the template records whose statecode matches "Active", with only the name, type,
    /// group and status columns. Each call is a fresh server query, so ImportTemplate's calls see
    /// records created earlier in the same run.
    /// </summary>
    public EntityCollection ExistingTemplates() {
      QueryExpression q = new QueryExpression("alvoria_belmetix_dcptemplates");
      q.ColumnSet = new ColumnSet("alvoria_name", "statuscode", "statecode", "alvoria_entitytype", "alvoria_group");
      q.Criteria = new FilterExpression();
      q.Criteria.AddCondition(new ConditionExpression("statecode", ConditionOperator.Equal, "Active"));
      return iManagedConn.CrmCommunicator.RetrieveMultiple(q);
    }

    /// <summary>
    /// Asks the server for the entity's attribute metadata and reports whether fieldName is among
    /// the attributes. Any failure, such as an unknown entity, returns false, and the optional
    /// field is then left out.
    /// </summary>
    private bool CheckFieldExists(string entityName, string fieldName) {
      try {
        RetrieveEntityRequest ret = new RetrieveEntityRequest() {

          EntityFilters = EntityFilters.Attributes,
          LogicalName = entityName
        };
        var resp = (RetrieveEntityResponse)iManagedConn.CrmCommunicator.Execute(ret);

        return resp.EntityMetadata.Attributes.FirstOrDefault(element => element.LogicalName == fieldName) != null;
      }
      catch (Exception E) {
        if (Debugger.DebuggingIsActive) {
          ManagedConnection.Instance.DebugMsg("TemplateImportManager.Import Error CheckFieldExists: " + E.Message);
        }
        return false;
      }
    }
  }
}

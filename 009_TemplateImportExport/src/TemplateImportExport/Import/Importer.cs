/*
 * Imports Word templates (.docx and .docm) into a CRM organization by handing sets of files to a
 * QuameRel TemplateImportManager and reporting the outcome. The parameterless Import gives every
 * such file under the folder to one manager. The other overload runs one manager per selected
 * Guid/name pair, checks wasCanceled before each pair, and merges the results. Each manager's
 * progress, overwrite and create-new events go through private handlers that re-raise them on this
 * class. Overwrite prompts are answered from a preset MemoryBoxResult, a subscriber, or the
 * per-template actions in SelectedTemplates. The start and the outcome are written to Logger and,
 * while debugging is active, to a member debugger.
 */
using QuameRel;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TemplateImportExport.Events;
using TemplateImportExport.Helper;
using TemplateImportManager;
using ZetaLongPaths;
using CtlTemplateImportManager = QuameRel.TemplateImportManager;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace TemplateImportExport.Import
{
    public class Importer : TemplateManagementBase
    {
        /// <summary>
        /// Raised for overwrite prompts only when no preset answer was given; a subscriber must set
        /// e.Result itself, because the SelectedTemplates lookup is then skipped.
        /// </summary>
        public event EventHandler<TemplateImportManager.MemoryBoxEventArgs> TemplateOverwriteEvent;

        /// <summary>
        /// Re-raises each manager's progress events with this Importer as the sender.
        /// </summary>
        public event EventHandler<ProgressEventArgs> ImportProgressEvent;

        /// <summary>
        /// Raised only by the selection overload, once per template, before that template is
        /// imported.
        /// </summary>
        public event EventHandler<ImportTemplateKvpArgs> ImportProgressKVPEvent;

        /// <summary>
        /// Re-raises the managers' create-new notifications unchanged, with this Importer as the
        /// sender.
        /// </summary>
        public event EventHandler<global::TemplateImportManager.CreateNewExistingArgs> TemplateNameFinished;

        /// <summary>
        /// Read only at the top of each iteration of Import(selectedTemplates); setting it true
        /// stops that loop before the next template and returns CancelledResult, dropping the
        /// errors gathered so far. The parameterless Import does not read it.
        /// </summary>
        public bool wasCanceled = false;

        /// <summary>
        /// Counts the templates announced through ImportProgressKVPEvent; it grows only while that
        /// event has a subscriber, and it lives on the instance rather than in the method.
        /// </summary>
        private int templateIndex = 0;

        /// <summary>
        /// A mbResult other than None answers every overwrite prompt the same way; tinfoList, when
        /// given, becomes SelectedTemplates, otherwise that property stays null.
        /// </summary>
        public Importer(string templateFolder, ManagedConnection conn, TemplateImportManager.MemoryBoxResult mbResult = TemplateImportManager.MemoryBoxResult.None, List<TemplateInfo> tinfoList = null)
        {
            Log.Write += Log_Write;

            _Folder = templateFolder;
            _Connection = conn;
            _MemoryBoxResult = mbResult;
            if (tinfoList != null)
            {
                SelectedTemplates = tinfoList;
            }
        }

        private ManagedConnection _Connection { get; set; }

        private String _Folder { get; set; }

        /// <summary>
        /// None means that no preset answer exists; TIManager_TemplateOverwriteEvent then looks for
        /// another source of the answer.
        /// </summary>
        private TemplateImportManager.MemoryBoxResult _MemoryBoxResult { get; set; }

        /// <summary>
        /// Each entry's Action holds a MemoryBoxResult name; the overwrite handler may rewrite a
        /// ToAll value into its single form.
        /// </summary>
        public List<TemplateInfo> SelectedTemplates { get; set; }

        private void Log_Write(object sender, WriteLogEventArgs e)
        {
        }

        #region Retrieve template info methods

        /// <summary>
        /// Returns the id and alvoria_name of the active records (statecode 0), all fetched by a
        /// single RetrieveMultiple call, in the order the service returns them.
        /// </summary>
        public List<KeyValuePair<Guid, string>> GetVELTEVIKTemplatesBaseInfo()
        {
            var templateBaseInfoList = new List<KeyValuePair<Guid, string>>();
            var query = new QueryExpression("alvoria_belmetix_dcptemplates");
            query.ColumnSet = new ColumnSet("alvoria_name");
            query.Criteria = new FilterExpression(LogicalOperator.And);
            query.Criteria.AddCondition("statecode", Microsoft.Xrm.Sdk.Query.ConditionOperator.Equal, 0);
            _Connection.CrmCommunicator.RetrieveMultiple(query).Entities.ToList().ForEach(e =>
            {
                // The indexer throws if a record comes back without alvoria_name.
                templateBaseInfoList.Add(new KeyValuePair<Guid, string>(e.Id, e["alvoria_name"].ToString()));
            });
            return templateBaseInfoList;
        }

        #endregion

        /// <summary>
        /// Default Import method
        /// </summary>
        public TemplateImportResult Import()
        {
            // The member debugger is created only when debugging is active on entry, so each later
            // debugger call is guarded by the same flag.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CheckForImportError", null);
            }

            if (Debugger.DebuggingIsActive) debugger.Information("Import " + _Folder);
            ZlpDirectoryInfo dirInfo = new ZlpDirectoryInfo(_Folder);
            List<ZlpFileInfo> allFiles = new List<ZlpFileInfo>();

            // Both patterns search recursively, and the second list is appended to the first, so
            // all .docx files come before all .docm files.
            allFiles.AddRange(dirInfo.GetFiles("*.docx", SearchOption.AllDirectories));
            allFiles.AddRange(dirInfo.GetFiles("*.docm", SearchOption.AllDirectories));

            // A single manager receives every collected file, so one PerformImport covers the
            // whole folder and one GlobalSuccess reports on it.
            CtlTemplateImportManager Manager = new CtlTemplateImportManager(_Connection, allFiles.ToArray());

            System.Console.WriteLine("Import in progress...");

            // The handlers are attached before PerformImport so that progress, overwrite prompts
            // and create-new notices raised during the import reach this class.
            Manager.UpdateProgress += TIManager_UpdateProgress;
            Manager.TemplateOverwriteEvent += TIManager_TemplateOverwriteEvent;
            Manager.CreateNewEvent += TIManager_CreateNewEvent;
            StringBuilder srBuilder = new StringBuilder();

            srBuilder.AppendLine("Template import started for organization " + _Connection.InitParameters.OrganisationName + " for the following files:");

            // The header lists SelectedTemplates with their actions when that property is set;
            // otherwise it lists each file name with the constructor's preset, for example
            // "a.docx| OverwriteAction:None".
            if (SelectedTemplates != null)
            {
                SelectedTemplates.ForEach(x =>
                {
                    srBuilder.AppendLine(x.ID + "_" + x.Name + " | " + x.Action);
                });
            }
            else
            {
                allFiles.ForEach(x =>
                {
                    srBuilder.AppendLine(((Path.GetFileName(x.ToString())).ToString()) + "| OverwriteAction:" + _MemoryBoxResult.ToString());
                });
            }

            if (Debugger.DebuggingIsActive) debugger.Information(srBuilder.ToString());
            Logger.WriteLine(srBuilder.ToString(), EventLogEntryType.Information);
            // Clearing lets the same builder assemble the outcome message next.
            srBuilder.Clear();

            // start overwriting templates...
            if (Debugger.DebuggingIsActive) debugger.Information("Call PerformImport");
            // The outcome is read from Manager as soon as this call returns.
            Manager.PerformImport();
            // Finished overwritting 

            if (Debugger.DebuggingIsActive) debugger.Information("Call CheckForImportError");
            // Only writes diagnostics to the debugger and leaves Manager unchanged; it rethrows
            // only when Debugger.ThrowOnException is set.
            CheckForImportError(Manager);

            if (Manager.GlobalSuccess)
            {
                srBuilder.AppendLine("Template import finished");
                srBuilder.AppendLine("All templates imported successfully");
                if (Debugger.DebuggingIsActive) debugger.Information(srBuilder.ToString());
                Logger.WriteLine(srBuilder.ToString(), EventLogEntryType.Information);
                srBuilder.Clear();
            }
            else
            {
                srBuilder.AppendLine("Templare import failed!");
                srBuilder.AppendLine("Import failed for the following templates:");
                // Each failed template is logged on its own line as key_value.
                Manager.TemplatesWithErrors.ToList().ForEach(x =>
                {
                    srBuilder.AppendLine(x.Key.ToString() + "_" + x.Value.ToString());
                });
                if (Debugger.DebuggingIsActive) debugger.Information(srBuilder.ToString());
                Logger.WriteLine(srBuilder.ToString(), EventLogEntryType.Error);
                srBuilder.Clear();
            }

            if (Debugger.DebuggingIsActive) debugger.Information("Import() done, return " + Manager.GlobalSuccess);

            // TemplatesWithErrors is assigned straight from the manager, replacing the empty
            // dictionary the constructor had just created.
            return new TemplateImportResult() { GlobalSuccess = Manager.GlobalSuccess, TemplatesWithErrors = Manager.TemplatesWithErrors };
        }

        /// <summary>
        /// Imports only the listed templates, with one manager per pair; each pair's key and value
        /// form the file name key_value that is searched for under the folder.
        /// </summary>
        public TemplateImportResult Import(List<KeyValuePair<Guid, string>> selectedTemplates)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CheckForImportError", null);
            }

            if (Debugger.DebuggingIsActive) debugger.Information("Import /selectedTemplates start");
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.AppendLine("Template import started for the organization " + _Connection.InitParameters.OrganisationName + " for the following templates:");

            // As in the other overload, the header prefers SelectedTemplates, but the loop below
            // still iterates over the selectedTemplates argument.
            if (SelectedTemplates != null)
            {
                SelectedTemplates.ForEach(x =>
                {
                    sBuilder.AppendLine(x.ID + "_" + x.Name + " | " + x.Action);
                });
            }
            else
            {
                selectedTemplates.ForEach(x =>
                {
                    sBuilder.AppendLine(x.Key.ToString() + "_" + x.Value.ToString());
                });
            }

            if (Debugger.DebuggingIsActive) debugger.Information(sBuilder.ToString());
            Logger.WriteLine(sBuilder.ToString(), EventLogEntryType.Information);
            sBuilder.Clear();

            // Starts out as success, and any failing template turns GlobalSuccess false for good:
            // with three templates where only the second fails, the result is false and carries
            // that template's errors.
            TemplateImportResult tRes = new TemplateImportResult() { GlobalSuccess = true };

            foreach (KeyValuePair<Guid, string> template in selectedTemplates)
            {
                // Checked before each template, so a cancel requested during PerformImport takes
                // effect once that template finishes.
                if (wasCanceled)
                {
                    return TemplateImportResult.CancelledResult;
                }

                // Empty placeholders; only the one that matches the kind of path _Folder holds is
                // replaced and used below.
                ZlpDirectoryInfo dirInfo = new ZlpDirectoryInfo(string.Empty);
                ZlpFileInfo fileInfo = new ZlpFileInfo(string.Empty);
                // _Folder may name a directory or a single file; File.GetAttributes throws if the
                // path does not exist.
                if ((File.GetAttributes(_Folder) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    dirInfo = new ZlpDirectoryInfo(_Folder);
                }
                else
                {
                    fileInfo = new ZlpFileInfo(_Folder);
                }

                List<ZlpFileInfo> allFiles = new List<ZlpFileInfo>();
                if ((File.GetAttributes(_Folder) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    // The pattern adds no wildcard of its own: Guid g with the name "Offer"
                    // searches all subfolders for files named "g_Offer", and if nothing matches
                    // the manager gets an empty array.
                    allFiles.AddRange(dirInfo.GetFiles(template.Key.ToString() + "_" + template.Value, SearchOption.AllDirectories));
                }
                else
                {
                    // With a file path, every iteration hands that same file to its manager,
                    // whatever the pair's key and value are.
                    allFiles.Add(fileInfo);
                }

                // A fresh manager for each template, so its GlobalSuccess and TemplatesWithErrors
                // apply to that template alone and are merged below.
                CtlTemplateImportManager Manager = new CtlTemplateImportManager(_Connection, allFiles.ToArray());
                Manager.UpdateProgress += TIManager_UpdateProgress;
                Manager.TemplateOverwriteEvent += TIManager_TemplateOverwriteEvent;

                // The counter advances only when someone is listening, and selectedTemplates.Count
                // gives the total, so the second of five templates reads "Importing Template 2/5".
                if (ImportProgressKVPEvent != null)
                {
                    templateIndex++;
                    ImportProgressKVPEvent.Invoke(this, new ImportTemplateKvpArgs("Importing Template " + templateIndex.ToString() + "/" + selectedTemplates.Count));
                }

                Manager.CreateNewEvent += TIManager_CreateNewEvent;
                if (Debugger.DebuggingIsActive) debugger.Information("Before PerformImport");

                // start overwriting templates...
                Manager.PerformImport();
                // Finished overwritting 

                if (Debugger.DebuggingIsActive) debugger.Information("Before CheckForImportError");
                CheckForImportError(Manager);

                if (tRes.GlobalSuccess && !Manager.GlobalSuccess)
                {
                    tRes.GlobalSuccess = false;
                }
                foreach (var item in Manager.TemplatesWithErrors)
                {
                    // If two templates report the same key, the later entry replaces the earlier
                    // one.
                    tRes.TemplatesWithErrors[item.Key] = item.Value;
                }
            }

            // The outcome is logged as Error or Information according to the merged flag, listing
            // each error as key_value.
            if (!tRes.GlobalSuccess)
            {
                sBuilder.AppendLine("Template import failed!");
                sBuilder.Append("Template import failed for the following templates:");
                tRes.TemplatesWithErrors.ToList().ForEach(x =>
                {
                    sBuilder.AppendLine(x.Key.ToString() + "_" + x.Value.ToString());
                });
                if (Debugger.DebuggingIsActive) debugger.Information(sBuilder.ToString());
                Logger.WriteLine(sBuilder.ToString(), EventLogEntryType.Error);
                sBuilder.Clear();
            }
            else
            {
                sBuilder.AppendLine("Template import finished!");
                sBuilder.AppendLine("All templates imported successfully!");
                if (Debugger.DebuggingIsActive) debugger.Information(sBuilder.ToString());
                Logger.WriteLine(sBuilder.ToString(), EventLogEntryType.Information);
                sBuilder.Clear();
            }

            if (Debugger.DebuggingIsActive) debugger.Information("Import return");
            return tRes;
        }

        /// <summary>
        /// Decides the answer to one overwrite prompt. A preset other than None wins; failing that,
        /// a TemplateOverwriteEvent subscriber decides; failing that, the SelectedTemplates entry
        /// whose ID equals e.TemplateID supplies it. If none of these applies, e.Result is left as
        /// it arrived.
        /// </summary>
        private void TIManager_TemplateOverwriteEvent(object sender, TemplateImportManager.MemoryBoxEventArgs e)
        {
            if (_MemoryBoxResult == TemplateImportManager.MemoryBoxResult.None)
            {
                if (TemplateOverwriteEvent != null)
                {
                    TemplateOverwriteEvent.Invoke(this, e);
                }
                else if (SelectedTemplates != null && SelectedTemplates.Count > 0)
                {
                    // Every entry is scanned, so if several entries share the ID, the last match
                    // sets e.Result.
                    SelectedTemplates.ForEach(x =>
                    {
                        if (e.TemplateID == x.ID)
                        {
                            // A ToAll action is rewritten on the entry itself into its single
                            // form: YesToAll becomes Yes, so later prompts for that entry see Yes.
                            if (x.Action == TemplateImportManager.MemoryBoxResult.YesToAll.ToString())
                            {
                                x.Action = TemplateImportManager.MemoryBoxResult.Yes.ToString();
                            }
                            else if (x.Action == TemplateImportManager.MemoryBoxResult.NoToAll.ToString())
                            {
                                x.Action = TemplateImportManager.MemoryBoxResult.No.ToString();
                            }
                            else if (x.Action == TemplateImportManager.MemoryBoxResult.CreateNewToAll.ToString())
                            {
                                x.Action = TemplateImportManager.MemoryBoxResult.CreateNew.ToString();
                            }

                            TemplateImportManager.MemoryBoxResult tempMboxResult;
                            // The return value is ignored; an Action that is not a MemoryBoxResult
                            // name leaves tempMboxResult at the enum's default value, and that
                            // value is then assigned.
                            Enum.TryParse<TemplateImportManager.MemoryBoxResult>(x.Action, out tempMboxResult);
                            e.Result = tempMboxResult;
                        }
                    });
                }
            }
            else
            {
                // The preset applies to every prompt from every manager this Importer creates.
                e.Result = _MemoryBoxResult;
            }
        }

        /// <summary>
        /// Forwarded unchanged; progress events are dropped when nothing subscribes.
        /// </summary>
        private void TIManager_UpdateProgress(object sender, ProgressEventArgs e)
        {
            if (ImportProgressEvent != null)
            {
                ImportProgressEvent.Invoke(this, e);
            }
        }

        /// <summary>
        /// Writes the manager's failure details to the member debugger; when debugging is not
        /// active it returns without any visible effect.
        /// </summary>
        [MethodName("CheckForImportError")]
        public void CheckForImportError(CtlTemplateImportManager Manager)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CheckForImportError", null);
            }

            try
            {
                // Fehler anzeigen
                if (!Manager.GlobalSuccess && Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error("Template could not be exported");
                    foreach (KeyValuePair<string, string> singleTemplate in Manager.TemplatesWithErrors)
                    {
                        debugger.Error("Template: " + singleTemplate.Key + "||" + singleTemplate.Value);
                    }
                }
                if (Debugger.DebuggingIsActive) debugger.Information("Templates successfully imported");
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    if (Debugger.DebuggingIsActive) debugger.Information("finished");
                }
            }
            catch (Exception ex)
            {
                // Records the exception and each nested InnerException, outermost first, and keeps
                // the outer one as LastException.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    Exception inner = ex.InnerException;
                    while (inner != null)
                    {
                        debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    debugger.LastException = ex;
                }
                // chainable
                if (Debugger.ThrowOnException)
                { throw ex; }
                // Reached only when ThrowOnException is false, so the exception is swallowed and
                // the caller carries on.
                if (Debugger.DebuggingIsActive && debugger != null) debugger.Information("ExceptionHandling returning");
            }
            finally
            {
                // Stops member debugging whether the method returned normally or rethrew.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Re-raises the manager's create-new notification; nothing happens when
        /// TemplateNameFinished has no subscriber.
        /// </summary>
        private void TIManager_CreateNewEvent(object sender, global::TemplateImportManager.CreateNewExistingArgs e)
        {
            if (TemplateNameFinished != null)
            {
                TemplateNameFinished.Invoke(this, e);
            }
        }
    }
}

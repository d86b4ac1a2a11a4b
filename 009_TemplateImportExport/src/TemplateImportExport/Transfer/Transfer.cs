/*
 * Copies CRM templates between organizations by exporting them into a per-call temporary folder
 * over the source connection, then importing that folder over the target connection. Connect must
 * run first, or both connection properties must be set. Import progress is re-raised as
 * TransferEvent. Overwrite prompts go through one MemoryBox that this instance shares across all
 * prompts.
 */
using ALVORIA.CrmDataProvider;
using System;
using System.Collections.Generic;
using System.IO;
using TemplateImportExport.Export;
using TemplateImportExport.Import;
using TemplateImportExport.TemplateImportManager;
using System.Runtime;

namespace TemplateImportExport.Transfer
{
    using TemplateImportExport.Events;

    public class Transfer : TemplateManagementBase
    {
        
        
        
        public ManagedConnection SourceConnection { get; set; }

        
        public ManagedConnection TargetConnection { get; set; }

        
        public event EventHandler<TransferEventArgs> TransferEvent;

        
        public string SourceOrganization { get; set; }

        
        public string TargetOrganization { get; set; }

        
        public Importer ActiveImporterInstance { get; set; }

        
        public Exporter ActiveExporterInstance { get; set; }

        MemoryBox mb;

        private bool _enableTemplateRename { get; set; }

        
        public Transfer(bool enableTemplateRename)
        {
            this._enableTemplateRename = enableTemplateRename;
            this.mb = new MemoryBox();
        }


        
        /// <summary>
        /// Opens the login dialog twice, source first and target second, and records each friendly
        /// organization name from the connected parameters.
        /// </summary>
        public void Connect()
        {
            this.SourceConnection = TemplateImportExport.Connect.ConnectionDialog(null, null,null,null);

            //Get the currently connected CRM orgname
            this.SourceOrganization = SourceConnection.InitParameters.OrganisationFriendlyName;

            this.TargetConnection = TemplateImportExport.Connect.ConnectionDialog();

            this.TargetOrganization = TargetConnection.InitParameters.OrganisationFriendlyName;
        }

        
        public void TransferTemplates(List<KeyValuePair<Guid, string>> templatesToTransfer)
        {
            string transferFolderGuid = Guid.NewGuid().ToString();
            // An empty list returns before any folder is created.
            if (templatesToTransfer.Count == 0)
            {
                return;
            }

            string tempPath = System.IO.Path.GetTempPath();
            tempPath += "TIM\\Templates\\";

            // A new GUID per call keeps each transfer's files apart, giving
            // %TEMP%\TIM\Templates\<guid>.
            string templatePath = tempPath + transferFolderGuid;

            if (!Directory.Exists(templatePath))
            {
                Directory.CreateDirectory(templatePath);
            }

            var ex = new Exporter(tempPath + transferFolderGuid, this.SourceConnection);
            this.ActiveExporterInstance = ex;

            ex.Export(templatesToTransfer, false);

            var im = new Importer(tempPath + transferFolderGuid, this.TargetConnection, MemoryBoxResult.None);
            this.ActiveImporterInstance = im;
            // Handlers are attached before Import so that prompts and progress raised during the
            // run reach this class.
            im.ImportProgressKVPEvent += new EventHandler<ImportTemplateKvpArgs>(this.Importer_ImportProgressKVPEvent);
            im.TemplateOverwriteEvent += new EventHandler<MemoryBoxEventArgs>(this.Importer_TemplateOverwriteEvent);
            im.Import(templatesToTransfer);

            //cleanup folders afterwards
            foreach (var folder in System.IO.Directory.GetDirectories(tempPath + transferFolderGuid))
            {
                foreach (var file in Directory.GetFiles(folder))
                {
                    File.Delete(file);
                }

            }

            try
            {
                System.IO.Directory.Delete(tempPath + transferFolderGuid, true);
            }
            catch (Exception)
            {
                // it doesnt matter when the dir isnt deleted
            }
        }

        /// <summary>
        /// Sets up the shared dialog for this prompt, shows it, and writes the choice back into the
        /// event args. The new name is copied only when renaming is enabled.
        /// </summary>
        private void Importer_TemplateOverwriteEvent(object sender, MemoryBoxEventArgs e)
        {

            if (this._enableTemplateRename)
            {
                this.mb.enableRenameField = true;
            }
            else
            {
                this.mb.enableRenameField = false;
            }
            this.mb.ShowMemoryDialog(e.Message, "Template already exists");
            e.Result = this.mb.Result;
           
            if (this._enableTemplateRename)
            {
                e.newFilename = this.mb.newFilename;
            }
           
        }

        private void Importer_ImportProgressKVPEvent(object sender, ImportTemplateKvpArgs e)
        {

            // Raising is skipped when there are no subscribers. Otherwise each message is wrapped
            // in a new TransferEventArgs with this Transfer as the sender.
            if (this.TransferEvent != null)
            {
                this.TransferEvent(this, new TransferEventArgs(e.Message));
            }
        }
    }

}

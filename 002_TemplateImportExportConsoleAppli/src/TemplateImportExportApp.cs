namespace TemplateImportExportConsoleApplication
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using ServiceTool;
    using TemplateImportExport;
    using TemplateImportExport.Export;
    using TemplateImportExport.Import;
    using TemplateImportExport.TemplateImportManager;

    /// <summary>
    /// The console's command: connects through the connection XML, then exports the templates to the
    /// folder or imports the folder's templates, answering name clashes with the preset.
    /// ConsoleAppBase.Main stores the argument values on these parameter objects, so the list is built once.
    /// </summary>
    public class TemplateImportExportApp : ConsoleAppBase
    {
        private readonly CommandLineParameter mode = new CommandLineParameter("-mode:") { Description = "export writes the templates to the folder, import reads them from it.", SupportedValues = new List<string> { "export", "import" } };
        private readonly CommandLineParameter folder = new CommandLineParameter("-folder:") { Description = "The template folder." };
        private readonly CommandLineParameter connection = new CommandLineParameter("-connection:") { Description = "The connection XML (Registry, ConnectionDialog, Parameters)." };
        private readonly CommandLineParameter preset = new CommandLineParameter("-preset:") { Mandatory = false, DefaultValue = MemoryBoxResult.None.ToString(), Description = "Import: the answer for every template that exists already.", SupportedValues = new List<string> { "None", "Yes", "No", "CreateNew" } };
        private readonly CommandLineParameter zip = new CommandLineParameter("-zip:") { Mandatory = false, Description = "Export: also pack the folder into this archive." };
        private readonly CommandLineParameter timestamp = new CommandLineParameter("-timestamp") { Mandatory = false, IsFlag = true, Description = "Export: an existing archive is kept and the new one gets a timestamp." };
        private List<CommandLineParameter> parameters;

        public TemplateImportExportApp()
        {
            ApplicationName = "Template import/export";
        }

        protected override List<CommandLineParameter> Parameters
        {
            get { return parameters ?? (parameters = new List<CommandLineParameter> { mode, folder, connection, preset, zip, timestamp }); }
        }

        public override void Execute()
        {
            var managedConnection = Connect.ProvidedParameters(connection.Value);
            if (mode.Value.Equals("export", StringComparison.OrdinalIgnoreCase))
            {
                var exporter = new Exporter(folder.Value, managedConnection);
                exporter.Logger.OnWriteLine += WriteLine;
                exporter.Export(!string.IsNullOrEmpty(zip.Value), zip.Value, timestamp.FlagSet);
            }
            else
            {
                var importer = new Importer(folder.Value, managedConnection, (MemoryBoxResult)Enum.Parse(typeof(MemoryBoxResult), preset.Value, true));
                importer.Logger.OnWriteLine += WriteLine;
                importer.Import();
            }
        }

        private static void WriteLine(string message, EventLogEntryType type)
        {
            Console.WriteLine(message);
        }
    }
}

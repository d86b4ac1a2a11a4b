using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OutBoundCallConfig.Controller;
using CallInfo4CRM.CommonUtilities;
using ALVORIA.CrmDataProvider.DPController;

/// <summary>
/// The main form of the configuration tool: it keeps the arguments it was started with and the CRM
/// profile it works on for the session to connect with, lists the entities of the organisation,
/// opens the chosen one in ExportViewForm and applies the edited configuration.
/// </summary>
public class ConfigurationForm : Form
{
    /// <summary>The first argument when the install framework launches the form.</summary>
    private const string LaunchedWithArguments = "CommandLineArguments";

    private static string[] startupArguments = new string[0];

    private ListBox entityList;
    private Panel buttonPanel;
    private Button openButton;
    private Button applyButton;

    public ConfigurationForm(string[] args)
    {
        startupArguments = args ?? new string[0];
        InitializeComponent();
        Text = "Configuration";
    }

    /// <summary>
    /// True when the form was launched by the install framework, which connects with the active
    /// profile and without dialogs.
    /// </summary>
    public static bool IsLaunchedByInstaller()
    {
        return startupArguments.Length > 0 && startupArguments[0] == LaunchedWithArguments;
    }

    /// <summary>
    /// The organisation the install framework launched the form for (the argument after the
    /// marker), which the session connects to; null otherwise.
    /// </summary>
    public static string GetActiveProfileName()
    {
        return IsLaunchedByInstaller() && startupArguments.Length > 1 ? startupArguments[1] : null;
    }

    public static string[] GetStartupArguments()
    {
        return startupArguments;
    }

    /// <summary>The configuration file in the install folder; the session holds its XML while the form is open.</summary>
    private static string ConfigFile
    {
        get { return Path.Combine(DPRegistryController.ApplicationInstallationPath, "TelephonyIntegration_ALVORIA.xml"); }
    }

    /// <summary>The configuration as the file holds it: empty while there is no file yet.</summary>
    private static DataSet LoadConfigFile()
    {
        var config = new DataSet();
        if (File.Exists(ConfigFile))
        {
            config.ReadXml(ConfigFile);
        }
        return config;
    }

    /// <summary>One search entity per configured entity, searched on the fields allowed for the integration.</summary>
    private static Dictionary<string, SearchEntity> SearchEntities(DataSet config)
    {
        return config.Tables.Cast<DataTable>().ToDictionary(table => table.TableName, table => new SearchEntity
        {
            SearchAttributes = table.Rows[0]["Campos permitidos por integracion"].ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()
        });
    }

    /// <summary>Connects the session, hands it the configuration file and lists the entities.</summary>
    private void OnFormLoad(object sender, EventArgs e)
    {
        AppSession.GetInstance().OrganisationName = LoadConfigFile().GetXml();
        entityList.Items.AddRange(AppSession.GetInstance().GetMetaData().Entities.Select(entity => (object)entity.LogicalName).ToArray());
    }

    private void OnOpenClick(object sender, EventArgs e)
    {
        if (entityList.SelectedItem == null)
        {
            return;
        }
        using (var form = new ExportViewForm((string)entityList.SelectedItem))
        {
            form.SetFieldEntries(new List<string>());
            form.ShowDialog(this);
        }
    }

    /// <summary>
    /// Compares the configuration as loaded from the file with the edited one, writes the edited
    /// one to the file and runs the change over the CRM records.
    /// </summary>
    private void OnApplyClick(object sender, EventArgs e)
    {
        var edited = new DataSet();
        edited.ReadXml(new StringReader(AppSession.GetInstance().OrganisationName));
        ConfigurationChangerDataManager manager = ConfigurationChangerDataManager.GetInstance();
        manager.CurrentConfig = SearchEntities(LoadConfigFile());
        manager.TargetConfig = SearchEntities(edited);
        edited.WriteXml(ConfigFile);
        // Not modal: the form hides itself when done, which ends no dialog under Mono.
        new SyncProgressForm(manager.CompareCurrentWithTarget()).Show(this);
    }

    private void InitializeComponent()
    {
        entityList = new ListBox();
        buttonPanel = new Panel();
        openButton = new Button();
        applyButton = new Button();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        // 
        // entityList
        // 
        entityList.Dock = DockStyle.Fill;
        entityList.Name = "entityList";
        entityList.TabIndex = 0;
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(openButton);
        buttonPanel.Controls.Add(applyButton);
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.Name = "buttonPanel";
        buttonPanel.Size = new System.Drawing.Size(300, 46);
        buttonPanel.TabIndex = 1;
        // 
        // openButton
        // 
        openButton.Location = new System.Drawing.Point(12, 11);
        openButton.Name = "openButton";
        openButton.Size = new System.Drawing.Size(75, 23);
        openButton.TabIndex = 0;
        openButton.Text = "Open";
        openButton.Click += new EventHandler(OnOpenClick);
        // 
        // applyButton
        // 
        applyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        applyButton.Location = new System.Drawing.Point(213, 11);
        applyButton.Name = "applyButton";
        applyButton.Size = new System.Drawing.Size(75, 23);
        applyButton.TabIndex = 1;
        applyButton.Text = "Apply";
        applyButton.Click += new EventHandler(OnApplyClick);
        // 
        // ConfigurationForm
        // 
        ClientSize = new System.Drawing.Size(300, 400);
        Controls.Add(entityList);
        Controls.Add(buttonPanel);
        Name = "ConfigurationForm";
        StartPosition = FormStartPosition.CenterScreen;
        Load += new EventHandler(OnFormLoad);
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
    }
}

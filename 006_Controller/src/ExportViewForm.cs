/*
 * Lets the user choose, for one CRM entity, which attributes are shown in quick view, which are
 * used for customer lookup and which one is read from a call, plus an entity filter and two option
 * flags, and saves the choice as one row of an XML configuration. The configuration is kept as XML
 * text in AppSession.GetInstance().OrganisationName. GetDataSet parses it once into a DataSet with
 * one table per entity, and SaveConfig writes the whole DataSet back. The constructor fills the
 * grid from entity metadata and any saved row, OnFormLoad fills the filter list, and OnAcceptClick
 * rebuilds the entity's table through BuildConfigTable before writing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.UserControls;

public sealed partial class ExportViewForm : Form {
    /// <summary>
    /// Parsed configuration, created lazily by GetDataSet and shared by loading and saving; each
    /// entity has a table named after its logical name.
    /// </summary>
    private DataSet dataSet;

    /// <summary>
    /// Entity logical name, used both as the metadata key and as the DataTable name.
    /// </summary>
    private string viewName; //entidad

    // variables para guardar
    private string primaryIdAttributeName; //IDAttribute
    private string primaryNameAttributeName; //Name Attribute
    private string displayName;
    private string firstAttributeValue;

    // variables propias
    private string secondAttributeValue;
    private string thirdAttributeValue;
    private string selectedOption;
    /// <summary>
    /// Entries in the form label;value, where the label is shown in entityFilterList and the value
    /// is what gets stored in FiltroEntidad and matched against filterText.
    /// </summary>
    private List<string> fieldEntries;

    private Container components;

    /// <summary>
    /// Comma-separated values whose matching entries in fieldEntries start checked in the filter
    /// list; it is read on Load, so it must be set before the form is shown.
    /// </summary>
    public string filterText = string.Empty;
    private TextBox hiddenFilterTextBox;
    private InfoListItem2013 headerInfo;
    private Panel buttonPanel;
    private Button cancelButton;
    private Button acceptButton;
    private Panel contentPanel;
    private GroupBox phoneGroupBox;
    private DataGridView fieldsGrid;
    private Panel filterPanel;
    private CheckedListBox entityFilterList;
    private Label entityFilterLabel;
    private Panel optionsPanel;
    private CheckBox incomingPrefixesCheckBox;
    private CheckBox bringToFrontCheckBox;
    private DataGridViewTextBoxColumn fieldColumn;
    private DataGridViewCheckBoxColumn quickViewColumn;
    private DataGridViewCheckBoxColumn customerLookupColumn;
    private DataGridViewCheckBoxColumn callColumn;
    private DataGridViewTextBoxColumn attributeNameColumn;
    private Button selectColumnsButton;

    public ExportViewForm(string entityName) {
        //
        //    Required for Windows Form Designer support
        //
        InitializeComponent();
        SetViewName(entityName);
        headerInfo.Header = "Selecciona los atributos de la entidad: " + AppSession.GetInstance().GetMetaData()[entityName].DisplayName.UserLocalizedLabel.Label;
        SetPrimaryIdAttributeName(AppSession.GetInstance().GetMetaData()[entityName].PrimaryIdAttribute);
        SetPrimaryNameAttributeName(AppSession.GetInstance().GetMetaData()[entityName].PrimaryNameAttribute);
        SetDisplayName(AppSession.GetInstance().GetMetaData()[entityName].DisplayName.UserLocalizedLabel.Label);
        // One row per field of the entity, ticked, with the options and filter, as the saved configuration has them.
        DataTable saved = GetDataSet().Tables[entityName];
        // Only the first row of a saved table is read; with no table or no rows, every grid box
        // starts unchecked.
        DataRow row = saved != null && saved.Rows.Count > 0 ? saved.Rows[0] : null;
        foreach (var attribute in AppSession.GetInstance().GetMetaData()[entityName].Attributes) {
            // Values follow the grid column order set in InitializeComponent: label, quick view,
            // customer lookup, call, then the hidden logical name. Booleans are stored here so
            // BuildConfigTable can cast the cells to bool. If the saved quick-view value is
            // "name,telephone1", the telephone1 row gets its quick-view box checked.
            fieldsGrid.Rows.Add(attribute.DisplayName.UserLocalizedLabel.Label, IsSaved(row, "Campos presentados en Consulta rapida", attribute.LogicalName),
                IsSaved(row, "Campos permitidos por integracion", attribute.LogicalName), IsSaved(row, "Campo recuperado cliente", attribute.LogicalName), attribute.LogicalName);
        }
        // Without a saved row, both checkboxes keep their designer default of checked and the
        // selected option stays null.
        if (row != null) {
            // Matching against "1" means a stored flag of exactly 1 checks the box, and a stored 0
            // unchecks it.
            bringToFrontCheckBox.Checked = IsSaved(row, "AccionesLlamadasInternas", "1");
            incomingPrefixesCheckBox.Checked = IsSaved(row, "PrefijosLlamadasEntrada", "1");
            SetSelectedOption(saved.Columns.Contains("FiltrosBusqueda") ? row["FiltrosBusqueda"] as string : null);
        }
    }

    /// <summary>True when the comma-separated value of the saved column names the value.</summary>
    private static bool IsSaved(DataRow row, string column, string value) {
        // Matching is exact per item, so for "name,telephone1" the value "telephone" matches
        // nothing; a null row or a missing column gives false.
        return row != null && row.Table.Columns.Contains(column) && Array.IndexOf(row[column].ToString().Split(','), value) >= 0;
    }

    /// <summary>
    /// Parses the XML text once, and later calls return the same DataSet. The DataSet is assigned
    /// before ReadXml, so after a read error the message is shown and the empty or partly read
    /// DataSet is kept for the user to configure again.
    /// </summary>
    private DataSet GetDataSet() {
        if (dataSet == null) {
            try {
                dataSet = new DataSet();
                var reader = new StringReader(AppSession.GetInstance().OrganisationName);
                dataSet.ReadXml(reader);
                reader.Close();
            } catch (Exception ex) {
                _ = MessageBox.Show("No se ha podido cargar el fichero de configuración correctamente. Se va a cargar para configurar de nuevo. Mensaje:" + ex.Message);
            }
        }
        return dataSet;
    }

    public string GetViewName() {
        return viewName;
    }

    private void SetViewName(string value) {
        viewName = value;
    }

    public string GetPrimaryIdAttributeName() {
        return primaryIdAttributeName;
    }

    public void SetPrimaryIdAttributeName(string value) {
        primaryIdAttributeName = value;
    }

    public string GetPrimaryNameAttributeName() {
        return primaryNameAttributeName;
    }

    public void SetPrimaryNameAttributeName(string value) {
        primaryNameAttributeName = value;
    }

    public string GetDisplayName() {
        return displayName;
    }

    public void SetDisplayName(string value) {
        displayName = value;
    }

    public string GetFirstAttributeValue() {
        return firstAttributeValue;
    }

    public void SetFirstAttributeValue(string value) {
        firstAttributeValue = value;
    }

    public string GetSecondAttributeValue() {
        return secondAttributeValue;
    }

    public void SetSecondAttributeValue(string value) {
        secondAttributeValue = value;
    }

    public string GetThirdAttributeValue() {
        return thirdAttributeValue;
    }

    public void SetThirdAttributeValue(string value) {
        thirdAttributeValue = value;
    }

    public string GetSelectedOption() {
        return selectedOption;
    }

    public void SetSelectedOption(string value) {
        selectedOption = value;
    }

    public List<string> GetFieldEntries() {
        return fieldEntries;
    }

    public void SetFieldEntries(List<string> value) {
        fieldEntries = value;
    }

    /// <summary>
    /// Adds each field entry's label to entityFilterList and checks it when its value appears in
    /// filterText. For filterText "1,3" and entries "A;1", "B;2", "C;3", items A and C are checked.
    /// GetFieldEntries must be non-null and every entry must contain ';', or this throws.
    /// </summary>
    private void LoadFilterItems() {
        string[] parts;
        string[] selectedValues = filterText.Split(',');

        parts = null;

        foreach (string entry in GetFieldEntries()) {
            parts = entry.Split(';');
            _ = entityFilterList.Items.Add(parts[0]);

            foreach (string value in selectedValues) {
                if (parts[1] == value) {
                    entityFilterList.SetItemChecked(entityFilterList.Items.Count - 1, true);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the entity's table from the grid and controls: Reset clears its rows and columns,
    /// the columns are re-added, and one row is written. Returns 0 on success and -1 when the call
    /// column is not ticked on exactly one row, in which case no row is added.
    /// </summary>
    private int BuildConfigTable() {
        DataRow row;
        string entityFilter;
        int rowIndex;
        string quickViewFields, lookupFields, lookupLabels;
        int itemIndex;
        string bringToFront, incomingPrefixes;
        int callFieldCount;
        string[] parts;
        string callField;
        int quickViewCount, lookupCount;
        int result = 0;
        quickViewFields = string.Empty;
        lookupFields = string.Empty;
        lookupLabels = string.Empty;
        callField = string.Empty;
        bringToFront = string.Empty;
        incomingPrefixes = string.Empty;
        quickViewCount = 0;
        lookupCount = 0;
        callFieldCount = 0;
        if (GetDataSet().Tables.Contains(GetViewName())) {
            GetDataSet().Tables[GetViewName()].Reset();
        } else {
            _ = GetDataSet().Tables.Add(GetViewName());
        }

        row = null;
    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("Valor fieldsGrid.RowCount = " + fieldsGrid.RowCount);
        // Each ticked row appends its logical name plus a comma, and the trailing comma is trimmed
        // when the row is filled. For the call column only the last ticked name is kept, and the
        // count is checked afterwards.
        for (rowIndex = 0; rowIndex < fieldsGrid.RowCount; rowIndex++) {
            //CAMPOS PERMITIDOS PARA CONSULTA / LECTURA RAPIDA
            if ((bool)fieldsGrid.Rows[rowIndex].Cells[quickViewColumn.Index].Value) {
                quickViewFields = quickViewFields + fieldsGrid.Rows[rowIndex].Cells[attributeNameColumn.Index].Value.ToString() + ",";
                quickViewCount++;
            }

            //CAMPOS PERMITIDOS PARA BUSQUEDA POR CLI
            if ((bool)fieldsGrid.Rows[rowIndex].Cells[customerLookupColumn.Index].Value) {
                lookupFields = lookupFields + fieldsGrid.Rows[rowIndex].Cells[attributeNameColumn.Index].Value.ToString() + ",";
                lookupLabels = lookupLabels + fieldsGrid.Rows[rowIndex].Cells[fieldColumn.Index].Value.ToString() + ",";
                lookupCount++;
            }

            //CAMPO RECUPERADO EN EL CLI
            if ((bool)fieldsGrid.Rows[rowIndex].Cells[callColumn.Index].Value) {
                callField = fieldsGrid.Rows[rowIndex].Cells[attributeNameColumn.Index].Value.ToString();
                callFieldCount++;
            }

        }

        // Both zero and several call fields fail; the message is shown and the caller keeps the
        // form open.
        if (callFieldCount != 1) {
            _ = MessageBox.Show("Error, ha de seleccionar obligatoriamente un campo a " + callColumn.HeaderText + "                                     ");
            return -1;
        }

        if (bringToFrontCheckBox.Checked) {
            bringToFront = "1";
        } else {
            bringToFront = "0";
        }

        if (incomingPrefixesCheckBox.Checked) {
            incomingPrefixes = "1";
        } else {
            incomingPrefixes = "0";
        }

        // Columns are re-added on every save because Reset removed them; their names must match
        // those the constructor reads through IsSaved.
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("Campos presentados en Consulta rapida");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("Campos permitidos por integracion");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("Etiqueta campos permitidos por integracion");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("Campo recuperado cliente");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("IDAttribute");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("Name Attribute");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("AccionesLlamadasEntrada");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("AccionesLlamadasInternas");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("PrefijosLlamadasEntrada");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("ObjectTypeCode");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("FiltroEntidad");
        _ = GetDataSet().Tables[GetViewName()].Columns.Add("FiltrosBusqueda");

        entityFilter = string.Empty;

        parts = hiddenFilterTextBox.Text.Split(',');



        // When no filter item is checked, "0" is stored; otherwise the value starts empty and
        // collects the values of the checked entries.
        if (entityFilterList.CheckedItems.Count == 0) {

            entityFilter = "0";
        }

        if (GetFieldEntries() != null) {
            foreach (string entry in GetFieldEntries()) {
                parts = entry.Split(';');

                // Matching is by label text, so two entries with the same label both add their
                // values. With entries "A;1" and "B;2" both checked, the result is "1,2" once the
                // trailing comma is removed.
                for (itemIndex = 0; itemIndex < entityFilterList.CheckedItems.Count; itemIndex++) {
                    if (parts[0].ToString() == entityFilterList.CheckedItems[itemIndex].ToString()) {
                        entityFilter = entityFilter + parts[1] + ",";
                    }
                }
            }
            if (entityFilter.EndsWith(",")) {
                entityFilter = entityFilter.Remove(entityFilter.LastIndexOf(','), 1);
            }

        }

        if (entityFilter == null) {
            entityFilter = "0";
        }



        row = GetDataSet().Tables[GetViewName()].NewRow();
        row["FiltroEntidad"] = entityFilter;
    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("Guarda Consulta Rapida= " + quickViewFields);
    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("Guarda Busqueda Cliente= " + lookupFields);
    ALVORIA.CrmDataProvider.ManagedConnection.Instance.DebugMsg("Etiqueta Busqueda Cliente= " + lookupLabels);

        // Trim removes leading and trailing commas, so "name,telephone1," becomes
        // "name,telephone1" and an empty selection stays empty.
        row["Campos presentados en Consulta rapida"] = quickViewFields.Trim(',');
        row["Campos permitidos por integracion"] = lookupFields.Trim(',');
        row["Etiqueta campos permitidos por integracion"] = lookupLabels.Trim(',');
        row["Campo recuperado cliente"] = callField;
        row["IDAttribute"] = GetPrimaryIdAttributeName();
        row["Name Attribute"] = GetPrimaryNameAttributeName();
        // Stores the second attribute value set by the caller, which this form does not edit.
        row["AccionesLlamadasEntrada"] = GetSecondAttributeValue();
        row["AccionesLlamadasInternas"] = bringToFront;
        row["ObjectTypeCode"] = AppSession.GetInstance().GetMetaData()[GetViewName()].ObjectTypeCode.Value;
        row["PrefijosLlamadasEntrada"] = incomingPrefixes;
        // Stores the option chosen through the column editor or loaded in the constructor; it may
        // be null.
        row["FiltrosBusqueda"] = GetSelectedOption();

        GetDataSet().Tables[GetViewName()].Rows.Add(row);


        return result;
    }

    /// <summary>
    /// Builds the table, then serialises the whole DataSet, including every entity's table, back to
    /// the XML text in AppSession. Returns -1 only on a validation failure; a write error shows a
    /// message but still returns 1, so the form closes.
    /// </summary>
    private int SaveConfig() {
        if (BuildConfigTable() < 0) {
            return -1;
        }

        try {
            var builder = new System.Text.StringBuilder();
            XmlWriter writer = XmlWriter.Create(builder);
            GetDataSet().WriteXml(writer);
            AppSession.GetInstance().OrganisationName = builder.ToString();
        } catch (Exception ex) {
            _ = MessageBox.Show("No se ha podido guardar el fichero de configuración correctamente. Compruebe si esta en uso la ruta donde esta el fichero de configuración TelephonyIntegration_ALVORIA.xml. Mensaje:" + ex.Message);
        }

        return 1;
    }

    #region Botones
    /// <summary>
    /// Closes only after a successful build, so the user can fix the call-field selection.
    /// </summary>
    private void OnAcceptClick(object sender, EventArgs e) {
        if (SaveConfig() >= 0) {
            Close();
        }
    }

    private void OnCancelClick(object sender, EventArgs e) {
        Close();
    }

    /// <summary>
    /// Filter items are filled on Load rather than in the constructor, so fieldEntries and
    /// filterText can be set after construction.
    /// </summary>
    private void OnFormLoad(object sender, EventArgs e) {
        LoadFilterItems();
    }

    /// <summary>
    /// Edits the FiltrosBusqueda XML in a modal editor; only OK replaces the value, and it is saved
    /// on the next accept.
    /// </summary>
    private void OnSelectColumnsClick(object sender, EventArgs e) {
        var editor = new XmlEditorForm(GetViewName());
        editor.SetXmlContent(GetSelectedOption());
        if (editor.ShowDialog(this) == DialogResult.OK) {
            SetSelectedOption(editor.XmlContent);
        }
    }
    #endregion

    /// <summary>
    ///    Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the designer layout. The grid column order here is what the constructor's Rows.Add
    /// relies on, both option checkboxes start checked, and ControlBox is off, so the window is
    /// closed through its buttons. The header text set here is replaced in the constructor.
    /// </summary>
    private void InitializeComponent() {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportViewForm));
        var alternatingStyle = new DataGridViewCellStyle();
        hiddenFilterTextBox = new TextBox();
        headerInfo = new InfoListItem2013();
        buttonPanel = new Panel();
        selectColumnsButton = new Button();
        cancelButton = new Button();
        acceptButton = new Button();
        contentPanel = new Panel();
        phoneGroupBox = new GroupBox();
        fieldsGrid = new DataGridView();
        fieldColumn = new DataGridViewTextBoxColumn();
        quickViewColumn = new DataGridViewCheckBoxColumn();
        customerLookupColumn = new DataGridViewCheckBoxColumn();
        callColumn = new DataGridViewCheckBoxColumn();
        attributeNameColumn = new DataGridViewTextBoxColumn();
        filterPanel = new Panel();
        entityFilterList = new CheckedListBox();
        entityFilterLabel = new Label();
        optionsPanel = new Panel();
        incomingPrefixesCheckBox = new CheckBox();
        bringToFrontCheckBox = new CheckBox();
        buttonPanel.SuspendLayout();
        contentPanel.SuspendLayout();
        phoneGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)fieldsGrid).BeginInit();
        filterPanel.SuspendLayout();
        optionsPanel.SuspendLayout();
        SuspendLayout();
        // hiddenFilterTextBox
        // 
        hiddenFilterTextBox.Location = new Point(12, 65);
        hiddenFilterTextBox.Name = "hiddenFilterTextBox";
        hiddenFilterTextBox.Size = new Size(38, 22);
        hiddenFilterTextBox.TabIndex = 39;
        hiddenFilterTextBox.Text = "0";
        hiddenFilterTextBox.Visible = false;
        // headerInfo
        // 
        _ = headerInfo.BackColor = Color.FromArgb(244, 244, 244);
        headerInfo.ButtonText = "cancelButton";
        headerInfo.Details = resources.GetString("dq.Details");
        headerInfo.Dock = DockStyle.Top;
        _ = headerInfo.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        headerInfo.Header = "FenneLio ver. 5";
        headerInfo.Image = null;
        headerInfo.InvertColor = true;
        headerInfo.IsChecked = false;
        headerInfo.LinkName = "www.vendor.example";
        headerInfo.LinkTarget = null;
        headerInfo.LinkVisible = false;
        _ = headerInfo.Location = new Point(0, 0);
        headerInfo.Name = "headerInfo";
        headerInfo.OptionChecked = false;
        headerInfo.OptionText = "Opciones";
        headerInfo.ShowButton = false;
        headerInfo.ShowCheckbox = false;
        headerInfo.ShowOption = false;
        _ = headerInfo.Size = new Size(620, 131);
        headerInfo.TabIndex = 40;
        headerInfo.Tag2 = null;
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(selectColumnsButton);
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Controls.Add(acceptButton);
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.Location = new Point(0, 559);
        buttonPanel.Name = "buttonPanel";
        buttonPanel.Size = new Size(620, 46);
        buttonPanel.TabIndex = 41;
        // 
        // selectColumnsButton
        // 
        selectColumnsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        selectColumnsButton.Location = new Point(12, 11);
        selectColumnsButton.Name = "selectColumnsButton";
        selectColumnsButton.Size = new Size(146, 23);
        selectColumnsButton.TabIndex = 37;
        selectColumnsButton.Text = "Seleccionar columnas";
        selectColumnsButton.Click += new EventHandler(OnSelectColumnsClick);
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(533, 11);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 35;
        cancelButton.Text = "Cancelar";
        cancelButton.Click += new EventHandler(OnCancelClick);
        // 
        // acceptButton
        // 
        acceptButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        acceptButton.Location = new Point(449, 11);
        acceptButton.Name = "acceptButton";
        acceptButton.Size = new Size(75, 23);
        acceptButton.TabIndex = 36;
        acceptButton.Text = "Aceptar";
        acceptButton.Click += new EventHandler(OnAcceptClick);
        // 
        // contentPanel
        // 
        contentPanel.Controls.Add(phoneGroupBox);
        contentPanel.Controls.Add(filterPanel);
        contentPanel.Controls.Add(optionsPanel);
        contentPanel.Dock = DockStyle.Fill;
        contentPanel.Location = new Point(0, 131);
        contentPanel.Name = "contentPanel";
        contentPanel.Size = new Size(620, 428);
        contentPanel.TabIndex = 42;
        // 
        // phoneGroupBox
        // 
        phoneGroupBox.Controls.Add(fieldsGrid);
        phoneGroupBox.Dock = DockStyle.Fill;
        phoneGroupBox.Location = new Point(0, 70);
        phoneGroupBox.Name = "phoneGroupBox";
        phoneGroupBox.Size = new Size(620, 262);
        phoneGroupBox.TabIndex = 43;
        phoneGroupBox.TabStop = false;
        phoneGroupBox.Text = "Configuración para los numeros telefonicos";
        // 
        // fieldsGrid
        // 
        fieldsGrid.AllowUserToAddRows = false;
        fieldsGrid.AllowUserToDeleteRows = false;
        alternatingStyle.BackColor = Color.WhiteSmoke;
        fieldsGrid.AlternatingRowsDefaultCellStyle = alternatingStyle;
        fieldsGrid.Columns.AddRange(new DataGridViewColumn[] { fieldColumn, quickViewColumn, customerLookupColumn, callColumn, attributeNameColumn });
        fieldsGrid.Dock = DockStyle.Fill;
        fieldsGrid.Location = new Point(3, 18);
        fieldsGrid.MultiSelect = false;
        fieldsGrid.Name = "fieldsGrid";
        fieldsGrid.RowHeadersVisible = false;
        fieldsGrid.ScrollBars = ScrollBars.Vertical;
        fieldsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        fieldsGrid.ShowCellErrors = false;
        fieldsGrid.ShowCellToolTips = false;
        fieldsGrid.ShowEditingIcon = false;
        fieldsGrid.ShowRowErrors = false;
        fieldsGrid.Size = new Size(614, 241);
        fieldsGrid.TabIndex = 33;
        fieldsGrid.Text = "dataGrid1";
        // 
        // fieldColumn
        // 
        fieldColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        fieldColumn.HeaderText = "Campo";
        fieldColumn.Name = "fieldColumn";
        fieldColumn.ReadOnly = true;
        // 
        // quickViewColumn
        // 
        quickViewColumn.HeaderText = "Consulta rapida";
        quickViewColumn.Name = "quickViewColumn";
        quickViewColumn.Width = 80;
        // 
        // customerLookupColumn
        // 
        customerLookupColumn.HeaderText = "Consulta cliente";
        customerLookupColumn.Name = "customerLookupColumn";
        customerLookupColumn.Width = 80;
        // 
        // callColumn
        // 
        callColumn.HeaderText = "Llamada";
        callColumn.Name = "callColumn";
        callColumn.Width = 80;
        // 
        // attributeNameColumn
        // 
        attributeNameColumn.HeaderText = "Nombre atributo";
        attributeNameColumn.Name = "attributeNameColumn";
        attributeNameColumn.Visible = false;
        // 
        // filterPanel
        // 
        filterPanel.Controls.Add(entityFilterList);
        filterPanel.Controls.Add(entityFilterLabel);
        filterPanel.Controls.Add(hiddenFilterTextBox);
        filterPanel.Dock = DockStyle.Bottom;
        filterPanel.Location = new Point(0, 332);
        filterPanel.Name = "filterPanel";
        filterPanel.Padding = new Padding(5);
        filterPanel.Size = new Size(620, 96);
        filterPanel.TabIndex = 42;
        // 
        // entityFilterList
        // 
        entityFilterList.Dock = DockStyle.Fill;
        entityFilterList.FormattingEnabled = true;
        entityFilterList.Location = new Point(105, 5);
        entityFilterList.Name = "entityFilterList";
        entityFilterList.Size = new Size(510, 86);
        entityFilterList.TabIndex = 40;
        // 
        // entityFilterLabel
        // 
        entityFilterLabel.BackColor = Color.Transparent;
        entityFilterLabel.Dock = DockStyle.Left;
        entityFilterLabel.Location = new Point(5, 5);
        entityFilterLabel.Name = "entityFilterLabel";
        entityFilterLabel.Padding = new Padding(0, 2, 0, 0);
        entityFilterLabel.Size = new Size(100, 86);
        entityFilterLabel.TabIndex = 39;
        entityFilterLabel.Text = "Filtro Entidad:";
        // 
        // optionsPanel
        // 
        optionsPanel.Controls.Add(incomingPrefixesCheckBox);
        optionsPanel.Controls.Add(bringToFrontCheckBox);
        optionsPanel.Dock = DockStyle.Top;
        optionsPanel.Location = new Point(0, 0);
        optionsPanel.Name = "optionsPanel";
        optionsPanel.Size = new Size(620, 70);
        optionsPanel.TabIndex = 0;
        // 
        // incomingPrefixesCheckBox
        // 
        incomingPrefixesCheckBox.Checked = true;
        incomingPrefixesCheckBox.CheckState = CheckState.Checked;
        incomingPrefixesCheckBox.Location = new Point(12, 34);
        incomingPrefixesCheckBox.Name = "incomingPrefixesCheckBox";
        incomingPrefixesCheckBox.Size = new Size(234, 24);
        incomingPrefixesCheckBox.TabIndex = 38;
        incomingPrefixesCheckBox.Text = "Prefijos de Llamadas de entrada";
        // 
        // bringToFrontCheckBox
        // 
        bringToFrontCheckBox.Checked = true;
        bringToFrontCheckBox.CheckState = CheckState.Checked;
        bringToFrontCheckBox.Location = new Point(12, 11);
        bringToFrontCheckBox.Name = "bringToFrontCheckBox";
        bringToFrontCheckBox.Size = new Size(220, 20);
        bringToFrontCheckBox.TabIndex = 37;
        bringToFrontCheckBox.Text = "Si la FenneLio. esta ya iniciada, traer al frente";
        // 
        // ExportViewForm
        // 
        AutoScaleBaseSize = new Size(5, 15);
        BackColor = Color.White;
        ClientSize = new Size(620, 605);
        ControlBox = false;
        Controls.Add(contentPanel);
        Controls.Add(buttonPanel);
        Controls.Add(headerInfo);
        Font = new Font("Tahoma", 8.25F);
        Icon = (Icon)resources.GetObject("$this.Icon");
        MinimizeBox = false;
        Name = "ExportViewForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "ExportViewForm";
        TopMost = true;
        Load += new EventHandler(OnFormLoad);
        buttonPanel.ResumeLayout(false);
        contentPanel.ResumeLayout(false);
        phoneGroupBox.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)fieldsGrid).EndInit();
        filterPanel.ResumeLayout(false);
        filterPanel.PerformLayout();
        optionsPanel.ResumeLayout(false);
        ResumeLayout(false);
    }
}

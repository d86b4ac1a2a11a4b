/*
 * Hosts an XML editor dialog for one CRM connection setting, whose key is passed to the
 * constructor and whose display label fills the header. Each edit in xmlViewControl1 restarts a
 * 2-second timer, and when the timer ticks the control's Text is copied into its XmlText, which
 * XmlContent returns to the caller. On Save, SaveXml does one last copy of the text. It then
 * writes the DataSet that readXml loaded from AppSession's OrganisationName back into that same
 * property, and the dialog closes. The Get/Set pairs only store strings for callers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Text;
using System.IO;
using System.Data;
using System.Xml;
using Microsoft.Win32;
using System.Data.SqlClient;
using ALVORIA.CrmDataProvider.UserControls;

#region Class XmlEditorForm
public sealed class XmlEditorForm : System.Windows.Forms.Form
{
	/// <summary>
	/// Filled on the first readXml call and reused afterwards, so the OrganisationName text is
	/// parsed at most once per form.
	/// </summary>
	private DataSet dsXmlData = null;

	/// <summary>
	/// Holds the string passed to the constructor, which GetEntityName returns unchanged.
	/// </summary>
	private string	xs_ConnectionXml;

	string	xs_Username;
	string	xs_Password;

	string	xs_SecurityDetails;

	string	xs_RegConnectionString;

	/// <summary>
	/// True only while timer1_Tick copies the editor text, so a TextChanged raised during that copy
	/// stops the timer without starting a new countdown.
	/// </summary>
	private bool m_UpdateXml = false;

	private InfoListItem2013 infoListItem1;
	private System.Windows.Forms.Panel panel4;
	private System.Windows.Forms.Button btn_cancel;
	private System.Windows.Forms.Button btn_save;
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.GroupBox groupBox1;
	private XmlView xmlViewControl1;
	private System.Windows.Forms.Timer timer1;
	private System.ComponentModel.IContainer components;

#region Constructors
	public XmlEditorForm(string xp_ScSetting){

		// Must run before the header is set, because initializeComponent creates infoListItem1.
		this.initializeComponent();
		this.setConnectionXml(xp_ScSetting);
		// Replaces the header set during initialisation with one built from the localized display
		// label of the session metadata entry keyed by xp_ScSetting.
		this.infoListItem1.Header = "Editing CRM Conenction Settings for" +
			AppSession.GetInstance().GetMetaData()[xp_ScSetting].DisplayName.UserLocalizedLabel.Label;

	}
#endregion

#region XML Config definition handling
	private DataSet readXml(){
		if(this.dsXmlData == null){
			try{
				// Assigned before reading, so if ReadXml throws, the field still holds this
				// DataSet and later calls return it as it stands without showing the error again.
				dsXmlData = new DataSet();

				StringReader stream=new StringReader(AppSession.GetInstance().OrganisationName);
				this.dsXmlData.ReadXml(stream);
				stream.Close();
			}
			catch (Exception Excep){
				MessageBox.Show("Error occurred while reading the file" + Excep.Message);
			}
		}
		return dsXmlData;
	}
	public string GetEntityName(){
		return this.xs_ConnectionXml;
	}
	private void setConnectionXml(string xmlstring) {
		this.xs_ConnectionXml = xmlstring;
	}

	/// <summary>
	/// Each Get/Set pair below only stores or returns a string field, with no check for null or
	/// empty values.
	/// </summary>
	public string GetContextKey(){
		return xs_Username;
	}

	public void SetContextKey(string value){
		xs_Username = value;
	}

	public string GetContextValue(){
		return xs_Password;
	}

	public void SetContextValue(string value){
		xs_Password = value;
	}

	public string GetFilterExpression(){
		return xs_SecurityDetails;
	}

	public void SetFilterExpression(string value){
		xs_SecurityDetails = value;
	}

	public string GetSortExpression(){
		return xs_RegConnectionString;
	}

	public void SetSortExpression(string value){
		xs_RegConnectionString = value;
	}

	/// <summary>
	/// Takes the text typed in the editor into XmlContent, which the caller reads, and serialises
	/// the cached DataSet back into OrganisationName.
	/// </summary>
	private int SaveXml()
	{
		// The timer copies the typed text 2 s after the last change; text typed since then is
		// copied now, so it is not lost when the dialog closes.
		this.timer1_Tick(this, EventArgs.Empty);
		// Writes the DataSet from readXml, which loads it first if no earlier call did, into a
		// StringBuilder and stores the text in OrganisationName; the assignment is the last step,
		// so on error OrganisationName keeps its old text.
		try
		{

			System.Text.StringBuilder fileContents = new StringBuilder();
			System.Xml.XmlWriter xtr = System.Xml.XmlWriter.Create(fileContents);
			this.readXml().WriteXml(xtr);
			AppSession.GetInstance().OrganisationName = fileContents.ToString();
		}
		catch (Exception Excep)
		{
			MessageBox.Show("Error occurred while saving the file" + Excep.Message);
		}
		// Returns 1 whether or not the write succeeded.
		return 1;
	}

#endregion

#region UI Event Handlers

	private void BtnSaveClick(object sender, System.EventArgs e)
	{
		// The result stays Cancel while SaveXml runs and becomes OK only after it returns; since
		// SaveXml returns 1, Close is always called.
		this.DialogResult = DialogResult.Cancel;
		if(this.SaveXml() >= 0){
			this.Close();
		}

		this.DialogResult = DialogResult.OK;
	}

	private void BtnCancelClick(object sender, System.EventArgs e)
	{
		// Matches the Cancel result that initializeComponent already gives btn_cancel.
		this.DialogResult = DialogResult.Cancel;
		this.Close();
	}

	/// <summary>
	/// Debounces TextChanged: each change stops and restarts the 2000 ms timer, so edits at 0 s and
	/// 1.5 s give one tick at 3.5 s.
	/// </summary>
	private void UpdateXml(object sender, System.EventArgs e) {
		timer1.Stop ();
		if(!m_UpdateXml) {
			timer1.Start ();
		}
	}

	private void timer1_Tick(object sender, System.EventArgs e)
	{
		// Stopped first so each countdown yields a single tick.
		timer1.Stop ();
		m_UpdateXml = true;
		SetXmlContent( this.xmlViewControl1.Text );
		m_UpdateXml = false;
	}
#endregion

#region UI Helpers
	public string XmlContent{
		get{
			return this.xmlViewControl1.XmlText;
		}
	}

	/// <summary>
	/// timer1_Tick also uses this to move the control's plain Text into XmlText.
	/// </summary>
	public void SetXmlContent(string Info) {
		this.xmlViewControl1.XmlText = Info;
	}
#endregion

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

#region Component Designer generated code
	private void initializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlEditorForm));
		this.panel4 = new System.Windows.Forms.Panel();
		this.btn_cancel = new System.Windows.Forms.Button();
		this.btn_save = new System.Windows.Forms.Button();
		this.panel1 = new System.Windows.Forms.Panel();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.xmlViewControl1 = new XmlView();
		this.infoListItem1 = new InfoListItem2013();
		this.timer1 = new System.Windows.Forms.Timer(this.components);
		this.panel4.SuspendLayout();
		this.panel1.SuspendLayout();
		this.groupBox1.SuspendLayout();
		this.SuspendLayout();
		// 
		// panel4
		// 
		this.panel4.Controls.Add(this.btn_cancel);
		this.panel4.Controls.Add(this.btn_save);
		this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.panel4.Location = new System.Drawing.Point(0, 559);
		this.panel4.Name = ResourceStrings.fa(-919772517);
		this.panel4.Size = new System.Drawing.Size(620, 46);
		this.panel4.TabIndex = 41;
		// 
		// btn_cancel
		// 
		this.btn_cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btn_cancel.Location = new System.Drawing.Point(533, 11);
		this.btn_cancel.Name = ResourceStrings.fa(-919770224);
		this.btn_cancel.Size = new System.Drawing.Size(75, 23);
		this.btn_cancel.TabIndex = 35;
		this.btn_cancel.Text = ResourceStrings.fa(-919770234);
		this.btn_cancel.Click += new System.EventHandler(this.BtnCancelClick);
		// 
		// btn_save
		// 
		this.btn_save.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		// No DialogResult is set on this button, so BtnSaveClick decides the result.
		this.btn_save.Location = new System.Drawing.Point(449, 11);
		this.btn_save.Name = ResourceStrings.fa(-919770229);
		this.btn_save.Size = new System.Drawing.Size(75, 23);
		this.btn_save.TabIndex = 36;
		this.btn_save.Text = ResourceStrings.fa(-919770113);
		this.btn_save.Click += new System.EventHandler(this.BtnSaveClick);
		// 
		// panel1
		// 
		this.panel1.Controls.Add(this.groupBox1);
		this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel1.Location = new System.Drawing.Point(0, 98);
		this.panel1.Name = ResourceStrings.fa(-919772419);
		this.panel1.Size = new System.Drawing.Size(620, 461);
		this.panel1.TabIndex = 42;
		// 
		// groupBox1
		// 
		this.groupBox1.Controls.Add(this.xmlViewControl1);
		this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.groupBox1.Location = new System.Drawing.Point(0, 0);
		this.groupBox1.Name = ResourceStrings.fa(-919771247);
		this.groupBox1.Size = new System.Drawing.Size(620, 461);
		this.groupBox1.TabIndex = 43;
		this.groupBox1.TabStop = false;
		this.groupBox1.Text = ResourceStrings.fa(-919770144);
		// 
		// xmlViewControl1
		// 
		this.xmlViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.xmlViewControl1.IndentCharacter = XmlView.IndentFormatting.Off;
		this.xmlViewControl1.Indenting = 1;
		this.xmlViewControl1.Location = new System.Drawing.Point(3, 18);
		this.xmlViewControl1.Name = ResourceStrings.fa(-919770160);
		this.xmlViewControl1.Size = new System.Drawing.Size(614, 440);
		this.xmlViewControl1.TabIndex = 0;
		this.xmlViewControl1.Text = "";
		this.xmlViewControl1.Xml = null;
		this.xmlViewControl1.XmlText = "";
		// Wires every edit to UpdateXml, which restarts the timer.
		this.xmlViewControl1.TextChanged += new System.EventHandler(this.UpdateXml);
		// 
		// infoListItem1
		// 
		this.infoListItem1.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
		this.infoListItem1.ButtonText = ResourceStrings.fa(-919770224);
		this.infoListItem1.Details = resources.GetString(ResourceStrings.fa(-919770170));
		this.infoListItem1.Dock = System.Windows.Forms.DockStyle.Top;
		this.infoListItem1.Font = new System.Drawing.Font(ResourceStrings.fa(-919770310), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.infoListItem1.Header = ResourceStrings.fa(-919770327);
		this.infoListItem1.Image = null;
		this.infoListItem1.InvertColor = true;
		this.infoListItem1.IsChecked = false;
		this.infoListItem1.LinkName = ResourceStrings.fa(-919770256);
		this.infoListItem1.LinkTarget = null;
		this.infoListItem1.LinkVisible = false;
		this.infoListItem1.Location = new System.Drawing.Point(0, 0);
		this.infoListItem1.Name = ResourceStrings.fa(-919770268);
		this.infoListItem1.OptionChecked = false;
		this.infoListItem1.OptionText = ResourceStrings.fa(-919770288);
		this.infoListItem1.ShowButton = false;
		this.infoListItem1.ShowCheckbox = false;
		this.infoListItem1.ShowOption = false;
		this.infoListItem1.Size = new System.Drawing.Size(620, 98);
		this.infoListItem1.TabIndex = 40;
		this.infoListItem1.Tag2 = null;
		// 
		// timer1
		// 
		this.timer1.Interval = 2000;
		this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
		// 
		// XmlEditorForm
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
		this.BackColor = System.Drawing.Color.White;
		this.ClientSize = new System.Drawing.Size(620, 605);
		// Without a control box the title bar shows no close button, so the two bottom buttons are
		// the visible way to close the dialog.
		this.ControlBox = false;
		// Docking is applied from the last added control back, so infoListItem1 takes the top 98
		// px, panel4 the bottom 46 px, and panel1 fills the remaining 461 px of the 605 px client
		// height.
		this.Controls.Add(this.panel1);
		this.Controls.Add(this.panel4);
		this.Controls.Add(this.infoListItem1);
		this.Font = new System.Drawing.Font(ResourceStrings.fa(-919770310), 8.25F);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject(ResourceStrings.fa(-919771951))));
		this.MinimizeBox = false;
		this.Name = ResourceStrings.fa(-919770299);
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = ResourceStrings.fa(-919770955);
		this.TopMost = true;
		this.panel4.ResumeLayout(false);
		this.panel1.ResumeLayout(false);
		this.groupBox1.ResumeLayout(false);
		this.ResumeLayout(false);

	}
#endregion
}
#endregion

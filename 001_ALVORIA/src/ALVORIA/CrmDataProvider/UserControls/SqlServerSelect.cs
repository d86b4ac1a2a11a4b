/*
 * A WinForms user control for choosing a SQL Server and one of its catalogs, picking integrated or
 * user-supplied credentials, and testing the connection. Outside the designer, the constructor
 * enumerates servers into the server combo, and each item carries that server's catalog
 * collection. Picking a server refills the catalog combo, filtered by CatalogFilter split on
 * FilterSeparator. Refresh enumerates again, under an impersonated Windows identity when a user is
 * supplied. The test builds InitParameters, gets a provider from CrmCommunication, reads the
 * current CRM user, and reports the outcome through a message box and OnConnectionTest, while
 * selection and credential edits raise OnControlChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using ALVORIA.CrmDataProvider.NetworkIO;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.DPSQL;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Licensing;


namespace ALVORIA.CrmDataProvider.UserControls
{
	/// <summary>
	/// Control for selecting SQLServer and Catalog
	/// </summary>
	public class SqlServerSelect : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// repesents a method that will handle a ConnectionTest event
        /// </summary>
        public delegate void ConnectionTestEvent(bool successful);
        /// <summary>
        /// Occurs when a connection will be tested
        /// </summary>
        public event SqlServerSelect.ConnectionTestEvent OnConnectionTest;
        /// <summary>
        /// repesents a method that will handle a void event
        /// </summary>
        public delegate void VoidEvent();

        /// <summary>
        /// Occurs when a control has changed
        /// </summary>
        public event SqlServerSelect.VoidEvent OnControlChanged;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.ComboBox cboServerList;
		private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.ComboBox cboCatalogList;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel20;
        private System.Windows.Forms.Panel panel21;
        private System.Windows.Forms.Panel pnlConnectionOptions;
        private System.Windows.Forms.Panel panel25;
		private System.Windows.Forms.GroupBox gbConnSettings;
        private System.Windows.Forms.Panel panel19;
        private System.Windows.Forms.Panel panel22;
        private System.Windows.Forms.TextBox tbDomain;
        private System.Windows.Forms.Panel panel23;
        private System.Windows.Forms.Panel panel24;
		private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.Panel panel14;
        private System.Windows.Forms.TextBox tbPwd;
        private System.Windows.Forms.Panel panel15;
        private System.Windows.Forms.Panel panel16;
		private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.TextBox tbUserName;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Panel panel12;
		private System.Windows.Forms.GroupBox gbTestConn;
		private System.Windows.Forms.Panel panel18;
		private System.Windows.Forms.TextBox tbConnTextLog;
		private System.Windows.Forms.Panel panel17;
		private System.Windows.Forms.Panel panel26;
		private System.Windows.Forms.Button btnTestConnection;
		private System.Windows.Forms.Panel panel27;
		private System.Windows.Forms.RadioButton rbIntegrated;
		private System.Windows.Forms.RadioButton rbSQLAuthenticate;
        private System.Windows.Forms.Label lblSqlDomain;
        private System.Windows.Forms.Label lblSQLPwd;
        private System.Windows.Forms.Label lblSQLUser;
        private System.Windows.Forms.GroupBox gbSetName;
        private System.Windows.Forms.Label lblSQLServerName;
        private System.Windows.Forms.Label lblSQLCatalogName;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Result of the last enumeration; null when EnumerateServers returned null, in which case
        /// ReadServerInfo switches the selectors off through Enabled.
        /// </summary>
        private SqlServerInfo[] serverInfos = null;
		/// <summary>
		/// Backs the Enabled property below, which switches only the two combos and the test
		/// button.
		/// </summary>
		private bool isEnabled = true;
		/// <summary>
		/// Empty means no filtering; otherwise a list of substrings that a catalog name must
		/// contain one of to be listed.
		/// </summary>
		private string catalogFilter = string.Empty;
		/// <summary>
		/// Split with ToCharArray, so every character is its own separator: "|;" splits on both '|'
		/// and ';'.
		/// </summary>
		private string filterSeparator = "|";
		// flag if the result of the connection test is displayed in a message box
		private bool displayTestResult = true;
		/// <summary>
		/// Texts shown by RaiseOnConnectionTest when displayTestResult is set; replaceable through
		/// DisplayTestFailed and DisplayTestSuccessful.
		/// </summary>
		private string connTestFailed = "Connection test failed!";
		private string connTestSuccess = "Connection test succeeded!";

		/// <summary>
		/// Used only by SqlUserPassword, so the property works with the scrambled form while tbPwd
		/// holds what the user typed.
		/// </summary>
		Scrambling scrambler = new Scrambling(null);

		public SqlServerSelect()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Skips the network enumeration while the control is hosted in the Forms designer.
			if(LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				// A null address makes ReadServerInfo use the parameterless EnumerateServers.
				ReadServerInfo(null);
			}
		}

		#region Public
		/// <summary>
		/// Set/Get ServerSelectLabel
		/// </summary>
		public string LabelServerSelect
		{
			get { return this.lblSQLServerName.Text; }
			set { this.lblSQLServerName.Text = value; }
		}
		/// <summary>
		/// Set/Get CatalogSelectLabel
		/// </summary>
		public string LabelCatalogSelect
		{
			get { return this.lblSQLCatalogName.Text; }
			set { this.lblSQLCatalogName.Text = value; }
		}
		/// <summary>
		/// Set/Get UsernameLabel
		/// </summary>
		public string LabelUsername
		{
			get { return this.lblSQLUser.Text; }
			set { this.lblSQLUser.Text = value; }
		}
		/// <summary>
		/// Set/Get PasswordLabel
		/// </summary>
		public string LabelPassword
		{
			get { return this.lblSQLPwd.Text; }
			set { this.lblSQLPwd.Text = value; }
		}
		/// <summary>
		/// Set/Get DomainLabel
		/// </summary>
		public string LabelDomain
		{
			get { return this.lblSqlDomain.Text; }
			set { this.lblSqlDomain.Text = value; }
		}
		/// <summary>
		/// Set/Get RunConnectionTestButtonLabel
		/// </summary>
		public string LabelButtonRunTest
		{
			get { return this.btnTestConnection.Text; }
			set { this.btnTestConnection.Text = value; }
		}
		/// <summary>
		/// Set/Get SectionServerLabel
		/// </summary>
		public string LabelSectionSqlServer
		{
			get { return this.gbSetName.Text; }
			set { this.gbSetName.Text = value; }
		}
		/// <summary>
		/// Set/Get SectionUserLabel
		/// </summary>
		public string LabelSectionSqlUser
		{
			get { return this.gbConnSettings.Text; }
			set { this.gbConnSettings.Text = value; }
		}
		/// <summary>
		/// Set/Get SectionTestLabel
		/// </summary>
		public string LabelSectionConnectionTest
		{
			get { return this.gbTestConn.Text; }
			set { this.gbTestConn.Text = value; }
		}
		/// <summary>
		/// Set/Get OptionLabelIntegratedSecurity
		/// </summary>
		public string LabelOptionIntegratedSecurity
		{
			get { return this.rbIntegrated.Text; }
			set { this.rbIntegrated.Text = value; }
		}
		/// <summary>
		/// Set/Get OptionLabelSupplyUser
		/// </summary>
		public string LabelOptionSupplyUser
		{
			get { return this.rbSQLAuthenticate.Text; }
			set { this.rbSQLAuthenticate.Text = value; }
		}
		/// <summary>
		/// Set/Get UseIntegratedSecurity 
		/// </summary>
		public bool UseIntegratedSecurity 
		{
			get { return this.rbIntegrated.Checked; }
			set 
			{ 
				// After setting Checked, the matching handler is called directly so gbConnSettings
				// and the other radio button follow even when Checked did not change and no
				// CheckedChanged event fires.
				this.rbIntegrated.Checked = value;
				if(rbIntegrated.Checked)
					rbIntegrated_CheckedChanged(null, null);
				else
					rbSQLAuthenticate_CheckedChanged(null, null);
			}
		}
		/// <summary>
		/// Set/Get SqlServerName
		/// </summary>
		public string SqlServerName
		{
			// Returns the combo text, so a typed server name that is not in the list is returned
			// as typed; GetSqlServerInfos enumerates at such a name.
			get { return this.cboServerList.Text; }
			set { this.cboServerList.Text = value; }
		}
		/// <summary>
		/// Set/Get SqlUserName
		/// </summary>
		public string SqlUserName
		{
			get { return this.tbUserName.Text; }
			set { this.tbUserName.Text = value; }
		}
		/// <summary>
		/// Set/Get SqlUserPassword
		/// </summary>
		public string SqlUserPassword
		{
			get 
			{
				// The getter returns scrambler.Encrypt of the box text and the setter runs
				// scrambler.Decrypt, so a value read and stored by a host can be written back.
				// RunConnTest and btnRefresh_Click pass this scrambled form on.
				return scrambler.Encrypt(this.tbPwd.Text); 
			}
			set 
			{
				this.tbPwd.Text = scrambler.Decrypt(value); 
			}
		}
		/// <summary>
		/// Set/Get SqlUserDomain
		/// </summary>
		public string SqlUserDomain
		{
			get { return this.tbDomain.Text; }
			set { this.tbDomain.Text = value; }
		}
		/// <summary>
		/// Set/Get SqlCatalogName
		/// </summary>
		public string SqlCatalogName
		{
			get { return this.cboCatalogList.Text; }
			set { this.cboCatalogList.Text = value; }
		}
		/// <summary>
		/// Set/Get CatalogFilter 
		/// </summary>
		public string CatalogFilter 
		{
			// Read only when a server is selected, so a new filter takes effect at the next server
			// selection.
			get {return catalogFilter;}
			set {catalogFilter = value;}
		}
		/// <summary>
		/// Set/Get FilterSeparator 
		/// </summary>
		public string FilterSeparator 
		{
			get {return filterSeparator;}
			set {filterSeparator = value;}
		}
		/// <summary>
		/// Set/Get Enabled - 
		/// </summary>
		public bool Enabled
		{
			set
			{
				// Only the two combos and the test button change; the text boxes, radio buttons
				// and refresh button keep their state.
				isEnabled = value;
				if(isEnabled) 
				{
					cboCatalogList.Enabled = true;
					cboServerList.Enabled = true;
					btnTestConnection.Enabled = true;
				} 
				else 
				{
					cboCatalogList.Enabled = false;
					cboServerList.Enabled = false;
					btnTestConnection.Enabled = false;
				}
			}
			get
			{
				return isEnabled;
			}
		}
		/// <summary>
		/// Set/Get AllowConnectionSelect 
		/// </summary>
		public bool AllowConnectionSelect
		{
			// Hides only the radio buttons; gbConnSettings visibility is still driven by which
			// radio button is checked.
			set {this.pnlConnectionOptions.Visible = value;}
			get {return this.pnlConnectionOptions.Visible;}
		}
		/// <summary>
		/// Set/Get AllowConnectionTest 
		/// </summary>
		public bool AllowConnectionTest
		{
			set {this.gbTestConn.Visible = value;}
			get {return this.gbTestConn.Visible;}
		}
		/// <summary>
		/// Set/Get DisplayTestResult Flag if message box with successful or failed shall be displayed
		/// </summary>
		public bool DisplayTestResult 
		{
			// Read by RaiseOnConnectionTest; RunConnectionTest turns it off for the duration of
			// one test.
			set {displayTestResult = value;}
			get {return displayTestResult;}
		}
		/// <summary>
		/// Set/Get DisplayTestSuccessful 
		/// </summary>
		public string DisplayTestSuccessful 
		{
			set {connTestSuccess = value;}
			get {return connTestSuccess;}
		}
		/// <summary>
		/// Set/Get DisplayTestFailed 
		/// </summary>
		public string DisplayTestFailed 
		{
			set {connTestFailed = value;}
			get {return connTestFailed;}
		}
		#endregion

		#region Private
		/// <summary>
		/// get array of server information
		/// </summary>
		private void ReadServerInfo(string ipAdr)
		{
			// The finally block restores the cursor even when enumeration throws.
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// A null or empty address enumerates without one; otherwise GetSqlServerInfos
				// passes the typed server name as the address.
				if(ipAdr == null || ipAdr == string.Empty)
					serverInfos = ALVORIA.CrmDataProvider.DPSQL.SqlServerInfo.EnumerateServers();
				else
					serverInfos = ALVORIA.CrmDataProvider.DPSQL.SqlServerInfo.EnumerateServers(ipAdr);

				// An exception from EnumerateServers happens before this point, so on failure the
				// previous lists remain; on success both combos start empty and catalogs appear
				// only when a server is picked.
				cboServerList.Items.Clear();
				cboServerList.Text = string.Empty;
				cboCatalogList.Items.Clear();
				cboCatalogList.Text = string.Empty;
				// When EnumerateServers returns null, the selectors are switched off and stay off
				// until Enabled is set back to true.
				if(serverInfos != null)
				{
					foreach(SqlServerInfo si in serverInfos)
					{
						// The catalog collection is kept with each item;
						// cboServerList_SelectedIndexChanged reads its Tag back as a
						// StringCollection.
						cboServerList.Items.Add(new cboListItem(si.ToString(), si.Catalogs));
					}
				}
				else 
					Enabled = false;
			}
			catch(Exception e)
			{
				MessageBox.Show("Error reading servers! "+e.Message);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		#endregion

		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SqlServerSelect));
            this.gbSetName = new System.Windows.Forms.GroupBox();
            this.pnlConnectionOptions = new System.Windows.Forms.Panel();
            this.panel20 = new System.Windows.Forms.Panel();
            this.rbSQLAuthenticate = new System.Windows.Forms.RadioButton();
            this.panel21 = new System.Windows.Forms.Panel();
            this.rbIntegrated = new System.Windows.Forms.RadioButton();
            this.panel27 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.cboCatalogList = new System.Windows.Forms.ComboBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lblSQLCatalogName = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.cboServerList = new System.Windows.Forms.ComboBox();
            this.panel7 = new System.Windows.Forms.Panel();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblSQLServerName = new System.Windows.Forms.Label();
            this.panel25 = new System.Windows.Forms.Panel();
            this.gbTestConn = new System.Windows.Forms.GroupBox();
            this.panel18 = new System.Windows.Forms.Panel();
            this.tbConnTextLog = new System.Windows.Forms.TextBox();
            this.panel17 = new System.Windows.Forms.Panel();
            this.panel26 = new System.Windows.Forms.Panel();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.gbConnSettings = new System.Windows.Forms.GroupBox();
            this.panel19 = new System.Windows.Forms.Panel();
            this.panel22 = new System.Windows.Forms.Panel();
            this.tbDomain = new System.Windows.Forms.TextBox();
            this.panel23 = new System.Windows.Forms.Panel();
            this.panel24 = new System.Windows.Forms.Panel();
            this.lblSqlDomain = new System.Windows.Forms.Label();
            this.panel13 = new System.Windows.Forms.Panel();
            this.panel14 = new System.Windows.Forms.Panel();
            this.tbPwd = new System.Windows.Forms.TextBox();
            this.panel15 = new System.Windows.Forms.Panel();
            this.panel16 = new System.Windows.Forms.Panel();
            this.lblSQLPwd = new System.Windows.Forms.Label();
            this.panel9 = new System.Windows.Forms.Panel();
            this.panel10 = new System.Windows.Forms.Panel();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.panel11 = new System.Windows.Forms.Panel();
            this.panel12 = new System.Windows.Forms.Panel();
            this.lblSQLUser = new System.Windows.Forms.Label();
            this.gbSetName.SuspendLayout();
            this.pnlConnectionOptions.SuspendLayout();
            this.panel20.SuspendLayout();
            this.panel21.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel25.SuspendLayout();
            this.gbTestConn.SuspendLayout();
            this.panel18.SuspendLayout();
            this.panel17.SuspendLayout();
            this.panel26.SuspendLayout();
            this.gbConnSettings.SuspendLayout();
            this.panel19.SuspendLayout();
            this.panel22.SuspendLayout();
            this.panel24.SuspendLayout();
            this.panel13.SuspendLayout();
            this.panel14.SuspendLayout();
            this.panel16.SuspendLayout();
            this.panel9.SuspendLayout();
            this.panel10.SuspendLayout();
            this.panel12.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSetName
            // 
            this.gbSetName.Controls.Add(this.pnlConnectionOptions);
            this.gbSetName.Controls.Add(this.panel2);
            this.gbSetName.Controls.Add(this.panel1);
            this.gbSetName.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbSetName.Location = new System.Drawing.Point(0, 0);
            this.gbSetName.Name = "gbSetName";
            this.gbSetName.Size = new System.Drawing.Size(448, 104);
            this.gbSetName.TabIndex = 3;
            this.gbSetName.TabStop = false;
            this.gbSetName.Text = "SQL Server";
            // 
            // pnlConnectionOptions
            // 
            this.pnlConnectionOptions.Controls.Add(this.panel20);
            this.pnlConnectionOptions.Controls.Add(this.panel21);
            this.pnlConnectionOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlConnectionOptions.Location = new System.Drawing.Point(3, 72);
            this.pnlConnectionOptions.Name = "pnlConnectionOptions";
            this.pnlConnectionOptions.Size = new System.Drawing.Size(442, 29);
            this.pnlConnectionOptions.TabIndex = 4;
            // 
            // panel20
            // 
            this.panel20.Controls.Add(this.rbSQLAuthenticate);
            this.panel20.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel20.Location = new System.Drawing.Point(250, 0);
            this.panel20.Name = "panel20";
            this.panel20.Size = new System.Drawing.Size(192, 29);
            this.panel20.TabIndex = 7;
            // 
            // rbSQLAuthenticate
            // 
            this.rbSQLAuthenticate.BackColor = System.Drawing.Color.Transparent;
            this.rbSQLAuthenticate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rbSQLAuthenticate.Location = new System.Drawing.Point(0, 0);
            this.rbSQLAuthenticate.Name = "rbSQLAuthenticate";
            this.rbSQLAuthenticate.Size = new System.Drawing.Size(192, 29);
            this.rbSQLAuthenticate.TabIndex = 10;
            this.rbSQLAuthenticate.Text = "Supply User";
            this.rbSQLAuthenticate.CheckedChanged += new System.EventHandler(this.rbSQLAuthenticate_CheckedChanged);
            // 
            // panel21
            // 
            this.panel21.Controls.Add(this.rbIntegrated);
            this.panel21.Controls.Add(this.panel27);
            this.panel21.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel21.Location = new System.Drawing.Point(0, 0);
            this.panel21.Name = "panel21";
            this.panel21.Size = new System.Drawing.Size(245, 29);
            this.panel21.TabIndex = 6;
            // 
            // rbIntegrated
            // 
            this.rbIntegrated.BackColor = System.Drawing.Color.Transparent;
            this.rbIntegrated.Checked = true;
            this.rbIntegrated.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rbIntegrated.Location = new System.Drawing.Point(76, 0);
            this.rbIntegrated.Name = "rbIntegrated";
            this.rbIntegrated.Size = new System.Drawing.Size(169, 29);
            this.rbIntegrated.TabIndex = 8;
            this.rbIntegrated.TabStop = true;
            this.rbIntegrated.Text = "Integrated security";
            this.rbIntegrated.CheckedChanged += new System.EventHandler(this.rbIntegrated_CheckedChanged);
            // 
            // panel27
            // 
            this.panel27.BackColor = System.Drawing.Color.Transparent;
            this.panel27.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel27.Location = new System.Drawing.Point(0, 0);
            this.panel27.Name = "panel27";
            this.panel27.Size = new System.Drawing.Size(76, 29);
            this.panel27.TabIndex = 7;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel8);
            this.panel2.Controls.Add(this.panel6);
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(3, 48);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(442, 24);
            this.panel2.TabIndex = 3;
            // 
            // panel8
            // 
            this.panel8.BackColor = System.Drawing.Color.Transparent;
            this.panel8.Controls.Add(this.cboCatalogList);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel8.DockPadding.Bottom = 5;
            this.panel8.DockPadding.Left = 5;
            this.panel8.DockPadding.Right = 5;
            this.panel8.DockPadding.Top = 1;
            this.panel8.Location = new System.Drawing.Point(72, 0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(338, 24);
            this.panel8.TabIndex = 3;
            // 
            // cboCatalogList
            // 
            this.cboCatalogList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboCatalogList.ItemHeight = 13;
            this.cboCatalogList.Location = new System.Drawing.Point(5, 1);
            this.cboCatalogList.Name = "cboCatalogList";
            this.cboCatalogList.Size = new System.Drawing.Size(328, 21);
            this.cboCatalogList.TabIndex = 1;
            this.cboCatalogList.SelectedIndexChanged += new System.EventHandler(this.cboCatalogList_SelectedIndexChanged);
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.Transparent;
            this.panel6.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel6.Location = new System.Drawing.Point(410, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(32, 24);
            this.panel6.TabIndex = 2;
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.Transparent;
            this.panel4.Controls.Add(this.lblSQLCatalogName);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel4.DockPadding.All = 5;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(72, 24);
            this.panel4.TabIndex = 1;
            // 
            // lblSQLCatalogName
            // 
            this.lblSQLCatalogName.BackColor = System.Drawing.Color.Transparent;
            this.lblSQLCatalogName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSQLCatalogName.Location = new System.Drawing.Point(5, 5);
            this.lblSQLCatalogName.Name = "lblSQLCatalogName";
            this.lblSQLCatalogName.Size = new System.Drawing.Size(62, 14);
            this.lblSQLCatalogName.TabIndex = 1;
            this.lblSQLCatalogName.Text = "Catalogs:";
            this.lblSQLCatalogName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Controls.Add(this.panel7);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 16);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(442, 32);
            this.panel1.TabIndex = 1;
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.Transparent;
            this.panel5.Controls.Add(this.cboServerList);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.DockPadding.All = 5;
            this.panel5.Location = new System.Drawing.Point(72, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(338, 32);
            this.panel5.TabIndex = 3;
            // 
            // cboServerList
            // 
            this.cboServerList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboServerList.Location = new System.Drawing.Point(5, 5);
            this.cboServerList.Name = "cboServerList";
            this.cboServerList.Size = new System.Drawing.Size(328, 21);
            this.cboServerList.TabIndex = 0;
            this.cboServerList.SelectedIndexChanged += new System.EventHandler(this.cboServerList_SelectedIndexChanged);
            // 
            // panel7
            // 
            this.panel7.BackColor = System.Drawing.Color.Transparent;
            this.panel7.Controls.Add(this.btnRefresh);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel7.Location = new System.Drawing.Point(410, 0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(32, 32);
            this.panel7.TabIndex = 2;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnRefresh.Image")));
            this.btnRefresh.Location = new System.Drawing.Point(4, 4);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(24, 24);
            this.btnRefresh.TabIndex = 0;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.lblSQLServerName);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.DockPadding.All = 5;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(72, 32);
            this.panel3.TabIndex = 0;
            // 
            // lblSQLServerName
            // 
            this.lblSQLServerName.BackColor = System.Drawing.Color.Transparent;
            this.lblSQLServerName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSQLServerName.Location = new System.Drawing.Point(5, 5);
            this.lblSQLServerName.Name = "lblSQLServerName";
            this.lblSQLServerName.Size = new System.Drawing.Size(62, 22);
            this.lblSQLServerName.TabIndex = 0;
            this.lblSQLServerName.Text = "Server:";
            this.lblSQLServerName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel25
            // 
            this.panel25.Controls.Add(this.gbTestConn);
            this.panel25.Controls.Add(this.gbConnSettings);
            this.panel25.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel25.Location = new System.Drawing.Point(0, 104);
            this.panel25.Name = "panel25";
            this.panel25.Size = new System.Drawing.Size(448, 112);
            this.panel25.TabIndex = 6;
            // 
            // gbTestConn
            // 
            this.gbTestConn.Controls.Add(this.panel18);
            this.gbTestConn.Controls.Add(this.panel17);
            this.gbTestConn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbTestConn.Location = new System.Drawing.Point(216, 0);
            this.gbTestConn.Name = "gbTestConn";
            this.gbTestConn.Size = new System.Drawing.Size(232, 112);
            this.gbTestConn.TabIndex = 8;
            this.gbTestConn.TabStop = false;
            this.gbTestConn.Text = "Test";
            // 
            // panel18
            // 
            this.panel18.Controls.Add(this.tbConnTextLog);
            this.panel18.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel18.DockPadding.All = 5;
            this.panel18.Location = new System.Drawing.Point(3, 16);
            this.panel18.Name = "panel18";
            this.panel18.Size = new System.Drawing.Size(226, 70);
            this.panel18.TabIndex = 1;
            // 
            // tbConnTextLog
            // 
            this.tbConnTextLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbConnTextLog.Location = new System.Drawing.Point(5, 5);
            this.tbConnTextLog.Multiline = true;
            this.tbConnTextLog.Name = "tbConnTextLog";
            this.tbConnTextLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbConnTextLog.Size = new System.Drawing.Size(216, 60);
            this.tbConnTextLog.TabIndex = 0;
            this.tbConnTextLog.Text = "";
            // 
            // panel17
            // 
            this.panel17.Controls.Add(this.panel26);
            this.panel17.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel17.Location = new System.Drawing.Point(3, 86);
            this.panel17.Name = "panel17";
            this.panel17.Size = new System.Drawing.Size(226, 23);
            this.panel17.TabIndex = 0;
            // 
            // panel26
            // 
            this.panel26.Controls.Add(this.btnTestConnection);
            this.panel26.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel26.Location = new System.Drawing.Point(106, 0);
            this.panel26.Name = "panel26";
            this.panel26.Size = new System.Drawing.Size(120, 23);
            this.panel26.TabIndex = 0;
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.Location = new System.Drawing.Point(8, 1);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new System.Drawing.Size(108, 20);
            this.btnTestConnection.TabIndex = 1;
            this.btnTestConnection.Text = "Test";
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // gbConnSettings
            // 
            this.gbConnSettings.Controls.Add(this.panel19);
            this.gbConnSettings.Controls.Add(this.panel13);
            this.gbConnSettings.Controls.Add(this.panel9);
            this.gbConnSettings.Dock = System.Windows.Forms.DockStyle.Left;
            this.gbConnSettings.Location = new System.Drawing.Point(0, 0);
            this.gbConnSettings.Name = "gbConnSettings";
            this.gbConnSettings.Size = new System.Drawing.Size(216, 112);
            this.gbConnSettings.TabIndex = 7;
            this.gbConnSettings.TabStop = false;
            this.gbConnSettings.Text = "Connection";
            this.gbConnSettings.Visible = false;
            // 
            // panel19
            // 
            this.panel19.Controls.Add(this.panel22);
            this.panel19.Controls.Add(this.panel23);
            this.panel19.Controls.Add(this.panel24);
            this.panel19.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel19.Location = new System.Drawing.Point(3, 72);
            this.panel19.Name = "panel19";
            this.panel19.Size = new System.Drawing.Size(210, 32);
            this.panel19.TabIndex = 6;
            // 
            // panel22
            // 
            this.panel22.BackColor = System.Drawing.Color.Transparent;
            this.panel22.Controls.Add(this.tbDomain);
            this.panel22.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel22.DockPadding.Bottom = 5;
            this.panel22.DockPadding.Left = 5;
            this.panel22.DockPadding.Right = 5;
            this.panel22.DockPadding.Top = 5;
            this.panel22.Location = new System.Drawing.Point(64, 0);
            this.panel22.Name = "panel22";
            this.panel22.Size = new System.Drawing.Size(130, 32);
            this.panel22.TabIndex = 3;
            // 
            // tbDomain
            // 
            this.tbDomain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbDomain.Location = new System.Drawing.Point(5, 5);
            this.tbDomain.Name = "tbDomain";
            this.tbDomain.Size = new System.Drawing.Size(120, 20);
            this.tbDomain.TabIndex = 1;
            this.tbDomain.Text = "";
            this.tbDomain.TextChanged += new System.EventHandler(this.tbDomain_TextChanged);
            // 
            // panel23
            // 
            this.panel23.BackColor = System.Drawing.Color.Transparent;
            this.panel23.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel23.Location = new System.Drawing.Point(194, 0);
            this.panel23.Name = "panel23";
            this.panel23.Size = new System.Drawing.Size(16, 32);
            this.panel23.TabIndex = 2;
            // 
            // panel24
            // 
            this.panel24.BackColor = System.Drawing.Color.Transparent;
            this.panel24.Controls.Add(this.lblSqlDomain);
            this.panel24.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel24.DockPadding.All = 5;
            this.panel24.Location = new System.Drawing.Point(0, 0);
            this.panel24.Name = "panel24";
            this.panel24.Size = new System.Drawing.Size(64, 32);
            this.panel24.TabIndex = 1;
            // 
            // lblSqlDomain
            // 
            this.lblSqlDomain.BackColor = System.Drawing.Color.Transparent;
            this.lblSqlDomain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSqlDomain.Location = new System.Drawing.Point(5, 5);
            this.lblSqlDomain.Name = "lblSqlDomain";
            this.lblSqlDomain.Size = new System.Drawing.Size(54, 22);
            this.lblSqlDomain.TabIndex = 1;
            this.lblSqlDomain.Text = "Domain:";
            this.lblSqlDomain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel13
            // 
            this.panel13.Controls.Add(this.panel14);
            this.panel13.Controls.Add(this.panel15);
            this.panel13.Controls.Add(this.panel16);
            this.panel13.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel13.Location = new System.Drawing.Point(3, 48);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(210, 24);
            this.panel13.TabIndex = 5;
            // 
            // panel14
            // 
            this.panel14.BackColor = System.Drawing.Color.Transparent;
            this.panel14.Controls.Add(this.tbPwd);
            this.panel14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel14.DockPadding.Bottom = 5;
            this.panel14.DockPadding.Left = 5;
            this.panel14.DockPadding.Right = 5;
            this.panel14.DockPadding.Top = 1;
            this.panel14.Location = new System.Drawing.Point(64, 0);
            this.panel14.Name = "panel14";
            this.panel14.Size = new System.Drawing.Size(130, 24);
            this.panel14.TabIndex = 3;
            // 
            // tbPwd
            // 
            this.tbPwd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbPwd.Location = new System.Drawing.Point(5, 1);
            this.tbPwd.Name = "tbPwd";
            this.tbPwd.PasswordChar = '*';
            this.tbPwd.Size = new System.Drawing.Size(120, 20);
            this.tbPwd.TabIndex = 1;
            this.tbPwd.Text = "";
            this.tbPwd.TextChanged += new System.EventHandler(this.tbPwd_TextChanged);
            // 
            // panel15
            // 
            this.panel15.BackColor = System.Drawing.Color.Transparent;
            this.panel15.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel15.Location = new System.Drawing.Point(194, 0);
            this.panel15.Name = "panel15";
            this.panel15.Size = new System.Drawing.Size(16, 24);
            this.panel15.TabIndex = 2;
            // 
            // panel16
            // 
            this.panel16.BackColor = System.Drawing.Color.Transparent;
            this.panel16.Controls.Add(this.lblSQLPwd);
            this.panel16.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel16.DockPadding.All = 5;
            this.panel16.Location = new System.Drawing.Point(0, 0);
            this.panel16.Name = "panel16";
            this.panel16.Size = new System.Drawing.Size(64, 24);
            this.panel16.TabIndex = 1;
            // 
            // lblSQLPwd
            // 
            this.lblSQLPwd.BackColor = System.Drawing.Color.Transparent;
            this.lblSQLPwd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSQLPwd.Location = new System.Drawing.Point(5, 5);
            this.lblSQLPwd.Name = "lblSQLPwd";
            this.lblSQLPwd.Size = new System.Drawing.Size(54, 14);
            this.lblSQLPwd.TabIndex = 1;
            this.lblSQLPwd.Text = "Password:";
            this.lblSQLPwd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel9
            // 
            this.panel9.Controls.Add(this.panel10);
            this.panel9.Controls.Add(this.panel11);
            this.panel9.Controls.Add(this.panel12);
            this.panel9.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel9.Location = new System.Drawing.Point(3, 16);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(210, 32);
            this.panel9.TabIndex = 4;
            // 
            // panel10
            // 
            this.panel10.BackColor = System.Drawing.Color.Transparent;
            this.panel10.Controls.Add(this.tbUserName);
            this.panel10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel10.DockPadding.All = 5;
            this.panel10.Location = new System.Drawing.Point(64, 0);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(130, 32);
            this.panel10.TabIndex = 3;
            // 
            // tbUserName
            // 
            this.tbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbUserName.Location = new System.Drawing.Point(5, 5);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(120, 20);
            this.tbUserName.TabIndex = 0;
            this.tbUserName.Text = "";
            this.tbUserName.TextChanged += new System.EventHandler(this.tbUserName_TextChanged);
            // 
            // panel11
            // 
            this.panel11.BackColor = System.Drawing.Color.Transparent;
            this.panel11.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel11.Location = new System.Drawing.Point(194, 0);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(16, 32);
            this.panel11.TabIndex = 2;
            // 
            // panel12
            // 
            this.panel12.BackColor = System.Drawing.Color.Transparent;
            this.panel12.Controls.Add(this.lblSQLUser);
            this.panel12.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel12.DockPadding.All = 5;
            this.panel12.Location = new System.Drawing.Point(0, 0);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(64, 32);
            this.panel12.TabIndex = 1;
            // 
            // lblSQLUser
            // 
            this.lblSQLUser.BackColor = System.Drawing.Color.Transparent;
            this.lblSQLUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSQLUser.Location = new System.Drawing.Point(5, 5);
            this.lblSQLUser.Name = "lblSQLUser";
            this.lblSQLUser.Size = new System.Drawing.Size(54, 22);
            this.lblSQLUser.TabIndex = 1;
            this.lblSQLUser.Text = "User:";
            this.lblSQLUser.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SqlServerSelect
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel25);
            this.Controls.Add(this.gbSetName);
            this.Name = "SqlServerSelect";
            this.Size = new System.Drawing.Size(448, 216);
            this.gbSetName.ResumeLayout(false);
            this.pnlConnectionOptions.ResumeLayout(false);
            this.panel20.ResumeLayout(false);
            this.panel21.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel25.ResumeLayout(false);
            this.gbTestConn.ResumeLayout(false);
            this.panel18.ResumeLayout(false);
            this.panel17.ResumeLayout(false);
            this.panel26.ResumeLayout(false);
            this.gbConnSettings.ResumeLayout(false);
            this.panel19.ResumeLayout(false);
            this.panel22.ResumeLayout(false);
            this.panel24.ResumeLayout(false);
            this.panel13.ResumeLayout(false);
            this.panel14.ResumeLayout(false);
            this.panel16.ResumeLayout(false);
            this.panel9.ResumeLayout(false);
            this.panel10.ResumeLayout(false);
            this.panel12.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Control Callbacks
		private void cboServerList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Raised before the catalog list is rebuilt, so a handler reading SqlCatalogName at
			// this point still sees the previous catalog text.
			RaiseControlChanged();
			cboCatalogList.Items.Clear();
			cboCatalogList.Text = string.Empty;
			string[] catalogs;

			// SelectedItem is null when the server name was typed rather than picked, leaving the
			// catalog list empty.
			if(cboServerList.SelectedItem != null)
			{
				foreach(string c in ((cboListItem)cboServerList.SelectedItem).Tag as System.Collections.Specialized.StringCollection)
				{
					if(catalogFilter != null && catalogFilter != string.Empty) 
					{
						// Each catalog is kept if it contains any filter part, compared
						// case-sensitively with IndexOf. With filter "CRM|Test" and separator "|",
						// "MyCRM_DB" and "Test01" are listed and "master" is not. A trailing
						// separator yields an empty part, IndexOf("") returns 0, and every catalog
						// then matches.
						catalogs = catalogFilter.Split(filterSeparator.ToCharArray());
						bool contains = false;
						foreach(string cat in catalogs)
						{
							if(c.IndexOf(cat) != -1)
							{
								contains = true;
								break;
							}
						}
						if(contains)
							cboCatalogList.Items.Add(c);
					}
					else
						cboCatalogList.Items.Add(c);
				}
			}
		}
		/// <summary>
		/// This function reads out all available servers and their catalogs,
		/// using the typed server name if it is not in the list
		/// </summary>
		public void GetSqlServerInfos()
		{
			// SelectedIndex is -1 with non-empty text only when the name was typed; that name
			// becomes the enumeration address, and in every other case a full enumeration runs.
			if(cboServerList.SelectedIndex == -1 && cboServerList.Text != string.Empty)
				ReadServerInfo(cboServerList.Text);
			else 
				ReadServerInfo(null);
		}
		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			// Impersonation is used only when "Supply User" is checked and a user name is given.
			// NEW_CREDENTIALS logon keeps the local identity and applies the supplied credentials
			// to outbound network access.
			if(!this.rbIntegrated.Checked && SqlUserName != null && SqlUserName != string.Empty)
			{
				DPUIController.Instance.DebugMsg("[SQL.ctor] No integrated Security - Impersonate user");
				WindowsImpersonationContext impCtx = NetworkSecurity.ImpersonateUser(SqlUserDomain, SqlUserName, 
					SqlUserPassword, LogonType.LOGON32_LOGON_NEW_CREDENTIALS, LogonProvider.LOGON32_PROVIDER_DEFAULT);
				DPUIController.Instance.DebugMsg("[SQL.ctor] "+impCtx.ToString());
				try
				{
					GetSqlServerInfos();
				}
				finally
				{
					// Undo runs in finally, so the thread returns to its own identity even if
					// enumeration throws.
					impCtx.Undo();
				}
			}
			else
				GetSqlServerInfos();
		}
		private void rbSQLAuthenticate_CheckedChanged(object sender, System.EventArgs e)
		{
			// The two handlers keep the radio pair opposite and show the credentials box only for
			// supplied users. Setting the other button fires its handler once more, which writes
			// the same values, so one click can raise OnControlChanged more than once.
			gbConnSettings.Visible = rbSQLAuthenticate.Checked;
			rbIntegrated.Checked = !rbSQLAuthenticate.Checked;
			RaiseControlChanged();
		}
		private void rbIntegrated_CheckedChanged(object sender, System.EventArgs e)
		{
			gbConnSettings.Visible = rbSQLAuthenticate.Checked;
			rbSQLAuthenticate.Checked = !rbIntegrated.Checked;
			RaiseControlChanged();
		}
		/// <summary>
		/// run the connection test
		/// </summary>
		private bool RunConnTest()
		{
			// ret reports only that no exception was thrown; listeners get
			// initParams.SqlConnectionSuccess as the connection outcome.
			bool ret = false;
			// user input validation
			if(this.cboServerList.Text == null || this.cboServerList.Text == string.Empty 
				|| this.cboCatalogList.Text == null || this.cboCatalogList.Text == string.Empty)
			{
				// Checks combo texts, so typed server and catalog names pass validation.
				MessageBox.Show("Please enter server and catalog name");
				return false;
			}
			this.Cursor = Cursors.WaitCursor; 
			// Cleared before SetLogBox routes debug output into it, so the box shows only this
			// run's log.
			this.tbConnTextLog.Text = "";
			try
			{
				//test direct
				{
					InitParameters initParams = new InitParameters(Definitions.eConnectionType.sqlServer);
					initParams.SqlServerNameOnline = this.cboServerList.Text;
					initParams.SqlDatabaseNameOnline = this.cboCatalogList.Text;
					initParams.SqlIntegratedSecurity = this.rbIntegrated.Checked;
					initParams.UserName = SqlUserName;
					initParams.UserPassword = SqlUserPassword;
					initParams.UserDomain = SqlUserDomain;
                    // Both settings are made on the shared DPUIController instance and stay in
                    // effect after this method returns.
                    DPUIController.Instance.DebugMode = true;
                    DPUIController.Instance.SetLogBox(this.tbConnTextLog);
					ALVORIA.CrmDataProvider.Interfaces.ICrmCommunication testProvider = CrmCommunication.GetProvider(initParams);
					// Reading the current CRM user forces the provider to reach the database; the
					// resulting string is discarded, and any exception lands in the catch below.
					testProvider.GetCurrentCrmUser().UserId.ToString();

					RaiseOnConnectionTest(initParams.SqlConnectionSuccess);
				}
				ret = true;
			} 
			catch
			{
				// Every exception is reported as a failed test; its message is not shown.
				RaiseOnConnectionTest(false);
			}
			// Reached after both the success and failure paths, so the cursor is restored either
			// way.
			this.Cursor = Cursors.Default; 
			return ret;
		}
		/// <summary>
		/// Run connection test without any message
		/// </summary>
		public bool RunConnectionTest()
		{
			// Saves the flag, suppresses the result message boxes for one run, then restores it.
			// The "enter server and catalog" box in RunConnTest is not governed by this flag and
			// still appears.
			bool showMessage = displayTestResult;
			displayTestResult = false;
			bool ret = RunConnTest();
			displayTestResult = showMessage;
			return ret;
		}		
		private void btnTestConnection_Click(object sender, System.EventArgs e)
		{
			// The return value is ignored; the user sees the outcome through the message box and
			// the event.
			RunConnTest();
		}
		private void RaiseOnConnectionTest(bool res)
		{
			// MessageBox.Show is modal, so OnConnectionTest subscribers run only after the user
			// closes the box.
			if(displayTestResult)
			{
				if(res)
					MessageBox.Show(DisplayTestSuccessful);
				else
					MessageBox.Show(DisplayTestFailed);
			}
			//event throwing
			if (this.OnConnectionTest != null)
			{
				this.OnConnectionTest(res);
			}
		}
		private void RaiseControlChanged()
		{
			// The null check covers the case of no subscribers.
			if (this.OnControlChanged != null)
			{
				this.OnControlChanged();
			}
		}
		/// <summary>
		/// the catalog selection event handler
		/// </summary>
		private void cboCatalogList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Catalog changes only notify the host; the catalog is read through SqlCatalogName
			// when needed.
			RaiseControlChanged();
		}
		/// <summary>
		/// the User name modification event handler
		/// </summary>
		private void tbUserName_TextChanged(object sender, System.EventArgs e)
		{
			RaiseControlChanged();
		}
		/// <summary>
		/// the password modification event handler
		/// </summary>
		private void tbPwd_TextChanged(object sender, System.EventArgs e)
		{
			RaiseControlChanged();
		}
		/// <summary>
		/// the domain modification event handler
		/// </summary>
		private void tbDomain_TextChanged(object sender, System.EventArgs e)
		{
			// Like the user name and password handlers, this only notifies the host; the domain is
			// read later through SqlUserDomain for impersonation and the connection test.
			RaiseControlChanged();
		}
		#endregion
	}
}

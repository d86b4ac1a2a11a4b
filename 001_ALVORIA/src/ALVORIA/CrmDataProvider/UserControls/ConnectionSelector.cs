/*
 * Shows a preferred-connection choice (web service or SQL Server) and hosts two selector controls
 * that hold the settings for each connection type. Setting RegistryPath loads stored
 * InitParameters into both selectors and the radio buttons. Change and test events from the
 * selectors update shared flags that record whether anything was edited and whether each
 * connection last passed a test. GetConnectionSettings reads everything back into a new
 * InitParameters, optionally re-running a stale test. The tab control decides which of two
 * Fill-docked panels covering the same area is visible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Helper;
using static ALVORIA.CrmDataProvider.Helper.Definitions;

namespace ALVORIA.CrmDataProvider.UserControls
{
	public class ConnectionSelector : System.Windows.Forms.UserControl
	{
		#region Member variables and components
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel pnlWebService;
		private ALVORIA.CrmDataProvider.UserControls.SqlServerSelect sqlServerSelect1;
		private ALVORIA.CrmDataProvider.UserControls.WebServiceSelect webServiceSelect1;
		private System.Windows.Forms.Panel pnlSqlServer;
		private System.Windows.Forms.Panel pnlTabCtrl;
		private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageSql;
		private System.Windows.Forms.TabPage tabPageWeb;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.RadioButton rbPreferWebService;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.RadioButton rbPreferSQL;
		private System.Windows.Forms.Panel pnlPreferredConnection;

		private System.ComponentModel.IContainer components = null;

		private ConnectionSelectorLanguage	selectorStrings = null;

		private string				regPath = string.Empty;

		/// <summary>
		/// Both test flags start true, so a connection the user never touched counts as passed; an
		/// OnControlChanged event sets its flag to false until a test succeeds.
		/// </summary>
		private bool				sqlConnTested = true;
		private bool				webConnTested = true;
		/// <summary>
		/// Set by the radio button handlers and by both selectors' change events, and reported
		/// through ParameterChanged and InitParameters.ParameterChanged.
		/// </summary>
		private bool				ctrlChanged = false;
		private bool				optionsExclusive = false;
		#endregion

		public ConnectionSelector()
		{
			// Handlers are attached only after InitializeComponent, so events raised while the
			// designer code assigns selector properties do not reach them or mark the control as
			// changed.
			InitializeComponent();

			// install callbacks
			sqlServerSelect1.OnControlChanged +=new ALVORIA.CrmDataProvider.UserControls.SqlServerSelect.VoidEvent(sqlServerSelect1_OnControlChanged);
			sqlServerSelect1.OnConnectionTest +=new ALVORIA.CrmDataProvider.UserControls.SqlServerSelect.ConnectionTestEvent(sqlServerSelect1_OnConnectionTest);
			webServiceSelect1.OnControlChanged +=new ALVORIA.CrmDataProvider.UserControls.WebServiceSelect.VoidEvent(webServiceSelect1_OnControlChanged);
			webServiceSelect1.OnConnectionTest +=new ALVORIA.CrmDataProvider.UserControls.WebServiceSelect.ConnectionTestEvent(webServiceSelect1_OnConnectionTest);
		}

		#region Component Designer generated code

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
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
			this.pnlPreferredConnection = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.rbPreferSQL = new System.Windows.Forms.RadioButton();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.rbPreferWebService = new System.Windows.Forms.RadioButton();
			this.labelHeader = new System.Windows.Forms.Label();
			this.pnlTabCtrl = new System.Windows.Forms.Panel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageWeb = new System.Windows.Forms.TabPage();
			this.tabPageSql = new System.Windows.Forms.TabPage();
			this.pnlSqlServer = new System.Windows.Forms.Panel();
			this.sqlServerSelect1 = new ALVORIA.CrmDataProvider.UserControls.SqlServerSelect();
			this.pnlWebService = new System.Windows.Forms.Panel();
			this.webServiceSelect1 = new ALVORIA.CrmDataProvider.UserControls.WebServiceSelect();
			this.pnlPreferredConnection.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel5.SuspendLayout();
			this.pnlTabCtrl.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.pnlSqlServer.SuspendLayout();
			this.pnlWebService.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlPreferredConnection
			// 
			this.pnlPreferredConnection.BackColor = System.Drawing.Color.Transparent;
			this.pnlPreferredConnection.Controls.Add(this.panel2);
			this.pnlPreferredConnection.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlPreferredConnection.Location = new System.Drawing.Point(0, 0);
			this.pnlPreferredConnection.Name = "pnlPreferredConnection";
			this.pnlPreferredConnection.Size = new System.Drawing.Size(488, 24);
			this.pnlPreferredConnection.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Transparent;
			this.panel2.Controls.Add(this.panel4);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Controls.Add(this.labelHeader);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.DockPadding.Left = 5;
			this.panel2.DockPadding.Right = 5;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(488, 24);
			this.panel2.TabIndex = 0;
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.Color.Transparent;
			this.panel4.Controls.Add(this.rbPreferSQL);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.DockPadding.All = 5;
			this.panel4.Location = new System.Drawing.Point(296, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(187, 24);
			this.panel4.TabIndex = 3;
			// 
			// rbPreferSQL
			// 
			this.rbPreferSQL.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rbPreferSQL.Location = new System.Drawing.Point(5, 5);
			this.rbPreferSQL.Name = "rbPreferSQL";
			this.rbPreferSQL.Size = new System.Drawing.Size(177, 14);
			this.rbPreferSQL.TabIndex = 0;
			this.rbPreferSQL.Text = "SQL Server";
			this.rbPreferSQL.CheckedChanged += new System.EventHandler(this.rbPreferSQL_CheckedChanged);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.panel5);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel3.Location = new System.Drawing.Point(120, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(176, 24);
			this.panel3.TabIndex = 2;
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.Color.Transparent;
			this.panel5.Controls.Add(this.rbPreferWebService);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.DockPadding.All = 5;
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(176, 24);
			this.panel5.TabIndex = 1;
			// 
			// rbPreferWebService
			// 
			this.rbPreferWebService.Checked = true;
			this.rbPreferWebService.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rbPreferWebService.Location = new System.Drawing.Point(5, 5);
			this.rbPreferWebService.Name = "rbPreferWebService";
			this.rbPreferWebService.Size = new System.Drawing.Size(166, 14);
			this.rbPreferWebService.TabIndex = 1;
			this.rbPreferWebService.TabStop = true;
			this.rbPreferWebService.Text = "Web Service";
			this.rbPreferWebService.CheckedChanged += new System.EventHandler(this.rbPreferWebService_CheckedChanged);
			// 
			// labelHeader
			// 
			this.labelHeader.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelHeader.Location = new System.Drawing.Point(5, 0);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(115, 24);
			this.labelHeader.TabIndex = 0;
			this.labelHeader.Text = "Preferred connection:";
			this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pnlTabCtrl
			// 
			this.pnlTabCtrl.BackColor = System.Drawing.Color.Transparent;
			this.pnlTabCtrl.Controls.Add(this.tabControl1);
			this.pnlTabCtrl.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTabCtrl.DockPadding.Top = 4;
			this.pnlTabCtrl.Location = new System.Drawing.Point(0, 24);
			this.pnlTabCtrl.Name = "pnlTabCtrl";
			this.pnlTabCtrl.Size = new System.Drawing.Size(488, 26);
			this.pnlTabCtrl.TabIndex = 1;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageWeb);
			this.tabControl1.Controls.Add(this.tabPageSql);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(488, 22);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPageWeb
			// 
			this.tabPageWeb.Location = new System.Drawing.Point(4, 22);
			this.tabPageWeb.Name = "tabPageWeb";
			this.tabPageWeb.Size = new System.Drawing.Size(480, 0);
			this.tabPageWeb.TabIndex = 1;
			this.tabPageWeb.Text = "WebService";
			// 
			// tabPageSql
			// 
			this.tabPageSql.Location = new System.Drawing.Point(4, 22);
			this.tabPageSql.Name = "tabPageSql";
			this.tabPageSql.Size = new System.Drawing.Size(480, -4);
			this.tabPageSql.TabIndex = 0;
			this.tabPageSql.Text = "SQL";
			// 
			// pnlSqlServer
			// 
			this.pnlSqlServer.BackColor = System.Drawing.Color.Transparent;
			this.pnlSqlServer.Controls.Add(this.sqlServerSelect1);
			this.pnlSqlServer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlSqlServer.DockPadding.Top = 5;
			this.pnlSqlServer.Location = new System.Drawing.Point(0, 50);
			this.pnlSqlServer.Name = "pnlSqlServer";
			this.pnlSqlServer.Size = new System.Drawing.Size(488, 310);
			this.pnlSqlServer.TabIndex = 2;
			// 
			// sqlServerSelect1
			// 
			this.sqlServerSelect1.AllowConnectionSelect = true;
			this.sqlServerSelect1.AllowConnectionTest = true;
			this.sqlServerSelect1.BackColor = System.Drawing.SystemColors.Control;
			this.sqlServerSelect1.CatalogFilter = "_MSCRM";
			this.sqlServerSelect1.DisplayTestFailed = "Connection test failed!";
			this.sqlServerSelect1.DisplayTestResult = true;
			this.sqlServerSelect1.DisplayTestSuccessful = "Connection test succeeded!";
			this.sqlServerSelect1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sqlServerSelect1.FilterSeparator = "|";
			this.sqlServerSelect1.LabelButtonRunTest = "Test";
			this.sqlServerSelect1.LabelCatalogSelect = "Catalogs:";
			this.sqlServerSelect1.LabelDomain = "Domain:";
			this.sqlServerSelect1.LabelOptionIntegratedSecurity = "Integrated security";
			this.sqlServerSelect1.LabelOptionSupplyUser = "Supply User";
			this.sqlServerSelect1.LabelPassword = "Password:";
			this.sqlServerSelect1.LabelSectionConnectionTest = "Test";
			this.sqlServerSelect1.LabelSectionSqlServer = "SQL Server";
			this.sqlServerSelect1.LabelSectionSqlUser = "Connection";
			this.sqlServerSelect1.LabelServerSelect = "Server:";
			this.sqlServerSelect1.LabelUsername = "User:";
			this.sqlServerSelect1.Location = new System.Drawing.Point(0, 5);
			this.sqlServerSelect1.Name = "sqlServerSelect1";
			this.sqlServerSelect1.Size = new System.Drawing.Size(488, 305);
			this.sqlServerSelect1.SqlCatalogName = "";
			this.sqlServerSelect1.SqlServerName = "";
			this.sqlServerSelect1.SqlUserDomain = "";
			this.sqlServerSelect1.SqlUserName = "";
			this.sqlServerSelect1.SqlUserPassword = "Od2FjgG8xtQ5LmceISqUgY==";
			this.sqlServerSelect1.TabIndex = 0;
			this.sqlServerSelect1.UseIntegratedSecurity = true;
			// 
			// pnlWebService
			// 
			this.pnlWebService.BackColor = System.Drawing.Color.Transparent;
			this.pnlWebService.Controls.Add(this.webServiceSelect1);
			this.pnlWebService.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlWebService.DockPadding.Top = 5;
			this.pnlWebService.Location = new System.Drawing.Point(0, 50);
			this.pnlWebService.Name = "pnlWebService";
			this.pnlWebService.Size = new System.Drawing.Size(488, 310);
			this.pnlWebService.TabIndex = 3;
			// 
			// webServiceSelect1
			// 
			this.webServiceSelect1.AllowConnectionSelect = true;
			this.webServiceSelect1.AllowConnectionTest = true;
			this.webServiceSelect1.BackColor = System.Drawing.SystemColors.Control;
			this.webServiceSelect1.DisplayTestFailed = "Connection test failed!";
			this.webServiceSelect1.DisplayTestResult = true;
			this.webServiceSelect1.DisplayTestSuccessful = "Connection test succeeded!";
			this.webServiceSelect1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webServiceSelect1.HttpsCertificatePath = "";
			this.webServiceSelect1.HttpsEnabled = false;
			this.webServiceSelect1.LabelButtonRunTest = "Test";
			this.webServiceSelect1.LabelCertificate = "Certificate:";
			this.webServiceSelect1.LabelDomain = "Domain:";
			this.webServiceSelect1.LabelHttpsDescription = "Https:";
			this.webServiceSelect1.LabelOptionIntegratedSecurity = "Integrated security";
			this.webServiceSelect1.LabelOptionSupplyUser = "Supply User";
			this.webServiceSelect1.LabelPassword = "Password:";
			this.webServiceSelect1.LabelSectionConnectionTest = "Test";
			this.webServiceSelect1.LabelSectionWebServer = "Web Server";
			this.webServiceSelect1.LabelSectionWebServiceUser = "Connection";
			this.webServiceSelect1.LabelServerName = "Server:";
			this.webServiceSelect1.LabelUsername = "User:";
			this.webServiceSelect1.Location = new System.Drawing.Point(0, 5);
			this.webServiceSelect1.Name = "webServiceSelect1";
			this.webServiceSelect1.Size = new System.Drawing.Size(488, 305);
			this.webServiceSelect1.TabIndex = 0;
			this.webServiceSelect1.UseIntegratedSecurity = true;
			this.webServiceSelect1.WebServerName = "";
			this.webServiceSelect1.WebServiceUserDomain = "";
			this.webServiceSelect1.WebServiceUserName = "";
			this.webServiceSelect1.WebServiceUserPassword = "Od2FjgG8xtQ5LmceISqUgY==";
			// 
			// ConnectionSelector
			// 
			this.Controls.Add(this.pnlWebService);
			this.Controls.Add(this.pnlSqlServer);
			this.Controls.Add(this.pnlTabCtrl);
			this.Controls.Add(this.pnlPreferredConnection);
			this.Name = "ConnectionSelector";
			this.Size = new System.Drawing.Size(488, 360);
			this.pnlPreferredConnection.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.pnlTabCtrl.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.pnlSqlServer.ResumeLayout(false);
			this.pnlWebService.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		#region Property Implementation

		/// <summary>
		/// Assigning this writes both radio buttons, which fires their CheckedChanged handlers and
		/// sets ctrlChanged.
		/// </summary>
		public bool SqlPreferred 
		{
			get { return rbPreferSQL.Checked; }
			set 
			{
				rbPreferSQL.Checked	  = value;
				rbPreferWebService.Checked  = !value;
			}
		}

		public bool AllowPreferrenceChange 
		{
			get { return rbPreferSQL.Enabled; }
			set	
			{
				rbPreferSQL.Enabled = value;
				rbPreferWebService.Enabled = value;
			}
		}

		public bool ParameterChanged 
		{
			get	{ return ctrlChanged; }
		}

		public bool WebServicePreferred 
		{
			get { return rbPreferWebService.Checked; }
			set 
			{
				rbPreferSQL.Checked	  = !value;
				rbPreferWebService.Checked  = value;
			}
		}

		public bool PreferredConnectionSelectAllowed 
		{
			get { return pnlPreferredConnection.Enabled; }
			set	{ pnlPreferredConnection.Enabled = value; }
		}

		
		public string RegistryPath 
		{
			get	{ return regPath; }

			set
			{
				regPath = value;
				// The UsageMode check keeps stored settings from loading in the designer; a null
				// or empty path assigns the field but leaves all controls as they are.
				if( ( System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime ) && 
					( regPath != null ) && ( regPath != string.Empty ) )
				{
					InitParameters regSettings = new InitParameters( regPath );

					webServiceSelect1.WebServerName = regSettings.CrmServerName;
					webServiceSelect1.HttpsEnabled = regSettings.HttpsConnection;
					webServiceSelect1.HttpsCertificatePath = regSettings.HttpsCertificatePath;
					webServiceSelect1.UseIntegratedSecurity = regSettings.WebServiceIntegratedSecurity;
					webServiceSelect1.WebServiceUserName = regSettings.WebServiceUserName;
					webServiceSelect1.WebServiceUserPassword = regSettings.WebServiceUserPassword;
					webServiceSelect1.WebServiceUserDomain = regSettings.WebServiceUserDomain;

					sqlServerSelect1.SqlServerName = regSettings.SqlServerNameOnline;
					sqlServerSelect1.SqlCatalogName = regSettings.SqlDatabaseNameOnline;
					sqlServerSelect1.UseIntegratedSecurity = regSettings.SqlIntegratedSecurity;
					sqlServerSelect1.SqlUserName = regSettings.SqlUserName;
					sqlServerSelect1.SqlUserPassword = regSettings.SqlUserPassword;
					sqlServerSelect1.SqlUserDomain = regSettings.SqlUserDomain;

					WebServicePreferred = ( regSettings.PreferredConnection == Definitions.eConnectionType.webService );
					// Loading the settings changed the radio buttons, and their handlers set
					// ctrlChanged, so it is cleared to show the loaded values as unedited.
					ctrlChanged = false;
				}
			}
		}

		#endregion



		#region Internal Methods

		// select a connection type radiobutton and display configuration page
		public void SelectSQlServer()
		{
			rbPreferSQL.Checked = true;
			rbPreferWebService.Checked = false;

			// Calling the tab handler directly brings the panels in line with the current tab,
			// because setting SelectedTab to the tab already selected does not raise
			// SelectedIndexChanged.
			if( optionsExclusive )
				pnlSqlServer.Visible = true;
			else
				tabControl1_SelectedIndexChanged( null, null );

			tabControl1.SelectedTab = tabPageSql;
		}

		public void SelectWebService()
		{
			rbPreferSQL.Checked = false;
			rbPreferWebService.Checked = true;

			if( optionsExclusive )
				pnlSqlServer.Visible = false;
			else
				tabControl1_SelectedIndexChanged( null, null );

			tabControl1.SelectedTab = tabPageWeb;
		}


		/// <summary>
		/// Only one of the two overlapping panels is shown; a selected tab that is neither page
		/// leaves visibility unchanged.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( tabControl1.SelectedTab == tabPageSql )
			{
				pnlSqlServer.Visible = true;
				pnlWebService.Visible = false;
			}
			else if( tabControl1.SelectedTab == tabPageWeb )
			{
				pnlWebService.Visible = true;
				pnlSqlServer.Visible = false;
			}
		}

		/// <summary>
		/// The two radio buttons sit in different parent panels, so WinForms does not group them;
		/// these handlers clear the other button by hand to keep one choice.
		/// </summary>
		private void rbPreferSQL_CheckedChanged(object sender, System.EventArgs e)
		{
			ctrlChanged = true;
			if( rbPreferSQL.Checked )
				rbPreferWebService.Checked = false;
		}

		private void rbPreferWebService_CheckedChanged(object sender, System.EventArgs e)
		{
			ctrlChanged = true;
			if( rbPreferWebService.Checked )
				rbPreferSQL.Checked = false;
		}

		#endregion

		#region Language

		public string LabelHeader
		{
			get { return labelHeader.Text; }
			set { labelHeader.Text = value; }
		}

		public string LabelOptionSQL
		{
			get { return rbPreferSQL.Text; }
			set { rbPreferSQL.Text = value; }
		}

		public string LabelOptionWebService
		{
			get { return rbPreferWebService.Text; }
			set { rbPreferWebService.Text = value; }
		}

		public ConnectionSelectorLanguage SelectorStrings
		{
			get 
			{
				// Built once on first access and then reused, with both selectors and this control
				// passed in so it can set all their labels.
				if( selectorStrings == null )
					selectorStrings = new ConnectionSelectorLanguage( webServiceSelect1, sqlServerSelect1, this );

				return selectorStrings;
			}
		}


		public SqlServerSelect SqlServerSelector
		{
			get { return sqlServerSelect1; }
		}

		public WebServiceSelect WebServiceSelector
		{
			get {return webServiceSelect1; }
		}


		#endregion


		#region Exporting Values

		public InitParameters GetConnectionSettings()
		{
			return GetConnectionSettings( false );
		}

		/// <summary>
		/// Both connections' settings are always copied, whichever one is preferred; the preference
		/// only picks the connection type passed to the InitParameters constructor and whether the
		/// SQL test result counts.
		/// </summary>
		public InitParameters GetConnectionSettings( bool forceTest )
		{
			System.Windows.Forms.Cursor cr = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				InitParameters Settings = null;
				if( rbPreferWebService.Checked )
					Settings = new InitParameters( eConnectionType.webService );
				else
					Settings = new InitParameters( eConnectionType.sqlServer );

				Settings.ParameterChanged = ctrlChanged;

				Settings.CrmServerName = webServiceSelect1.WebServerName;
				Settings.HttpsCertificatePath = webServiceSelect1.HttpsCertificatePath;
				Settings.HttpsConnection = webServiceSelect1.HttpsEnabled;
				Settings.WebServiceUserName = webServiceSelect1.WebServiceUserName;
				Settings.WebServiceUserPassword = webServiceSelect1.WebServiceUserPassword;
				Settings.WebServiceUserDomain = webServiceSelect1.WebServiceUserDomain;
				Settings.WebServiceIntegratedSecurity = webServiceSelect1.UseIntegratedSecurity;

				// A test runs only when forced and the last known state is not passed; its result
				// is stored so a later call does not test again. Example: user edits the server,
				// the flag becomes false, forceTest true runs RunConnectionTest once.
				if( ( forceTest ) && ( !webConnTested ) )
					webConnTested = webServiceSelect1.RunConnectionTest();
				Settings.WebConnectionSuccess = webConnTested;

				Settings.SqlServerNameOnline = sqlServerSelect1.SqlServerName;
				Settings.SqlDatabaseNameOnline = sqlServerSelect1.SqlCatalogName;
				Settings.SqlUserName = sqlServerSelect1.SqlUserName;
				Settings.SqlUserPassword = sqlServerSelect1.SqlUserPassword;
				Settings.SqlUserDomain = sqlServerSelect1.SqlUserDomain;
				Settings.SqlIntegratedSecurity = sqlServerSelect1.UseIntegratedSecurity;

				// With the web service preferred, SQL success is reported as true so an untested
				// SQL setup does not count as a failure.
				if( SqlPreferred )
				{
					if( ( forceTest ) && ( !sqlConnTested ) )
						sqlConnTested = sqlServerSelect1.RunConnectionTest();
					Settings.SqlConnectionSuccess = sqlConnTested;
				}
				else
					Settings.SqlConnectionSuccess = true;
				// The cursor is restored here and again after the catch, so it returns to its old
				// value on both paths.
				this.Cursor = cr;
				return Settings;
			}
			catch{}

			// Reached only when an exception was thrown above; the caller then receives null
			// instead of partial settings.
			this.Cursor = cr;
			return null;
		}

		#endregion


		/// <summary>
		/// Any edit in the SQL selector makes its earlier test result stale until OnConnectionTest
		/// reports again.
		/// </summary>
		private void sqlServerSelect1_OnControlChanged()
		{
			ctrlChanged = true;
			sqlConnTested = false;
		}

		/// <summary>
		/// Records the result of a test the user ran in the selector, so
		/// GetConnectionSettings(true) can skip running it again.
		/// </summary>
		private void sqlServerSelect1_OnConnectionTest( bool successful )
		{
			sqlConnTested = successful;
		}

		private void webServiceSelect1_OnControlChanged()
		{
			webConnTested = false;
			ctrlChanged = true;
		}

		private void webServiceSelect1_OnConnectionTest( bool successful )
		{
			webConnTested = successful;
		}
	}
}

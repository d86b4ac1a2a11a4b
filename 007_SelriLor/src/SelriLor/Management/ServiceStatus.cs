/*
 * Shows a window that sets up and starts a background service for one endpoint. The constructor
 * makes sure connection settings that are not web-service integrated security exist, asking the
 * user until they do. It then builds a Configuration from the registry path and the add/remove
 * maps, hands it to the embedded ServiceControl, and tries to start the service. When the window
 * loads, a forced rebuild of the active endpoint uninstalls the service and clears its registry
 * and file traces. In auto-start mode the window then hides itself and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.UserControls;
using PelveTix.Controls;
using SelriLor.Helper;
using System.Data;
using Microsoft.Crm.Sdk.Messages;
using System.Media;
using ALVORIA.CrmDataProvider.Forms;
using PelveTix;
using l=ALVORIA.cLexicon.l;

namespace SelriLor.Management
{
	/// <summary>
	/// A fixed-size form: a header strip on top and the ServiceControl filling the rest.
	/// </summary>
	public class ServiceStatus : Form
	{
		private System.ComponentModel.IContainer components;
		private PelveTix.Controls.ServiceControl ServiceControl;
		private ALVORIA.CrmDataProvider.UserControls.InfoListItem2013 InfoListItem2013;
		
		/// <summary>
		/// Builds the controls only; the public constructor chains here through this().
		/// </summary>
		private ServiceStatus()
		{
			this.InitializeComponent();
		}
		
		public ServiceStatus(Dictionary<string, List<string>> toAdd, Dictionary<string, List<string>> toRem, string endPointID, bool inAutoStart = false, bool forceRebuild = false) : this()
		{
			// In the designer no registry, dialogs or service calls are made.
			if (this.DesignMode)
			{
				return;
			}
			SelriLor.Helper.Configuration configuration;
			try
			{
				this.RebuildForce = forceRebuild;
				if (this.RebuildForce)
				{
					SelriVik.ClearServiceQueue();
				}
				// setting up the configuration
				string registryKey = Path.Combine(ALVORIA.CrmDataProvider.DPController.DPRegistryController.ApplicationRegistryRoot, 
					l.br(-843753432), endPointID);
				InitParameters initParameters = ManagedConnection.Instance.InitParameters;
				// Keeps asking until there are connection parameters that are not web-service
				// integrated security. Cancelling the dialog keeps the old value, so the loop only
				// ends once valid parameters are entered.
				while (initParameters == null || initParameters.WebServiceIntegratedSecurity)
				{
					List<object> list = new List<object>();
					string text = l.br(-843753403) + Environment.NewLine + Environment.NewLine + l.br(-843753074) + 
						Environment.NewLine + l.br(-843753016) + Environment.NewLine + Environment.NewLine;
					list.Add(text);
					list.Add(new string[]
					{
						l.br(-843753206),
						l.br(-843753164)
					});
					RichMessageBox.ShowDialog(list, l.br(-843752797), null, null, false, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					InitParameters dialogParameters = LoginFormCRM5.ShowConnectionDialog(false, initParameters, true);
					if (dialogParameters != null)
					{
						initParameters = dialogParameters;
					}
					if (initParameters != null)
					{
						// Stores the chosen parameters under their profile so later runs find them
						// without asking.
						initParameters.UpdateToProfileLM(DPRegistryController.Instance.RegistryRoot, initParameters.ProfileName);
					}
					// Once the user had to supply connection details, auto-start is dropped for
					// this run.
					inAutoStart = false;
				}
				configuration = new SelriLor.Helper.Configuration(registryKey);
				string logFolder = Path.Combine(DPRegistryController.ApplicationInstallationPath, l.br(-843752760));
				if (!Directory.Exists(logFolder))
				{
					Directory.CreateDirectory(logFolder);
				}
				configuration.UniqueServiceName = endPointID;
				// A fresh InitParameters is built from the active profile, with only the
				// organisation name copied over.
				configuration.InitParameters = new InitParameters(initParameters.ActiveProfile);
				configuration.InitParameters.OrganisationName = initParameters.OrganisationName;
				configuration.BatchSize = 250;
				configuration.Debug = true;
				configuration.DeleteExistingInfo = this.RebuildForce;
				// Start and end are both set to the same moment at creation.
				configuration.StartTime = DateTime.Now;
				configuration.EndTime = DateTime.Now;
				configuration.LogFilePath = logFolder;
				configuration.PickupOnExistingData = true;
				configuration.StopOnError = true;
				configuration.ConfigToAdd = toAdd;
				configuration.ConfigToRemove = toRem;
				// Any exception in this block is swallowed, so LinkedConfiguration can stay null
				// as set in InitializeComponent.
				this.ServiceControl.LinkedConfiguration = configuration;
			}
			catch
			{
			}
			// Stored in lower case; ServiceStatus_Load compares it in lower case against the
			// active service.
			this.ServiceControl.ConfigServiceEndpoint = endPointID.ToLower();
			this.ServiceControl.OnClose += new EventHandler(this.ServiceControl_OnClose);
			this.ServiceControl.OnConfigurationSaved += new PelveTix.Controls.ServiceControl.MessageEvent(this.ServiceControl_OnSaveConfiguration);
			if (forceRebuild)
			{
				this.ServiceControl.SaveConfig();
			}
			if (inAutoStart)
			{
				List<object> autoStartNotice = new List<object>();
				string autoStartText = l.br(-843752730) + Environment.NewLine + 
					l.br(-843752908) + Environment.NewLine +
					l.br(-843752552) + Environment.NewLine + 
					Environment.NewLine;
				autoStartNotice.Add(autoStartText);
				autoStartNotice.Add(new string[]
				{
					l.br(-843753206),
					l.br(-843752455)
				});
				RichMessageBox.ShowDialog(autoStartNotice, l.br(-843752602), DPRegistryController.ApplicationRegistryRoot, l.br(-843754338), true, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				this.ServiceControl.SaveConfig();
				this.AutoStart = inAutoStart;
			}
			// AutoStart is only set to true in the branch above; otherwise it keeps its default of
			// false.
			this.ServiceControl.AutoStart = this.AutoStart;
			this.ServiceControl.TryStartService();
		}
		/// <summary>
		/// Gets or sets the autostart flag - to know if the service should be started and rebuildforce flag to remove the service first and restart it
		/// </summary>
		/// <value>The autostart.</value>
		public bool AutoStart { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether [rebuild force].
		/// </summary>
		/// <value><c>true</c> if [rebuild force]; otherwise, <c>false</c>.</value>
		public bool RebuildForce { get; set; }
		
		public void SaveServiceExternally()
		{
			this.ServiceControl.SaveConfig();
			base.Close();
		}
		
		/// <summary>
		/// Every configuration save reported by the control leads to another start attempt.
		/// </summary>
		private void ServiceControl_OnSaveConfiguration(ucServiceSetup sender, string msg)
		{
			this.ServiceControl.TryStartService();
		}
		
		private void ServiceControl_OnClose(object sender, EventArgs e)
		{
			base.Close();
		}
		
		private void BtnClose_Click(object sender, EventArgs e)
		{
			base.Close();
		}
		
		private void ServiceStatus_Load(object sender, EventArgs e)
		{
			// Runs after the constructor's start attempt. It only acts when a forced rebuild
			// targets the endpoint that is currently active.
			if (this.RebuildForce && SelriVik.ActiveService.ToLower() == this.ServiceControl.ConfigServiceEndpoint.ToLower())
			{
				this.ServiceControl.StopAndUninstallService();
				// Each cleanup step has its own try, so a failure in one still lets the next run.
				try
				{
					RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(DPRegistryController.ApplicationRegistryRoot);
					if (registryKey != null)
					{
						// Clears the organisation-specific value rather than deleting it.
						registryKey.SetValue(l.br(-843752092) + this.ServiceControl.LinkedConfiguration.InitParameters.OrganisationName, string.Empty);
					}
				}
				catch
				{
				}
				try
				{
					Registry.LocalMachine.DeleteSubKey(Path.Combine(DPRegistryController.ApplicationRegistryRoot, 
						l.br(-843752045), this.ServiceControl.LinkedConfiguration.ManagedConnection.InitParameters.AccessibleCrmServerNameWithOrganisation));
				}
				catch
				{
				}
				try
				{
					string path = Path.Combine(DPRegistryController.ApplicationInstallationPath, l.br(-843752012));
					if (File.Exists(path))
					{
						File.Delete(path);
					}
				}
				catch
				{
				}
			}
			// In auto-start mode the window never stays on screen: it hides, asks the control to
			// stop the service, and closes.
			if (this.AutoStart)
			{
				this.Visible = false;
				this.ServiceControl.TryStopService();
				base.Close();
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The ServiceControl is added before the top-docked header. Docking lays out the header
		/// first (78 of 596 pixels), and the fill control takes the remaining 518. ControlBox is
		/// off, so the window closes through the control's OnClose or SaveServiceExternally.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelriLor.Management.ServiceStatus));
			this.InfoListItem2013 = new ALVORIA.CrmDataProvider.UserControls.InfoListItem2013();
			this.ServiceControl = new PelveTix.Controls.ServiceControl();
			this.SuspendLayout();
			//
			//InfoListItem2013
			//
			this.InfoListItem2013.BackColor = System.Drawing.Color.White;
			this.InfoListItem2013.ButtonText = l.br(-843754325);
			this.InfoListItem2013.Details = resources.GetString(l.br(-843754307));
			this.InfoListItem2013.Dock = System.Windows.Forms.DockStyle.Top;
			this.InfoListItem2013.Font = new System.Drawing.Font(l.br(-843754287), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.InfoListItem2013.Header = l.br(-843754272);
			this.InfoListItem2013.Image = null;
			this.InfoListItem2013.InvertColor = true;
			this.InfoListItem2013.IsChecked = false;
			this.InfoListItem2013.LinkName = l.br(-843754453);
			this.InfoListItem2013.LinkTarget = null;
			this.InfoListItem2013.LinkVisible = false;
			this.InfoListItem2013.Location = new System.Drawing.Point(0, 0);
			this.InfoListItem2013.Name = l.br(-843754433);
			this.InfoListItem2013.OptionChecked = false;
			this.InfoListItem2013.OptionText = l.br(-843754421);
			this.InfoListItem2013.ShowButton = false;
			this.InfoListItem2013.ShowCheckbox = false;
			this.InfoListItem2013.ShowOption = false;
			this.InfoListItem2013.Size = new System.Drawing.Size(914, 78);
			this.InfoListItem2013.TabIndex = 35;
			this.InfoListItem2013.Tag2 = null;
			//
			//ServiceControl
			//
			this.ServiceControl.AutoStart = false;
			this.ServiceControl.ConfigServiceEndpoint = null;
			this.ServiceControl.ConfigToAdd = null;
			this.ServiceControl.ConfigToRemove = null;
			this.ServiceControl.Cursor = System.Windows.Forms.Cursors.Default;
			this.ServiceControl.DeleteExistingInfo = true;
			this.ServiceControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ServiceControl.LinkedConfiguration = null;
			this.ServiceControl.Location = new System.Drawing.Point(0, 78);
			this.ServiceControl.Name = l.br(-843754404);
			this.ServiceControl.ParentInstance = null;
			this.ServiceControl.ParentPage = null;
			this.ServiceControl.Size = new System.Drawing.Size(914, 518);
			this.ServiceControl.TabIndex = 0;
			//
			//ServiceStatus
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(914, 596);
			this.ControlBox = false;
			this.Controls.Add(this.ServiceControl);
			this.Controls.Add(this.InfoListItem2013);
			this.Icon = (System.Drawing.Icon)(resources.GetObject(l.br(-843754378)));
			this.Name = l.br(-843754105);
			this.Text = l.br(-843754093);
			this.Load += new System.EventHandler(this.ServiceStatus_Load);
			this.ResumeLayout(false);
		}
	}
}

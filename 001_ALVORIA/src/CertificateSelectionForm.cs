/*
 * Shows a modal dialog that wraps a certificate browser control and returns the certificate picked
 * in it. The OK button starts out disabled. It is enabled only while the browser reports a
 * non-null selection, so SelectCertificate can return a certificate only after the user confirms
 * one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.ADFS;

internal sealed class CertificateSelectionForm : Form
{
	public CertificateSelectionForm()
	{
		this.InitializeComponent();
		// Without this subscription the OK button would stay disabled forever, because the
		// designer code sets Enabled to false.
		this.certificateBrowser.OnCertificateSelected += this.OnCertificateSelected;
	}

	private IContainer components;

	private Panel buttonPanel;

	private Panel buttonContainer;

	private Button cancelButton;

	private ImageList imageList;

	private Button okButton;

	private CertificateBrowserControl certificateBrowser;

	/// <summary>
	/// Returns the browser's current selection when the dialog was confirmed with OK, otherwise null.
	/// </summary>
	public static X509Certificate2 SelectCertificate()
	{
		CertificateSelectionForm form = new CertificateSelectionForm();
		DialogResult dialogResult = form.ShowDialog();
		if (dialogResult != DialogResult.OK)
		{
			return null;
		}
		X509Certificate2 certificate = form.certificateBrowser.SelectedCertificate;
		return certificate;
	}

	private void OnCertificateSelected(X509Certificate2 certificate)
	{
		this.okButton.Enabled = (certificate != null);
	}

	private void OnCancelClick(object sender, EventArgs e)
	{
		// Closing without setting DialogResult makes ShowDialog return Cancel, so
		// SelectCertificate returns null.
		this.Close();
	}

	private void OnOkClick(object sender, EventArgs e)
	{
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(CertificateSelectionForm));
		this.buttonPanel = new Panel();
		this.buttonContainer = new Panel();
		this.okButton = new Button();
		this.cancelButton = new Button();
		this.imageList = new ImageList(this.components);
		this.certificateBrowser = new CertificateBrowserControl();
		this.buttonPanel.SuspendLayout();
		this.buttonContainer.SuspendLayout();
		base.SuspendLayout();
		this.buttonPanel.Controls.Add(this.buttonContainer);
		this.buttonPanel.Dock = DockStyle.Bottom;
		this.buttonPanel.Location = new Point(0, 312);
		this.buttonPanel.Name = ResourceLookup.ars(-1282617077);
		this.buttonPanel.Size = new Size(337, 43);
		this.buttonPanel.TabIndex = 2;
		this.buttonContainer.Controls.Add(this.okButton);
		this.buttonContainer.Controls.Add(this.cancelButton);
		this.buttonContainer.Dock = DockStyle.Right;
		this.buttonContainer.Location = new Point(162, 0);
		this.buttonContainer.Name = ResourceLookup.ars(-1282615616);
		this.buttonContainer.Size = new Size(175, 43);
		this.buttonContainer.TabIndex = 0;
		this.okButton.Enabled = false;
		this.okButton.Location = new Point(7, 9);
		this.okButton.Name = ResourceLookup.ars(-1282616863);
		this.okButton.Size = new Size(75, 23);
		this.okButton.TabIndex = 5;
		this.okButton.Text = ResourceLookup.ars(-1282616851);
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += this.OnOkClick;
		this.cancelButton.Location = new Point(88, 9);
		this.cancelButton.Name = ResourceLookup.ars(-1282616838);
		this.cancelButton.Size = new Size(75, 23);
		this.cancelButton.TabIndex = 4;
		this.cancelButton.Text = ResourceLookup.ars(-1282616885);
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += this.OnCancelClick;
		this.imageList.ImageStream = (ImageListStreamer)resources.GetObject(ResourceLookup.ars(-1282616111));
		this.imageList.TransparentColor = Color.Transparent;
		this.imageList.Images.SetKeyName(0, ResourceLookup.ars(-1282616142));
		this.certificateBrowser.Dock = DockStyle.Fill;
		this.certificateBrowser.Location = new Point(0, 0);
		this.certificateBrowser.Name = ResourceLookup.ars(-1282616317);
		this.certificateBrowser.SelectedCertificate = null;
		this.certificateBrowser.Size = new Size(337, 312);
		this.certificateBrowser.TabIndex = 3;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.ClientSize = new Size(337, 355);
		base.ControlBox = false;
		base.Controls.Add(this.certificateBrowser);
		base.Controls.Add(this.buttonPanel);
		base.Font = new Font(ResourceLookup.ars(-1282660189), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
		base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
		base.Icon = (Icon)resources.GetObject(ResourceLookup.ars(-1282658514));
		base.Name = ResourceLookup.ars(-1282616185);
		this.Text = ResourceLookup.ars(-1282616185);
		this.buttonPanel.ResumeLayout(false);
		this.buttonContainer.ResumeLayout(false);
		base.ResumeLayout(false);
	}
}

/*
 * Lets the user pick an X.509 certificate, either from a Windows certificate store chosen by name
 * and location, or from a certificate file on disk. The constructor fills both combo boxes at run
 * time. Changing either combo rebuilds the certificate list through UpdateStore. Picking a row
 * sets SelectedCertificate and raises OnCertificateSelected. Each list row keeps its certificate
 * in Tag, which is how the selection handler gets back the object.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using ALVORIA.CrmDataProvider.Helper;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
namespace ALVORIA.CrmDataProvider.ADFS
{
    /// <summary>
    /// A Control used for discovering Certificates from store.
    /// </summary>
    public class CertificateBrowserControl : UserControl
    {
        private Panel pnlStore;
        private Label lblLocation;
        private ComboBox cboLocations;
        private GroupBox GroupBoxCertificate;
        private ListView lvCertificates;
        private ImageList imgLstCertificates;
        private Label lblMessageBar;
        private ColumnHeader chFriendlyName;
        private ColumnHeader chSubject;
        private Panel pnlFile;
        private ComboBox cboStores;
        private Label lblStoreName;
        private Panel panel1;
        private Panel panel4;
        private TextBox txtFilename;
        private Panel panel3;
        private Button btnLoadFile;
        private OpenFileDialog openFileDialog;
        private Label label1;
        private Panel pnlFileHeader;
        private Panel pnlCertificateTile;
        /// <summary>
        /// Backs AllowLoadFromDisk; the file panel's visibility is only synced from it at run time.
        /// </summary>
        private bool _AllowLoadFromDisk = true;
        private IContainer components;

        public delegate void CertificateSelectedEvent(X509Certificate2 certificate);

        /// <summary>
        /// Private backing event behind the public accessors; it is raised directly and
        /// null-checked first, because it has no subscribers until someone adds one.
        /// </summary>
        private event CertificateSelectedEvent _OnCertificateSelected;

        public event CertificateSelectedEvent OnCertificateSelected
        {
            add { _OnCertificateSelected += value; }
            remove { _OnCertificateSelected -= value; }
        }

        /// <summary>
        /// The Selected Certificate
        /// </summary>
        public X509Certificate2 SelectedCertificate
        { get; set; }
        /// <summary>
        /// Location of certificate store
        /// </summary>
        public StoreLocation SelectedLocation
        { get; set; }
        /// <summary>
        /// The type of store
        /// </summary>
        public X509Store SelectedStore
        { get; set; }
        /// <summary>
        /// Does the Header with Store Name get displayed
        /// </summary>
        public bool ShowHeader
        {
            // No backing field: the header's visibility is the state, so it reflects whatever the
            // designer or caller last set on the label.
            get
            {
                return lblMessageBar.Visible;
            }
            set
            {
                lblMessageBar.Visible = value;
            }
        }
        /// <summary>
        /// Can user take certificates from a file on the disk
        /// </summary>
        public bool AllowLoadFromDisk
        {
            get
            {
                return _AllowLoadFromDisk;
            }
            set
            {
                _AllowLoadFromDisk = value;
                // At design time only the flag is stored, so the file panel stays visible and
                // editable in the designer whatever the property value.
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                    pnlFile.Visible = value;
            }
        }

        public string ControlLabel
        {
            get
            {
                return this.GroupBoxCertificate.Text;
            }
            set
            {
                this.GroupBoxCertificate.Text = value;
            }
        }

        public CertificateBrowserControl()
        {
            // Set before InitializeComponent so the property has a defined value even if
            // population below fails or is skipped.
            SelectedLocation = System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine;
            InitializeComponent();
            // Any exception from populating the stores is swallowed, leaving the combos partly or
            // fully empty rather than failing control creation.
            try
            {
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                    PopulateBrowser();
                else
                    lblMessageBar.Text = (@"ListRegion: " + "" + lblMessageBar.Text);
            }
            catch { }

        }

        /// <summary>
        /// Must run once, after InitializeComponent, since it fills combos the designer code
        /// creates and formats the header text in place; a second call would find no "{0}" left to
        /// replace and would append duplicate combo items.
        /// </summary>
        private void PopulateBrowser()
        {
            SelectedCertificate = null;
            SelectedLocation = StoreLocation.LocalMachine;
            SelectedStore = null;

            //Load StoreNames
            lblMessageBar.Text = string.Format(lblMessageBar.Text, ManagedConnection.Instance.ProductDisplayName);

            Array storeNames = Enum.GetValues(typeof(StoreName));
            // A store object is built for each StoreName value only to read its Name as the
            // display text; it is never opened here. The enum value is kept as the item's
            // DataValue for UpdateStore.
            foreach (StoreName tmpStore in storeNames)
            {
                X509Store store;
                ComboBoxObject<StoreName> selectedCertStore;

                store = new X509Store(tmpStore);
                selectedCertStore = new ComboBoxObject<StoreName>(store.Name, tmpStore);
                cboStores.Items.Add(selectedCertStore);
            }

            //load the store locations
            Array locations = Enum.GetValues(typeof(StoreLocation));
            foreach (StoreLocation tmpLocation in locations)
            {
                ComboBoxObject<StoreLocation> selectedCertLocation = new ComboBoxObject<StoreLocation>(tmpLocation.ToString(), tmpLocation);
                cboLocations.Items.Add(selectedCertLocation);
            }
        }

        private void cboStores_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStore();
        }

        private void cboLocations_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStore();
        }

        /// <summary>
        /// Shared by both combo handlers; it resets all selection state first, so a change to
        /// either combo discards any earlier choice, including a certificate loaded from file.
        /// </summary>
        private void UpdateStore()
        {
            lvCertificates.Items.Clear();
            txtFilename.Text = string.Empty;
            //Clear out what we currently have selected
            SelectedCertificate = null;
            SelectedLocation = StoreLocation.LocalMachine;
            SelectedStore = null;
            // The store is opened only when both a name and a location are chosen; with either
            // missing the list stays empty and SelectedStore stays null.
            if (cboStores.SelectedItem != null)
                if (cboLocations.SelectedItem != null)
                {
                    SelectedLocation = ((ComboBoxObject<StoreLocation>)cboLocations.SelectedItem).DataValue;
                    SelectedStore = new X509Store(((ComboBoxObject<StoreName>)cboStores.SelectedItem).DataValue, ((ComboBoxObject<StoreLocation>)cboLocations.SelectedItem).DataValue);
                    SelectedLocation = ((ComboBoxObject<StoreLocation>)cboLocations.SelectedItem).DataValue;
                    // Opened read-only because the control only enumerates certificates.
                    SelectedStore.Open(OpenFlags.ReadOnly);
                    foreach (X509Certificate2 cert in SelectedStore.Certificates)
                    {
                        ListViewItem row = new ListViewItem(cert.FriendlyName);
                        row.SubItems.Add(cert.SubjectName.Name);
                        row.ImageIndex = 0;//Default Image
                        row.ToolTipText = "Subject: " + cert.SubjectName.Name + System.Environment.NewLine + "Issuer:" + cert.IssuerName.Name;
                        // The certificate is stored in Tag so lvCertificates_SelectedIndexChanged
                        // can recover it without a lookup.
                        row.Tag = cert;
                        this.lvCertificates.Items.Add(row);
                    }
                }
        }

        private void lvCertificates_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so index 0 is the only possible selection.
            if (lvCertificates.SelectedItems.Count > 0)
            {
                SelectedCertificate = lvCertificates.SelectedItems[0].Tag as X509Certificate2;
                if (_OnCertificateSelected != null)
                    _OnCertificateSelected(SelectedCertificate);
            }
            else
            {
                // Deselection is reported too: subscribers receive null, so they can clear
                // anything that depended on the previous certificate.
                SelectedCertificate = null;
                if (_OnCertificateSelected != null)
                    _OnCertificateSelected(null);
            }

        }

        /// <summary>
        /// Loads a single certificate from a file chosen in the dialog and shows it as the only
        /// row, marked with a leading "* ". SelectedCertificate is set directly and
        /// OnCertificateSelected is not raised; subscribers hear of it only if the user then clicks
        /// the row.
        /// </summary>
        private void btnLoadFile_Click(object sender, EventArgs e)
        {
            X509Certificate2 loaded_cert = null;
            ListViewItem row;

            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                txtFilename.Text = openFileDialog.FileName;
                // If the chosen path does not exist, the filename text is still set but nothing
                // else changes.
                if (System.IO.File.Exists(txtFilename.Text))
                {
                    try
                    {
                        // Constructed before anything is cleared, so a file that fails to load
                        // leaves the current list and combos as they were.
                        loaded_cert = new X509Certificate2(txtFilename.Text);

                        this.lvCertificates.Items.Clear();
                        // Clearing the combos can fire their SelectedIndexChanged handlers and so
                        // UpdateStore. Doing it before the loaded certificate is assigned and
                        // added keeps that reset from wiping them out.
                        cboStores.SelectedItem = null;
                        cboLocations.SelectedItem = null;
                        cboStores.SelectedText = null;
                        cboLocations.SelectedText = null;
                        SelectedCertificate = loaded_cert;

                        row = new ListViewItem("* " + loaded_cert.FriendlyName);
                        row.SubItems.Add(loaded_cert.SubjectName.Name);
                        row.ImageIndex = 0;//Default Image
                        row.ToolTipText = "Subject: " + loaded_cert.SubjectName.Name + System.Environment.NewLine + "Issuer:" + loaded_cert.IssuerName.Name;
                        row.Tag = loaded_cert;
                        this.lvCertificates.Items.Add(row);
                    }

                    catch (Exception)
                    {
                        // Any load failure lands here, whatever the file's extension, and the
                        // selection is cleared so no stale certificate remains.
                        MessageBox.Show("[ Certificate must be a .pfx file ]", "Invalid File");
                        txtFilename.Text = string.Empty;
                        SelectedCertificate = null;
                    }
                }
            }
        }
        #region Designer Stuff

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the image list created with it; the
            // child controls are disposed by the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateBrowserControl));
            this.cboLocations = new System.Windows.Forms.ComboBox();
            this.pnlStore = new System.Windows.Forms.Panel();
            this.cboStores = new System.Windows.Forms.ComboBox();
            this.lblLocation = new System.Windows.Forms.Label();
            this.GroupBoxCertificate = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lvCertificates = new System.Windows.Forms.ListView();
            this.chFriendlyName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chSubject = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.imgLstCertificates = new System.Windows.Forms.ImageList(this.components);
            this.pnlFileHeader = new System.Windows.Forms.Panel();
            this.pnlCertificateTile = new System.Windows.Forms.Panel();
            this.lblStoreName = new System.Windows.Forms.Label();
            this.pnlFile = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.txtFilename = new System.Windows.Forms.TextBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.btnLoadFile = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblMessageBar = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.pnlStore.SuspendLayout();
            this.GroupBoxCertificate.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlFileHeader.SuspendLayout();
            this.pnlCertificateTile.SuspendLayout();
            this.pnlFile.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // cboLocations
            // 
            this.cboLocations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboLocations.FormattingEnabled = true;
            this.cboLocations.Location = new System.Drawing.Point(54, 0);
            this.cboLocations.Name = "cboLocations";
            this.cboLocations.Size = new System.Drawing.Size(258, 21);
            this.cboLocations.TabIndex = 1;
            this.cboLocations.SelectedIndexChanged += new System.EventHandler(this.cboLocations_SelectedIndexChanged);
            // 
            // pnlStore
            // 
            this.pnlStore.Controls.Add(this.cboStores);
            this.pnlStore.Controls.Add(this.lblLocation);
            this.pnlStore.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlStore.Location = new System.Drawing.Point(3, 27);
            this.pnlStore.Name = "pnlStore";
            this.pnlStore.Size = new System.Drawing.Size(312, 23);
            this.pnlStore.TabIndex = 4;
            // 
            // cboStores
            // 
            this.cboStores.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cboStores.FormattingEnabled = true;
            this.cboStores.Location = new System.Drawing.Point(54, 0);
            this.cboStores.Name = "cboStores";
            this.cboStores.Size = new System.Drawing.Size(258, 21);
            this.cboStores.TabIndex = 1;
            this.cboStores.SelectedIndexChanged += new System.EventHandler(this.cboStores_SelectedIndexChanged);
            // 
            // lblLocation
            // 
            this.lblLocation.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLocation.Location = new System.Drawing.Point(0, 0);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(54, 23);
            this.lblLocation.TabIndex = 0;
            this.lblLocation.Text = "Name";
            this.lblLocation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // GroupBoxCertificate
            // 
            this.GroupBoxCertificate.Controls.Add(this.panel1);
            this.GroupBoxCertificate.Controls.Add(this.pnlFile);
            this.GroupBoxCertificate.Controls.Add(this.lblMessageBar);
            this.GroupBoxCertificate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GroupBoxCertificate.Location = new System.Drawing.Point(0, 0);
            this.GroupBoxCertificate.Name = "GroupBoxCertificate";
            this.GroupBoxCertificate.Padding = new System.Windows.Forms.Padding(5);
            this.GroupBoxCertificate.Size = new System.Drawing.Size(328, 327);
            this.GroupBoxCertificate.TabIndex = 5;
            this.GroupBoxCertificate.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lvCertificates);
            this.panel1.Controls.Add(this.pnlFileHeader);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(5, 74);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(318, 213);
            this.panel1.TabIndex = 3;
            // 
            // lvCertificates
            // 
            this.lvCertificates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chFriendlyName,
            this.chSubject});
            this.lvCertificates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvCertificates.HideSelection = false;
            this.lvCertificates.LargeImageList = this.imgLstCertificates;
            this.lvCertificates.Location = new System.Drawing.Point(0, 58);
            this.lvCertificates.MultiSelect = false;
            this.lvCertificates.Name = "lvCertificates";
            this.lvCertificates.Size = new System.Drawing.Size(318, 155);
            this.lvCertificates.SmallImageList = this.imgLstCertificates;
            this.lvCertificates.TabIndex = 7;
            this.lvCertificates.TileSize = new System.Drawing.Size(300, 36);
            this.lvCertificates.UseCompatibleStateImageBehavior = false;
            this.lvCertificates.View = System.Windows.Forms.View.Tile;
            this.lvCertificates.SelectedIndexChanged += new System.EventHandler(this.lvCertificates_SelectedIndexChanged);
            // 
            // imgLstCertificates
            // 
            this.imgLstCertificates.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstCertificates.ImageStream")));
            this.imgLstCertificates.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstCertificates.Images.SetKeyName(0, "cert.ico");
            // 
            // pnlFileHeader
            // 
            this.pnlFileHeader.Controls.Add(this.pnlStore);
            this.pnlFileHeader.Controls.Add(this.pnlCertificateTile);
            this.pnlFileHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFileHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlFileHeader.Name = "pnlFileHeader";
            this.pnlFileHeader.Padding = new System.Windows.Forms.Padding(3);
            this.pnlFileHeader.Size = new System.Drawing.Size(318, 58);
            this.pnlFileHeader.TabIndex = 6;
            // 
            // pnlCertificateTile
            // 
            this.pnlCertificateTile.Controls.Add(this.cboLocations);
            this.pnlCertificateTile.Controls.Add(this.lblStoreName);
            this.pnlCertificateTile.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCertificateTile.Location = new System.Drawing.Point(3, 3);
            this.pnlCertificateTile.Name = "pnlCertificateTile";
            this.pnlCertificateTile.Size = new System.Drawing.Size(312, 24);
            this.pnlCertificateTile.TabIndex = 3;
            // 
            // lblStoreName
            // 
            this.lblStoreName.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblStoreName.Location = new System.Drawing.Point(0, 0);
            this.lblStoreName.Name = "lblStoreName";
            this.lblStoreName.Size = new System.Drawing.Size(54, 24);
            this.lblStoreName.TabIndex = 0;
            this.lblStoreName.Text = "Location";
            this.lblStoreName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlFile
            // 
            this.pnlFile.Controls.Add(this.panel3);
            this.pnlFile.Controls.Add(this.panel4);
            this.pnlFile.Controls.Add(this.label1);
            this.pnlFile.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlFile.Location = new System.Drawing.Point(5, 287);
            this.pnlFile.Name = "pnlFile";
            this.pnlFile.Padding = new System.Windows.Forms.Padding(2);
            this.pnlFile.Size = new System.Drawing.Size(318, 35);
            this.pnlFile.TabIndex = 4;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.txtFilename);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(87, 2);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(2, 5, 2, 2);
            this.panel3.Size = new System.Drawing.Size(191, 31);
            this.panel3.TabIndex = 2;
            // 
            // txtFilename
            // 
            this.txtFilename.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFilename.Location = new System.Drawing.Point(2, 5);
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.Size = new System.Drawing.Size(187, 22);
            this.txtFilename.TabIndex = 0;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.btnLoadFile);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel4.Location = new System.Drawing.Point(278, 2);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(38, 31);
            this.panel4.TabIndex = 1;
            // 
            // btnLoadFile
            // 
            this.btnLoadFile.Location = new System.Drawing.Point(5, 4);
            this.btnLoadFile.Name = "btnLoadFile";
            this.btnLoadFile.Size = new System.Drawing.Size(28, 23);
            this.btnLoadFile.TabIndex = 0;
            this.btnLoadFile.Text = "...";
            this.btnLoadFile.UseVisualStyleBackColor = true;
            this.btnLoadFile.Click += new System.EventHandler(this.btnLoadFile_Click);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(2, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 31);
            this.label1.TabIndex = 0;
            this.label1.Text = "Load from File:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblMessageBar
            // 
            this.lblMessageBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblMessageBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessageBar.Location = new System.Drawing.Point(5, 20);
            this.lblMessageBar.Name = "lblMessageBar";
            this.lblMessageBar.Size = new System.Drawing.Size(318, 54);
            this.lblMessageBar.TabIndex = 0;
            this.lblMessageBar.Text = "Go get a cert from {0}";
            this.lblMessageBar.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog";
            this.openFileDialog.Filter = "Certificate Files (.pfx, .cer, .crt) | *.pfx;*.cer;*.crt";
            this.openFileDialog.RestoreDirectory = true;
            // 
            // CertificateBrowserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.GroupBoxCertificate);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "CertificateBrowserControl";
            this.Size = new System.Drawing.Size(328, 327);
            this.pnlStore.ResumeLayout(false);
            this.GroupBoxCertificate.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.pnlFileHeader.ResumeLayout(false);
            this.pnlCertificateTile.ResumeLayout(false);
            this.pnlFile.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}

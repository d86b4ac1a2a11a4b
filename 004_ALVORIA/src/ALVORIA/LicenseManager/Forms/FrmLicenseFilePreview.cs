/*
 * Previews a license file and decides whether to offer the Install button. The constructor calls
 * LoadLicense, which reads the text (choosing one entry from a .plic archive), reduces it with
 * CleanUpData and checks it through the shared connection against a product assembly. LoadLicense
 * then fills the info control, SelectedLicense and SelectedProduct, and syncs the LicensedPC
 * setting, which can trigger a reload. After the dialog closes, the caller reads InstallLicense,
 * SelectedLicense and SelectedProduct.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using ALVORIA.LicenseManager.Controller;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.DPController;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using ALVORIA.CrmDataProvider.UserControls;
using System.Reflection;
using static ALVORIA.CrmDataProvider.Licensing.LicenseResult;

namespace ALVORIA.LicenseManager.Forms
{
    public class FrmLicenseFilePreview : Form
    {
        /// <summary>
        /// Set by the compatibility check in LoadLicense; while true, the Install button stays
        /// hidden even for a valid license.
        /// </summary>
        bool _installLicense = false;
        bool _ignoreLicense = false;
        string _licenseInfoString = string.Empty;
        ucLicenseInfo licenseInfo;
        LicenseResult _selectedLicense;
        ALVORIA.CrmDataProvider.ManagedConnection connection;
        List<ALVORIA.CrmDataProvider.Titan.Settings.eProduct> availableProducts;
        string _licenseFile = string.Empty;
        string originalContent = string.Empty;
        eProduct _selectedProduct;
        public FrmLicenseFilePreview(string inLicenseFile, ManagedConnection inMC, List<ALVORIA.CrmDataProvider.Titan.Settings.eProduct> inAvailableProducts)
        {
            InitializeComponent();
            InitializeWindow();
            SelectedLicense = null;
            connection = inMC;
            availableProducts = inAvailableProducts;
            _licenseFile = inLicenseFile;
            originalContent = inLicenseFile;

            LoadLicense(inLicenseFile, inAvailableProducts);
            // Visibility is computed only after LoadLicense has stored the result. Install needs a
            // valid state and no compatibility warning, and the device button appears only for
            // per-device licenses.
            btnInstallLicense.Visible = licenseInfo.LicenseResult.LicenseState == eLicenseStates.valid && !_ignoreLicense;
            btnCopySerial.Visible = licenseInfo.LicenseResult.LicenseType == eLicenseType.perDevice;
        }

        public LicenseResult SelectedLicense
        {
            get
            {
                return _selectedLicense;
            }
            set
            {
                _selectedLicense = value;
            }
        }
        public eProduct SelectedProduct
        {
            get
            {
                return _selectedProduct;
            }
            set
            {
                _selectedProduct = value;
            }
        }
        private void InitializeWindow()
        {
            licenseInfo = new ucLicenseInfo();
            licenseInfo.Dock = DockStyle.Top;
            licenseInfo.LocalTranslator = ManagedConnection.Instance.DefaultTranslator;
            licenseInfo.Location = new System.Drawing.Point(0, 0);
            licenseInfo.Name = "licenseInfo1";
            licenseInfo.Size = new System.Drawing.Size(596, 470);

            this.pnlInfoText.Controls.Add(licenseInfo);
        }
        /// <summary>
        /// Removes carriage returns, then keeps only the text after the first case-insensitive
        /// marker, up to the next newline. LicenseDevices is the marker when the exact-case
        /// Contains finds it, otherwise LicenseData. Example: "Header\nLicenseData=ABC\nEnd" gives
        /// pos 7 + 11 = 18 and returns "=ABC". With no marker, the whole text comes back, so a
        /// value already reduced passes through the second call unchanged.
        /// </summary>
        private string CleanUpData(string inValue)
        {
            inValue = inValue.Replace("\r", "");
            string target = string.Empty;
            string returnValue = inValue;
            if (inValue.Contains("LicenseDevices"))
                target = "LicenseDevices";
            else
                target = "LicenseData";
            int pos = inValue.ToLower().IndexOf(target.ToLower());
            if (pos >= 0)
            {
                pos = pos + target.Length;
                returnValue = inValue.Substring(pos);
                if (returnValue.IndexOf("\n") != -1)
                    returnValue = returnValue.Substring(0, returnValue.IndexOf("\n"));
                if (target == "LicenseDevices" && returnValue.IndexOf("\n") != -1)
                    returnValue = returnValue.Substring(0, returnValue.IndexOf("\n"));
            }
            return returnValue;
        }
        private void LoadLicense(string inLicenseFile, List<eProduct> availableProducts)
        {
            string cleanedUpValue;

            // Archive files: each entry is decoded as UTF-8 and reduced. The inner catch leaves
            // out any entry that fails to read or whose name was already added.
            if (Path.GetExtension(inLicenseFile).Like("*.plic"))
            {
                try
                {
                    Dictionary<string, string> licenses = new Dictionary<string, string>();
                    string selectedLicense = null;
                    using (ZipArchive archive = ZipFile.OpenRead(inLicenseFile))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            try
                            {
                                byte[] bytes = new byte[entry.Length];
                                entry.Open().Read(bytes, 0, (int)entry.Length);
                                licenses.Add(entry.Name, CleanUpData(System.Text.Encoding.UTF8.GetString(bytes)));
                            }
                            catch
                            {
                            }
                        }
                    }
                    // With several entries the user picks one; with one it is taken directly. An
                    // empty archive makes First throw, and the outer catch turns that into
                    // ArgumentException like any other failure here.
                    if (licenses.Count > 1)
                        selectedLicense = FrmMultipleLicensesSelection.ShowMultipleLicenses(licenses.Values, availableProducts);
                    else
                        selectedLicense = licenses.Values.First();

                    cleanedUpValue = selectedLicense;
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("Invalid file format.");
                }
            }
            else
            {
                // Other extensions are read whole as text and reduced only once, at the assignment
                // below.
                StreamReader sr = File.OpenText(inLicenseFile);
                cleanedUpValue = sr.ReadToEnd();
                sr.Close();
            }

            if (string.IsNullOrWhiteSpace(cleanedUpValue))
                throw new ArgumentNullException("Invalid license file content.");

            LicenseInfoString = CleanUpData(cleanedUpValue);

            var licenseProduct = LicenseValidation.GetLicenseProductDisplayName(LicenseInfoString,null);
            // The product parsed from the license text becomes the connection's product, and the
            // license state is reset so no earlier result carries over.
            connection.Product = licenseProduct.Item1;
            connection.ResetLicense();
            Assembly assembly = null;
            string path;            

            // Chooses the assembly the license is checked against. When the product has a
            // configured relative path, it is the file at that path under the product's server
            // install folder, loaded reflection-only; otherwise it is the executing assembly. Any
            // exception here, even one after the load, leaves the executing assembly in use.
            try
            {
                path = DPRegistryController.ApplicationInstallationPathByProduct(licenseProduct.Item1, eProductType.Server).TrimEnd(new char[] { '\\' });
                if(SettingsEntity.ProductVersionAssembliesRelativeLocation.ContainsKey(licenseProduct.Item1))
                {
                    string filePath = Path.Combine(path, SettingsEntity.ProductVersionAssembliesRelativeLocation[licenseProduct.Item1].TrimStart(new[] { '\\' }));
                    assembly = Assembly.ReflectionOnlyLoadFrom(filePath);
                    var productLicenseName = SettingsEntity.ProductLicenseNames[licenseProduct.Item1].ToString();
                }
                else
                {
                    assembly = Assembly.GetExecutingAssembly();
                }                
            }
            catch (Exception e)
            {
                assembly = Assembly.GetExecutingAssembly();
            }

            // Reset again just before validating the reduced text for the product against the
            // chosen assembly.
            connection.ResetLicense();
            var license = connection.CheckLicense(licenseProduct.Item1, assembly, LicenseInfoString);
            UIController.Instance.DefaultDebugger.Information("UIController default debugger " + Assembly.GetExecutingAssembly().ToString());
            // Either an undefined state or this exact message triggers the warning; the result is
            // still shown and stored.
            if (license.LicenseState == eLicenseStates.undefined || license.LicenseMessage == "Application license was not found.")
            {
                MessageBox.Show("Invalid license found for selected product", "ALVORIA - License File");
            }
            licenseInfo.LicenseResult = license;

            this.SelectedLicense = license;
            this.SelectedProduct = licenseProduct.Item1;
            // Cleared on each load so that a reload after a device change runs the compatibility
            // check again.
            _ignoreLicense = false;

            try
            {
                // Warns when GrantedLicensedBU matches RequiredLicensedBUFriendlyName instead of
                // RequiredLicensedBU; _ignoreLicense then hides Install.
                if (license.GrantedLicensedBU.ToString() != license.LicenseRequestInfo.RequiredLicensedBU && license.GrantedLicensedBU.ToString() == license.LicenseRequestInfo.RequiredLicensedBUFriendlyName)
                {
                    MessageBox.Show("The license file contains a license that is not compatible with alvoria server version 11.0 you can continue adding the license but it will not be accepted by alvoria server 11.0", "ALVORIA License");
                    _ignoreLicense = true;
                }
                // Failures while loading settings or syncing devices are swallowed, so the preview
                // still shows the checked license.
                var settings = SettingsEntity.RetrieveSettingsEntity(licenseProduct.Item1, eProductType.Server, connection, false, false);
                ConfigureDevicesSelectedValue(license, settings, false);
            }
            catch
            {

            }
        }

        public String LicenseInfoString
        {
            get
            {
                return _licenseInfoString;
            }
            set
            {
                _licenseInfoString = value;
            }
        }
        public bool InstallLicense
        {
            get
            {
                return _installLicense;
            }
            set
            {
                _installLicense = value;
            }
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it, so no explicit Close call is needed.
        /// </summary>
        void btnInstallLicense_Click(object sender, EventArgs e)
        {
            InstallLicense = true;
            this.DialogResult = DialogResult.OK;
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            InstallLicense = false;
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// For per-device licenses, an empty LicensedPC, or one ending in a resolved marker, is
        /// replaced. The new value is "Licensed PC: " plus the product display name, or a resolved
        /// substitute, lower-cased. It is then saved and refreshed, and the license is reloaded.
        /// Other license types get LicensedPC cleared. Exceptions are swallowed.
        /// </summary>
        private void ConfigureDevicesSelectedValue(LicenseResult Result, SettingsEntity settings, bool isLicenseNotCompatiable)
        {
            string licensedPC = null, content = null;
            try
            {
                if (Result.LicenseType == eLicenseType.perDevice)
                {
                    licensedPC = settings.GetValue("LicensedPC", string.Empty);
                    if (string.IsNullOrEmpty(licensedPC) || licensedPC.ToLower().EndsWith(StringResolver.ResolveString(1977217204).ToLower()))
                    {
                        content = "Licensed PC: " + ALVORIA.CrmDataProvider.ManagedConnection.Instance.ProductDisplayName;
                        if (content.ToLower().EndsWith(StringResolver.ResolveString(1977217204).ToLower()))
                            content = StringResolver.ResolveString(1977217166);

                        content = content.ToLower();
                        if (isLicenseNotCompatiable)
                            content += "(Not Compatiable)";
                        settings.SetValue("LicensedPC", content);
                        settings.Refresh();
                        // LoadLicense calls back into this method with freshly retrieved settings,
                        // so this branch runs again only if LicensedPC still reads empty or ends
                        // with the marker.
                        LoadLicense(originalContent, availableProducts);
                    }
                }
                else
                {
                    settings.SetValue("LicensedPC", string.Empty);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Wired to btnCopySerial's Click, and the constructor shows that button only for
        /// per-device licenses. If the modal editor reports a saved list, the license is reloaded
        /// from the file and Install visibility is recomputed from the new result.
        /// </summary>
        void btnDeviceLicenses_Click(object sender, EventArgs e)
        {
            FrmDeviceLicenses frm = new FrmDeviceLicenses(licenseInfo.LicenseResult);
            frm.Icon = this.Icon;
            frm.ShowDialog();

            if (frm.DevicesUpdated == true)
            {
                LoadLicense(_licenseFile, availableProducts);
                btnInstallLicense.Visible = licenseInfo.LicenseResult.LicenseState == eLicenseStates.valid && !_ignoreLicense;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlInfoText;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Button btnInstallLicense;
        private System.Windows.Forms.Button btnCopySerial;
        private ALVORIA.CrmDataProvider.UserControls.InfoListItem2013 infoHeader;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLicenseFilePreview));
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlInfoText = new System.Windows.Forms.Panel();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCopySerial = new System.Windows.Forms.Button();
            this.btnInstallLicense = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.infoHeader = new ALVORIA.CrmDataProvider.UserControls.InfoListItem2013();
            this.pnlMain.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlInfoText);
            this.pnlMain.Controls.Add(this.pnlButtons);
            this.pnlMain.Controls.Add(this.pnlHeader);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = StringResolver.ResolveString(1977217218);
            this.pnlMain.Size = new System.Drawing.Size(596, 591);
            this.pnlMain.TabIndex = 8;
            // 
            // pnlInfoText
            // 
            this.pnlInfoText.AutoScroll = true;
            this.pnlInfoText.BackColor = System.Drawing.Color.White;
            this.pnlInfoText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlInfoText.Location = new System.Drawing.Point(0, 71);
            this.pnlInfoText.Name = StringResolver.ResolveString(1977217849);
            this.pnlInfoText.Size = new System.Drawing.Size(596, 485);
            this.pnlInfoText.TabIndex = 2;
            // 
            // pnlButtons
            // 
            this.pnlButtons.BackColor = System.Drawing.Color.White;
            this.pnlButtons.Controls.Add(this.btnCopySerial);
            this.pnlButtons.Controls.Add(this.btnInstallLicense);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.ForeColor = System.Drawing.Color.White;
            this.pnlButtons.Location = new System.Drawing.Point(0, 556);
            this.pnlButtons.Name = StringResolver.ResolveString(1977217836);
            this.pnlButtons.Size = new System.Drawing.Size(596, 35);
            this.pnlButtons.TabIndex = 1;
            // 
            // btnCopySerial
            // 
            this.btnCopySerial.BackColor = System.Drawing.Color.White;
            this.btnCopySerial.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCopySerial.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 10F);
            this.btnCopySerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnCopySerial.Location = new System.Drawing.Point(8, 3);
            this.btnCopySerial.Name = StringResolver.ResolveString(1977217792);
            this.btnCopySerial.Size = new System.Drawing.Size(104, 28);
            this.btnCopySerial.TabIndex = 26;
            this.btnCopySerial.Text = StringResolver.ResolveString(1977217919);
            this.btnCopySerial.UseVisualStyleBackColor = false;
            this.btnCopySerial.Visible = false;
            this.btnCopySerial.Click += new System.EventHandler(this.btnDeviceLicenses_Click);
            // 
            // btnInstallLicense
            // 
            this.btnInstallLicense.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnInstallLicense.BackColor = System.Drawing.Color.White;
            this.btnInstallLicense.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnInstallLicense.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 10F);
            this.btnInstallLicense.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnInstallLicense.Location = new System.Drawing.Point(371, 3);
            this.btnInstallLicense.Name = StringResolver.ResolveString(1977217896);
            this.btnInstallLicense.Size = new System.Drawing.Size(104, 28);
            this.btnInstallLicense.TabIndex = 25;
            this.btnInstallLicense.Text = StringResolver.ResolveString(1977217863);
            this.btnInstallLicense.UseVisualStyleBackColor = false;
            this.btnInstallLicense.Click += new System.EventHandler(this.btnInstallLicense_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.BackColor = System.Drawing.Color.White;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 10F);
            this.btnCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnCancel.Location = new System.Drawing.Point(483, 3);
            this.btnCancel.Name = StringResolver.ResolveString(1977217976);
            this.btnCancel.Size = new System.Drawing.Size(104, 28);
            this.btnCancel.TabIndex = 24;
            this.btnCancel.Text = StringResolver.ResolveString(1977217960);
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.pnlHeader.Controls.Add(this.infoHeader);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.ForeColor = System.Drawing.Color.White;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = StringResolver.ResolveString(1977217951);
            this.pnlHeader.Size = new System.Drawing.Size(596, 71);
            this.pnlHeader.TabIndex = 0;
            // 
            // infoHeader
            // 
            this.infoHeader.BackColor = System.Drawing.Color.White;
            this.infoHeader.ButtonText = StringResolver.ResolveString(1977217922);
            this.infoHeader.Details = StringResolver.ResolveString(1977218032);
            this.infoHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoHeader.Font = new System.Drawing.Font(StringResolver.ResolveString(1977217811), 8.25F);
            this.infoHeader.ForeColor = System.Drawing.Color.Black;
            this.infoHeader.Header = StringResolver.ResolveString(1977217988);
            this.infoHeader.Image = null;
            this.infoHeader.InvertColor = true;
            this.infoHeader.IsChecked = false;
            this.infoHeader.LinkName = StringResolver.ResolveString(1977217586);
            this.infoHeader.LinkTarget = null;
            this.infoHeader.LinkVisible = false;
            this.infoHeader.Location = new System.Drawing.Point(0, 0);
            this.infoHeader.Name = StringResolver.ResolveString(1977217574);
            this.infoHeader.OptionChecked = false;
            this.infoHeader.OptionText = StringResolver.ResolveString(1977217554);
            this.infoHeader.ShowButton = false;
            this.infoHeader.ShowCheckbox = false;
            this.infoHeader.ShowOption = false;
            this.infoHeader.Size = new System.Drawing.Size(596, 71);
            this.infoHeader.TabIndex = 2;
            this.infoHeader.Tag2 = null;
            // 
            // FrmLicenseFilePreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 591);
            this.Controls.Add(this.pnlMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$Image")));
            this.Name = StringResolver.ResolveString(1977217537);
            this.Text = StringResolver.ResolveString(1977217637);
            this.pnlMain.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.pnlHeader.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

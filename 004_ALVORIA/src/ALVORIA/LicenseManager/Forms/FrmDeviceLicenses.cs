/*
 * Shows a device license editor for one license result and reports whether the device list was
 * saved. The editor raises either an update event or a cancel event. Each handler records the
 * outcome in DevicesUpdated and closes the form. The caller reads DevicesUpdated after ShowDialog
 * returns to decide whether to reload the license.
 */
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.UserControls;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace ALVORIA.LicenseManager.Forms
{
    public class FrmDeviceLicenses : Form
    {
        ucDeviceLicenseEditor deviceLicenseEditor;
        bool _devicesUpdated = false;
        public FrmDeviceLicenses(LicenseResult license)
        {
            // InitializeWindow creates the editor, so it must run before the license and event
            // handlers below are assigned.
            InitializeComponent(); InitializeWindow();
            deviceLicenseEditor.ReflectedLicense = license;
            deviceLicenseEditor.OnDeviceListUpdateAsString += new ucDeviceLicenseEditor.DeviceListUpdateRequestAsString(DeviceListUpdateAsString);
            deviceLicenseEditor.OnDeviceListCancel += new ucDeviceLicenseEditor.VoidEvent(DeviceListCancel);
        }

        private void InitializeWindow()
        {
            // 
            // deviceLicenseEditor
            // 
            this.deviceLicenseEditor = new ucDeviceLicenseEditor();
            this.deviceLicenseEditor.BackColor = System.Drawing.SystemColors.Control;
            this.deviceLicenseEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceLicenseEditor.ItemAdded = false;
            // The translator comes from the shared ManagedConnection instance at construction
            // time.
            this.deviceLicenseEditor.LocalTranslator = ManagedConnection.Instance.DefaultTranslator;
            this.deviceLicenseEditor.Location = new System.Drawing.Point(0, 0);
            this.deviceLicenseEditor.Name = "deviceLicenseEditor";
            this.deviceLicenseEditor.ShowUserInfo = false;
            this.deviceLicenseEditor.Size = new System.Drawing.Size(455, 563);
            this.deviceLicenseEditor.TabIndex = 1;

            this.Controls.Add(deviceLicenseEditor);
        }

        void DeviceListCancel()
        {
            _devicesUpdated = false;
            this.Close();
        }
        /// <summary>
        /// Only the fact that a save happened is recorded. The editor's string collection is not
        /// stored, so the caller must reload the license to see the new devices.
        /// </summary>
        void DeviceListUpdateAsString(StringCollection result)
        {
            _devicesUpdated = true;
            this.Close();
        }

        /// <summary>
        /// Stays false unless the editor's update event fired before the form closed; a cancel sets
        /// it back to false.
        /// </summary>
        public bool DevicesUpdated
        {
            get { return _devicesUpdated; }
            set { _devicesUpdated = value; }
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDeviceLicenses));
            this.SuspendLayout();
            // 
            // FrmDeviceLicenses
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 563);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$Image")));
            this.Name = "FrmDeviceLicenses";
            this.Text = "Device Licenses Editor";
            this.ResumeLayout(false);

        }

        #endregion
    }
}

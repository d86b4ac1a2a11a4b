/*
 * Lets the user edit one label per CRM language in a grid, one row per available language LCID.
 * Each row is stored in a dictionary by LCID, so SetLabel and GetLabel reach the label cell (the
 * third column) of a given language. HasChanged is set only by a finished cell edit in the grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ALVORIA.CrmDataProvider.Helper;
using System.Globalization;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public partial class ucLabels : UserControl
    {
        private bool        _hasChanged = false;
        private string      _labelID;
        private string      _defaultName;

        public ucLabels(string inDefaultText)
        {
            InitializeComponent();
            this.HasChanged = false;
            this.DefaultName = inDefaultText;

            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            { 
                // Height grows by 22 pixels per language row, starting at 58; with three languages
                // the control becomes 124 pixels high.
                int newHeight = 58;

                foreach (int lcid in ManagedConnection.Instance.AvailableLanguages)
                {
                    string displayname = new CultureInfo(lcid).DisplayName;

                    var row = new DataGridViewRow();
                    // Cells are language name, LCID and the starting label, in column order; only
                    // the label column is editable.
                    row.CreateCells(dgLanguages, displayname,lcid,inDefaultText);
                    // A repeated LCID would make Add throw.
                    this._labelUserControlLabels.Add(lcid, row);
                    dgLanguages.Rows.Add(row);
                    newHeight += 22;
                }
                this.Height = newHeight;

            }
        }

        public String LabelName
        {
            get { return lblLabel.Text; }
            set { lblLabel.Text = value; }
        }

        /// <summary>
        /// Has anything on the control been set to be modified
        /// </summary>
        public bool HasChanged
        {
            get { return _hasChanged; }
            set { _hasChanged = value; }
        }

        public String LabelID
        {
            get { return _labelID; }
            set { _labelID = value; }
        }

        public String DefaultName
        {
            get { return _defaultName; }
            set { _defaultName = value; }
        }

        public void SetLabel(string label, int lng = -1)
        {
            // Any value up to 1, including the default of -1, writes the label into every language
            // row; a larger LCID writes only that row, and is ignored if it has no row.
            if (lng > 1)
            {
                if (this._labelUserControlLabels.ContainsKey(lng))
                {
                    // Setting labels from code does not set HasChanged.
                    this._labelUserControlLabels[lng].Cells[2].Value = label;
                }
            }
            else 
            {
                foreach (var lbl in _labelUserControlLabels.Values)
	            {
		            lbl.Cells[2].Value = label;
	            }
            }
        }

        public string GetLabel(int inLng)
        {
            if (this._labelUserControlLabels.ContainsKey(inLng))
            {
                return this._labelUserControlLabels[inLng].Cells[2].Value.ToString();
            }
            // Null means the LCID has no row.
            return null;
        }

      

        private void dgvLanguages_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Fires at the end of any edit, even one that leaves the text unchanged.
            this.HasChanged = true;
        }

    }
}

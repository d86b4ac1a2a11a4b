/*
 * Shows a choice of image web resources from CRM in a combo box, next to a preview of either the
 * chosen image or a built-in default icon. The constructor loads the list and indexes it by web
 * resource name; DefaultSelection, SetSelected, Reset and Refresh all select entries through that
 * index. Each selection change decodes the resource's base64 content into the preview, stores its
 * name in ResourceName and sets HasChanged. Reset returns ResourceName to the ImageSize enum name
 * and the preview to DefaultIcon or the resource image named after that size.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Drawing;
using System.Windows.Forms;
using cmwebsvc = global::CrmDataProvider.CRMWebService;
using ALVORIA.CrmDataProvider.Crm5.Solutions;
using System.ComponentModel;
using Microsoft.Xrm.Sdk.Query;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public partial class ucIcon : UserControl
    {
        private MsCrmCustomizationsXML.eImgSize _imgSize;
        private Image _defaultIcon = null;
        private ComboBoxItem _DefaultSelection = null;
        private bool _hasChanged = false;
        private string _resourceName;

        public ucIcon()
        {
            InitializeComponent();
            // Until a web resource is chosen, ResourceName holds the enum name of the current
            // size.
            this.ResourceName = ImageSize.ToString();

            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                QueryExpression query = new QueryExpression("webresource");
                query.ColumnSet = new ColumnSet(true);
                // Only web resources of type 5 that are managed are listed here; items with a
                // blank display name are skipped, and a repeated name keeps its first entry.
                query.Criteria.AddCondition("webresourcetype", ConditionOperator.Equal, 5);
                query.Criteria.AddCondition("ismanaged", ConditionOperator.Equal, true);
                var webresources = ManagedConnection.Instance.CrmCommunicator.RetrieveMultiple(query);
                cbValue.Items.Clear();
                foreach (cmwebsvc.WebResource webres in webresources.Entities)
                {
                    if (!String.IsNullOrWhiteSpace(webres.DisplayName) && !_webResourceComboBoxitems.ContainsKey(webres.Name))
                    {
                        var cbi = new ComboBoxItem(webres.DisplayName, webres.WebResourceIdUnique.ToString());
                        cbi.Tag = webres;
                        cbValue.Items.Add(cbi);
                        _webResourceComboBoxitems.Add(webres.Name, cbi);
                    }
                }
            }
            // Set last, after loading, so the control starts unmodified.
            this.HasChanged = false;
        }

        public MsCrmCustomizationsXML.eImgSize ImageSize
        {
            get { return _imgSize; }
            set
            {
                 _imgSize = value;

                 // A DefaultIcon takes precedence; without one, the image is looked up in the
                 // control's resources by the enum value's name.
                 if (DefaultIcon != null)
                     pbDefault.BackgroundImage = DefaultIcon;
                 else
                    pbDefault.BackgroundImage = (Image)ucIconComponentRM.GetObject(value.ToString());

                 // The label shows the enum name without its first eight characters.
                 lblResourceType.Text = value.ToString().Substring(8);
            }
        }


        public Image DefaultIcon
        {
            get
            {
                return _defaultIcon;
            }
            set
            {
                _defaultIcon = value;
                // Assigns the size to itself only to run its setter again, so the preview switches
                // to the new icon.
                this.ImageSize = this.ImageSize;
            }
        }

        public string DefaultSelection
        {
            get
            {
                // The getter returns the display name, but the setter expects the web resource
                // name used as the dictionary key.
                return _DefaultSelection == null ? null : _DefaultSelection.DisplayName;
            }
            set
            {
                if (value != null)
                {
                    ComboBoxItem tmp_ResResource = _DefaultSelection;
                    // A name not in the list leaves the previous default in place.
                    if (this._webResourceComboBoxitems.ContainsKey(value))
                        _DefaultSelection = this._webResourceComboBoxitems[value];
                    // The combo is only moved if nothing is selected or the old default is still
                    // selected, so a user's own choice is kept. Moving it raises
                    // SelectedIndexChanged, which sets HasChanged to true.
                    if (cbValue.SelectedItem == null || cbValue.SelectedItem == tmp_ResResource)
                        if (_DefaultSelection != null)
                            this.cbValue.SelectedItem = _DefaultSelection;
                    // Fills ResourceName from the default only while no name is stored yet.
                    if (_resourceName == null)
                    { 
                        cmwebsvc.WebResource webres = _DefaultSelection.Tag as cmwebsvc.WebResource;
                        this._resourceName = webres.Name;
                    }                   
                }
                else
                    this._DefaultSelection = null;

            }
        }

        /// <summary>
        /// has anything been modified
        /// </summary>
        public bool HasChanged
        {
            get { return _hasChanged; }
            set { _hasChanged = value; }
        }

        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }

        public void SetSelected(string inResName)
        {
            // Unknown names are ignored; a changed selection fires the handler below and so sets
            // HasChanged.
            if (this._webResourceComboBoxitems.ContainsKey(inResName))
                this.cbValue.SelectedItem = this._webResourceComboBoxitems[inResName];
        }
        

        /// <summary>
        /// fires when the selection is changed, shows the image of the selected web resource
        /// and remembers its name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            HasChanged = true;

            // The selection becomes null when the items are cleared, so only HasChanged is set in
            // that case.
            if (cbValue.SelectedItem != null)
            {
                cmwebsvc.WebResource webres = ((ComboBoxItem)cbValue.SelectedItem).Tag as cmwebsvc.WebResource;
                Image img = Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(webres.Content)));

                pbDefault.BackgroundImage = img;
                this.ResourceName = webres.Name;
            }
        }

        /// <summary>
        /// Resets the image to the default image
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReset_Click(object sender, EventArgs e)
        {
            HasChanged = true;

            if (DefaultIcon != null)
                pbDefault.BackgroundImage = DefaultIcon;
            else
                pbDefault.BackgroundImage = (Image)ucIconComponentRM.GetObject(ImageSize.ToString());


            lblResourceType.Text = ImageSize.ToString().Substring(8);

            this.ResourceName = ImageSize.ToString();
            // The default entry is selected again, which shows and names its web resource when
            // the selection changes; with none, the selection is cleared.
            cbValue.SelectedItem = _DefaultSelection;
        }

        /// <summary>
        /// Resets and reloads the images from crm
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            // Reset runs first, so the preview, label and ResourceName go back to the default
            // before the list is rebuilt.
            btnReset_Click(null, null);
            cbValue.Items.Clear();
            _webResourceComboBoxitems.Clear();

            QueryExpression query = new QueryExpression("webresource");
            query.ColumnSet = new ColumnSet(true);
            query.Criteria.AddCondition("webresourcetype", ConditionOperator.Equal, 5);
            // Unlike the constructor, this query also returns web resources that are not managed,
            // and entries with a blank display name are added too.
            var webresources = ManagedConnection.Instance.CrmCommunicator.RetrieveMultiple(query);
            cbValue.Items.Clear();
            foreach (cmwebsvc.WebResource webres in webresources.Entities)
            {
                if (!_webResourceComboBoxitems.ContainsKey(webres.Name))
                {
                    var cbi = new ComboBoxItem(webres.DisplayName, webres.WebResourceIdUnique.ToString());
                    cbi.Tag = webres;
                    cbValue.Items.Add(cbi);
                    // A name seen before keeps its first entry, so the dictionary never gets a
                    // duplicate key.
                    _webResourceComboBoxitems.Add(webres.Name, cbi);
                }
            }
        }
    }
}

/*
 * Edits and stores ribbon customization resources: the icon resource names picked in three ucIcon
 * controls, and a set of labels with per-language translations, each shown as a ucLabels control.
 * Load reads an XML document from a named value of the settings entity and fills the icons and
 * labels. Save rebuilds the same XML shape from the current controls and writes it back under
 * SettingsName, so the element and attribute keys used in the two methods must stay in step. After
 * AttachToCustomization, the customization object calls the two request handlers to get the chosen
 * image for an icon size and the translated text for a control ID.
 */
namespace ALVORIA.CrmDataProvider.UserControls
{
    using Microsoft.Xrm.Sdk;
    using ALVORIA.CrmDataProvider.Crm5.Solutions;
    using ALVORIA.CrmDataProvider.Helper;
    using ALVORIA.CrmDataProvider.Titan.Settings;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO.Compression;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.Xrm.Sdk.Query;

    /// <summary>
    /// UC for RibbionResources
    /// </summary>
    public partial class ucRibbonResources : UserControl
    {
        /// <summary>
        /// label controls by label id
        /// </summary>
        private Dictionary<string, ucLabels> _labels = new Dictionary<string, ucLabels>();

        /// <summary>
        /// Remembers the first non-blank current value seen per control ID in
        /// inSolution_OnRequestTranslation, so a later request with a blank value for the same ID
        /// can get it back.
        /// </summary>
        private Dictionary<string, string> _memory = new Dictionary<string, string>();

        /// <summary>
        /// startup is done
        /// </summary>
        private bool _docLoaded = false;

        /// <summary>
        /// image default
        /// </summary>
        private System.Drawing.Image _imgDefault = null;

        /// <summary>
        /// name for the settings
        /// </summary>
        private string _SettingsName = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ucRibbonResources"/> class.
        /// </summary>
        public ucRibbonResources()
        {
            // The designer controls must exist before Load, because Load writes into the icon
            // controls and the labels panel.
            this.InitializeComponent();
            try
            {
                // Any exception from Load is swallowed here, so construction does not fail and the
                // control simply stays in its not-loaded state.
                this.Load();
            }
            catch
            {
            }
        }

        /// <summary>
        /// add a new lable
        /// </summary>
        public void AddLabel(string labelName, string defaultVaue, string lblID)
        {
            // A label ID already present is ignored, so calling this again for the same ID (for
            // example on a second Load) keeps the existing control and its translations.
            if(!_labels.ContainsKey(lblID))
            {
                ucLabels newLbl = new ucLabels(defaultVaue);
                newLbl.LabelName = labelName;
                newLbl.LabelID = lblID;
                newLbl.Dock = DockStyle.Top;
                // The control is added both to the scrolling panel for display and to _labels,
                // which Save, HasChanged and the translation handler iterate.
                this.pnlLabels.Controls.Add(newLbl);

                _labels.Add(lblID, newLbl);
            }
        }

        /// <summary>
        /// add translation values
        /// </summary>
        public void AddLanguageToLabel(string defaultVaue, string lblID, int LCID)
        {
            // Unknown label IDs are ignored silently; AddLabel must run first for the translation
            // to be kept.
            if(_labels.ContainsKey(lblID))
            {
                _labels[lblID].SetLabel(defaultVaue, LCID);
            }
        }

        /// <summary>
        /// add a new label and set it default for all available languages (if the lanmguage not yet exists
        /// </summary>
        public void SetDefaultLabel(string defLabel)
        {
            // Passes -1 as the language code for every label, the same SetLabel call
            // AddLanguageToLabel makes with a real LCID.
            foreach(ucLabels l in _labels.Values)
            {
                l.SetLabel(defLabel, -1);
            }
        }

        /// <summary>
        /// add or set a default label
        /// </summary>
        public void SetDefaultLabel(Dictionary<string, string> defLabels)
        {
            // Each dictionary entry is matched against every label by LabelID; entries whose key
            // matches no label change nothing.
            foreach(var item in defLabels)
            {
                foreach(ucLabels l in _labels.Values)
                {
                    if(l.LabelID == item.Key)
                    {
                        l.SetLabel(item.Value, -1);
                    }
                }
            }
        }

        /// <summary>
        /// gets the loaded value
        /// </summary>
        public bool ConfigLoaded
        {
            get
            {
                return _docLoaded;
            }
        }

        /// <summary>
        /// reset the loaded flag
        /// </summary>
        public void ResetConfigLoaded()
        {
            // Clears only the flag; loaded icons and labels stay in the controls.
            _docLoaded = false;
        }

        /// <summary>
        /// default image
        /// </summary>
        public Image DefaultIcon
        {
            get
            {
                return _imgDefault;
            }
            set
            {
                // Only the two ribbon icon controls get the default image; ucIconFO16 keeps its
                // own.
                this.ucIconR16.DefaultIcon = value;
                this.ucIconR32.DefaultIcon = value;

                _imgDefault = value;
            }
        }

        /// <summary>
        /// name of the selected image
        /// </summary>
        public string DefaultSelection
        {
            get
            {
                // Reads and writes the selection of the 16x16 ribbon icon only.
                return this.ucIconR16.DefaultSelection;
            }
            set
            {
                this.ucIconR16.DefaultSelection = value;
            }
        }

        /// <summary>
        /// attach to customization
        /// </summary>
        public void AttachToCustomization(MsCrmCustomizationsXML inSolution)
        {
            // Both handlers stay subscribed to inSolution; they answer from the controls' current
            // state at the time each request is raised.
            inSolution.OnRequestImage += new MsCrmCustomizationsXML.RequestImage(this.inSolution_OnRequestImage);
            inSolution.OnRequestTranslation += new MsCrmCustomizationsXML.RequestTranslation(inSolution_OnRequestTranslation);
        }

        /// <summary>
        /// says if somthings chanfed since the last load/save
        /// </summary>
        public bool HasChanged
        {
            get
            {
                bool ret = false;
                // ORs the two ribbon icon flags with every label flag, so one edited label is
                // enough to report a change.
                ret = ret || this.ucIconR16.HasChanged || this.ucIconR32.HasChanged;
                foreach(ucLabels l in _labels.Values)
                {
                    ret = ret || l.HasChanged;
                }
                return ret;
            }
        }

        /// <summary>
        /// resets changed tage to unchanged
        /// </summary>
        public void ResetChanged()
        {
            // Clears the same flags HasChanged reads, typically after a Load or Save.
            this.ucIconR16.HasChanged = false;
            this.ucIconR32.HasChanged = false;

            foreach(ucLabels l in _labels.Values)
            {
                l.HasChanged = false;
            }
        }

        #region Interface

        /// <summary>
        /// name in settings entity
        /// </summary>
        public string SettingsName
        {
            get
            {
                return _SettingsName;
            }
            set
            {
                _SettingsName = value;
            }
        }

        /// <summary>
        /// Loads the specified document.
        /// </summary>
        public void Load()
        {
            // Reads the settings entity for the current managed connection; SettingsName selects
            // which value holds this control's XML.
            SettingsEntity se = SettingsEntity.RetrieveSettingsEntity(ManagedConnection.Instance.Product, ManagedConnection.Instance.ProductType, ManagedConnection.Instance, false, false);

            // An empty or missing value leaves the controls as they are and keeps ConfigLoaded
            // false.
            if(string.IsNullOrEmpty(se.GetValue(this.SettingsName)))
            {
                return;
            }

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(se.GetValue(this.SettingsName));

            // The images section is looked up with the same element name Save writes; each child
            // element is named after an eImgSize value and carries the resource name in one
            // attribute.
            XmlNode xnImg = XmlHelper.FindNode(dx.ars(-1282874832), xDoc.ChildNodes);
            if(xnImg != null)
            {
                foreach(XmlNode n in xnImg.ChildNodes)
                {
                    // Child names are compared to eImgSize names, so a renamed enum member would
                    // stop older saved documents from restoring that icon.
                    if(n.Name == MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16.ToString())
                    {
                        this.ucIconR16.SetSelected(n.Attributes[dx.ars(-1282458947)].Value);
                    }
                    else if(n.Name == MsCrmCustomizationsXML.eImgSize.alvoria_icon32x32.ToString())
                    {
                        this.ucIconR32.SetSelected(n.Attributes[dx.ars(-1282458947)].Value);
                    }
                    else if(n.Name == MsCrmCustomizationsXML.eImgSize.alvoria_iconFO16x16.ToString())
                    {
                        this.ucIconFO16.SetSelected(n.Attributes[dx.ars(-1282458947)].Value);
                    }
                }
            }
            // The labels section holds one element per label with its ID, name and default text as
            // attributes and a child list of translations.
            XmlNode xnLabels = XmlHelper.FindNode(dx.ars(-1282874819), xDoc.ChildNodes);
            if(xnLabels != null)
            {
                foreach(XmlNode nLbl in xnLabels.ChildNodes)
                {
                    // Arguments are name, default text and ID, in the order AddLabel expects,
                    // matching the three attributes Save writes.
                    this.AddLabel(nLbl.Attributes[dx.ars(-1282555369)].Value,
                    nLbl.Attributes[dx.ars(-1282730790)].Value,
                    nLbl.Attributes[dx.ars(-1282874866)].Value);

                    // Each translation child gives the text and a language code that is parsed as
                    // an integer, the inverse of Save's per-row output.
                    XmlNode xnTrans = XmlHelper.FindNode(dx.ars(-1282709009), nLbl.ChildNodes);
                    foreach(XmlNode nLang in xnTrans.ChildNodes)
                    {
                        // Indexing _labels by the ID attribute works because AddLabel just ensured
                        // that key exists.
                        this._labels[nLbl.Attributes[dx.ars(-1282874866)].Value].SetLabel(
                            nLang.Attributes[dx.ars(-1282561686)].Value,
                            int.Parse(nLang.Attributes[dx.ars(-1282708865)].Value));
                    }
                }
            }
            // ConfigLoaded becomes true only when both the images and the labels sections were
            // found.
            if(xnImg != null && xnLabels != null)
            {
                _docLoaded = true;
            }
        }

        /// <summary>
        /// saves the Form
        /// </summary>
        public void Save()
        {
            XmlDocument xDoc = new XmlDocument();

            // The whole document is rebuilt from the controls each time, so Save replaces the
            // stored value rather than merging into it.
            XmlNode xnMain = xDoc.CreateElement(dx.ars(-1282710766));
            xDoc.AppendChild(xnMain);

            // save custom images
            XmlNode xnImg = xDoc.CreateElement(dx.ars(-1282874832));
            XmlNode xnN = null;
            XmlAttribute xaN = null;

            // All three icon sizes are written, including the hidden ucIconFO16, so Load can
            // restore each one.
            MsCrmCustomizationsXML.eImgSize size = MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16;
            xnN = xDoc.CreateElement(size.ToString());
            xaN = xDoc.CreateAttribute(dx.ars(-1282458947));
            xaN.Value = this.ucIconR16.ResourceName;
            xnN.Attributes.Append(xaN);
            xnImg.AppendChild(xnN);

            size = MsCrmCustomizationsXML.eImgSize.alvoria_icon32x32;
            xnN = xDoc.CreateElement(size.ToString());
            xaN = xDoc.CreateAttribute(dx.ars(-1282458947));
            xaN.Value = this.ucIconR32.ResourceName;
            xnN.Attributes.Append(xaN);
            xnImg.AppendChild(xnN);

            size = MsCrmCustomizationsXML.eImgSize.alvoria_iconFO16x16;
            xnN = xDoc.CreateElement(size.ToString());
            xaN = xDoc.CreateAttribute(dx.ars(-1282458947));
            xaN.Value = this.ucIconFO16.ResourceName;
            xnN.Attributes.Append(xaN);
            xnImg.AppendChild(xnN);

            xnMain.AppendChild(xnImg);

            // save lables
            XmlNode xnLabels = xDoc.CreateElement(dx.ars(-1282874819));
            xnMain.AppendChild(xnLabels);

            // Writes one element per entry of _labels, keyed by label ID, with name and default
            // text beside it.
            foreach(var lkv in _labels)
            {
                xnN = xDoc.CreateElement(dx.ars(-1282873060));

                xaN = xDoc.CreateAttribute(dx.ars(-1282874866));
                xaN.Value = lkv.Key;
                xnN.Attributes.Append(xaN);

                xaN = xDoc.CreateAttribute(dx.ars(-1282555369));
                xaN.Value = lkv.Value.LabelName;
                xnN.Attributes.Append(xaN);

                xaN = xDoc.CreateAttribute(dx.ars(-1282730790));
                xaN.Value = lkv.Value.DefaultName;
                xnN.Attributes.Append(xaN);

                XmlNode xnTrans = xDoc.CreateElement(dx.ars(-1282709009));
                xnN.AppendChild(xnTrans);

                // add labels
                foreach(DataGridViewRow row in lkv.Value._labelUserControlLabels.Values)
                {
                    // Each grid row of the label control becomes one translation element.
                    XmlNode xnLang = xDoc.CreateElement(dx.ars(-1282708993));
                    xaN = xDoc.CreateAttribute(dx.ars(-1282708865));
                    // Cell 1 goes into the attribute Load parses as the language code and cell 2
                    // into the text attribute, so a row's cell values must not be null or ToString
                    // fails.
                    xaN.Value = row.Cells[1].Value.ToString();
                    xnLang.Attributes.Append(xaN);
                    xaN = xDoc.CreateAttribute(dx.ars(-1282561686));
                    xaN.Value = row.Cells[2].Value.ToString();
                    xnLang.Attributes.Append(xaN);
                    xnTrans.AppendChild(xnLang);
                }

                xnLabels.AppendChild(xnN);
            }

            // save to settingsentity
            SettingsEntity.RetrieveSettingsEntity(ManagedConnection.Instance.Product, ManagedConnection.Instance.ProductType,
                    ManagedConnection.Instance, false, false).SetValue(this.SettingsName, xDoc.OuterXml);
        }

        /// <summary>
        /// Handles the OnRequestTranslation event of the inSolution control.
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <param name="languageCode">The language code.</param>
        /// <param name="currentValue">current value of the label</param>
        public string inSolution_OnRequestTranslation(string controlID, int languageCode, string currentValue)
        {
            // Only the first label whose key pattern matches controlID is used; later matching
            // keys are never reached.
            foreach(var lvp in _labels)
            {
                if(!GeneralFunctions.PatternMatch(lvp.Key, controlID))
                {
                    continue;
                }

                // For IDs containing this marker the stored label is not used; the handler keeps
                // the caller's value and fills blanks from memory.
                if(controlID.ToLower().Contains(dx.ars(-1282685849)))
                {
                    // Example: a first call with "Save" stores "Save" for the ID; a later call for
                    // that ID with an empty value returns "Save".
                    if(string.IsNullOrWhiteSpace(currentValue))
                    {
                        if(this._memory.ContainsKey(controlID))
                        {
                            return this._memory[controlID];
                        }
                        return currentValue;
                    }
                    else
                    {
                        // Only the first non-blank value is stored; later different values are
                        // passed through but not remembered.
                        if(!this._memory.ContainsKey(controlID))
                        {
                            _memory.Add(controlID, currentValue);
                        }
                        return currentValue;
                    }
                }
                // Other matching IDs get the label's text for the requested language code from
                // ucLabels.GetLabel.
                return _labels[lvp.Key].GetLabel(languageCode);
            }
            // Null means no label key matched the control ID.
            return null;
        }

        /// <summary>
        /// Handles the OnRequestImage event of the inSolution control.
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <param name="currentValue">The current value.</param>
        /// <param name="size">Size of the img.</param>
        public string inSolution_OnRequestImage(string controlID, string currentValue, MsCrmCustomizationsXML.eImgSize size)
        {
            // Each icon size maps to exactly one icon control's current resource name; the control
            // ID and current value are not used.
            if(size == MsCrmCustomizationsXML.eImgSize.alvoria_icon16x16)
            {
                return this.ucIconR16.ResourceName;
            }
            if(size == MsCrmCustomizationsXML.eImgSize.alvoria_icon32x32)
            {
                return this.ucIconR32.ResourceName;
            }
            if(size == MsCrmCustomizationsXML.eImgSize.alvoria_iconFO16x16)
            {
                return this.ucIconFO16.ResourceName;
            }
            // Any eImgSize other than the three handled sizes is rejected with an exception.
            throw new ArgumentOutOfRangeException("size");
        }

        #endregion Interface
    }
}

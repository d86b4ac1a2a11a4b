/*
 * Wraps the customizations XML of an exported solution and hands out views over it, namely
 * entities, two SDK message step sets and the site map. Each view is created on first access with
 * this object and then cached. Callers plug in translation and image lookups through events, and
 * the wrapper methods fall back to the current value when no handler is attached or it returns
 * null or empty. ClearSiteMap and VerifyLanguageNodes edit raw XML in place and swallow any
 * exception.
 */
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses;
using ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    public class MsCrmCustomizationsXML : CustomizationXMLBase
    {
        /// <summary>
        /// Passed to the image handler so it can choose which image size to return.
        /// </summary>
        public enum eImgSize
        {
            alvoria_icon16x16 = 0,
            alvoria_icon32x32 = 1,
            alvoria_iconFO16x16 = 2
        }

        public event RequestTranslation OnRequestTranslation;
        public event RequestImage OnRequestImage;

        /// <summary>
        /// Lazily filled caches behind the properties below, and each stays null until its property
        /// is first read.
        /// </summary>
        Entities _E;
        SDKMessageSteps _SDK;
        SDKMessageSteps _SDKNoSandBox;
        SiteMap.SiteMap _sitemap;
        /// <summary>
        ///     This is the Exported solution - NOT the wrapper
        /// </summary>
        private MsCrmExportedSolution parent;

        public MsCrmCustomizationsXML(string inFile, MsCrmExportedSolution inParent) : 
            base(inFile, inParent) { parent = inParent; }

        /// <summary>
        /// Any non-empty handler result wins. For example, a handler returning "" keeps
        /// currentValue. With several subscribers, only the last handler's return value is used.
        /// </summary>
        internal string OnRequestTranslationWrapper(
            string cntrlID, int languageCode, string currentValue)
        {
            if (OnRequestTranslation != null)
            {
                string translation = OnRequestTranslation(cntrlID, languageCode, currentValue);
                if (!string.IsNullOrEmpty(translation))
                {
                    return translation;
                }
            }

            return currentValue;
        }

        /// <summary>Title of a new navbar item or site map subarea label, through the translation handler.</summary>
        internal string ___NavBarItemTranslation(string id, int languageCode, string title) => OnRequestTranslationWrapper(id, languageCode, title);
        internal string GetOrCreateSubAreaLabel(string id, int languageCode, string title) => OnRequestTranslationWrapper(id, languageCode, title);

        /// <summary>
        /// Exposes the base Document, so reading it may build or load the underlying XML.
        /// </summary>
        public XmlDocument BaseDocument { get => Document; }

        public string OnRequestImageWrapper( string controlID,
                    string currentValue, eImgSize size)
        {
            if (OnRequestImage != null)
            {
                string imageURL = OnRequestImage(controlID, currentValue, size);
                if (!string.IsNullOrEmpty(imageURL))
                {

                    if (!imageURL.ToLower().StartsWith("http"))
                    {
                        imageURL = "$webresource:" + imageURL;
                    }
                    return imageURL;
                }
            }
            return currentValue;
        }

        public Entities Entities
        {
            get {
                if (_E == null)
                    _E = new Entities(this);

                return _E;
            }
        }

        public SDKMessageSteps SDKMessageSteps
        {
            get
            {
                if (_SDK == null)
                {
                    // Built with null for both extra arguments.
                    _SDK = new SDKMessageSteps(this, null, null);
                }

                return _SDK;
            }
        }

        public SDKMessageSteps SDKMessageStepsNoSandBox
        {
            get
            {
                if (_SDKNoSandBox == null)
                {
                    // Separately cached from SDKMessageSteps and built with two fixed strings
                    // instead of nulls.
                    _SDKNoSandBox = new SDKMessageSteps(this, "isnotsbdemo", "matched");
                }

                return _SDKNoSandBox;
            }
        }

        public SiteMap.SiteMap SiteMap
        {
            get
            {
                if (_sitemap == null)
                {
                    _sitemap = new SiteMap.SiteMap(this);
                }
                return _sitemap;
            }
        }

        public void ClearSiteMap()
        {
            // Trace output is written only while debugging is active.
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("CrmDataProvider.Crm5.MsCrmCustomizationsXML->ClearSiteMap()");
            }
            // Searches the child nodes of the parent solution's Customization raw XML, not
            // this.Document.
            XmlNode smNode = XmlHelper.FindNode("SiteMap", parent.Customization.rawXML.ChildNodes);
            if (smNode != null)
            {
                // Only an empty SiteMap node is removed, a populated one is left intact, and any
                // failure during removal is ignored.
                if (!smNode.HasChildNodes)
                {
                    try
                    {
                        if (smNode.ParentNode != null)
                            smNode.ParentNode.RemoveChild(smNode);
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void VerifyLanguageNodes()
        {
            try
            {
                // If no Languages node is found, the first loop pass throws on the null node and
                // the catch leaves the document unchanged.
                XmlNode langs = XmlHelper.FindNode("Languages", this.Document.ChildNodes);
                foreach (int LangCode in this.parent.connection.AvailableLanguages)
                {
                    // Nodes are matched by their text value, so a language such as 1033 that is
                    // already listed is not added twice.
                    XmlNode langNode = XmlHelper.FindNodeByValue(LangCode.ToString(), langs.ChildNodes);
                    if (langNode == null)
                    {
                        langNode = this.Document.CreateElement("Language");
                        langNode.InnerText = LangCode.ToString();
                        langs.AppendChild(langNode);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the translated text, or null or empty to keep currentValue.
        /// </summary>
        public delegate string RequestTranslation(string controlID, int languageCode, string currentValue);

        /// <summary>
        /// Returns a web resource name or an http(s) URL, or null or empty to keep currentValue.
        /// </summary>
        public delegate string RequestImage(string controlID, string currentValue, eImgSize size);
    }
}

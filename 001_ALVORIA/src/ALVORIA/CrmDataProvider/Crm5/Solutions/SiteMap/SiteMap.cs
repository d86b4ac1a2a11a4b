/*
 * Wraps a sitemap XML document so areas can be looked up or added, and the result written to a
 * file or back to the CRM server. A SiteMap comes either from RetrieveSitemap, which loads the
 * server's sitemap record and keeps the entity for a later update, or from a customizations
 * document owned by MsCrmCustomizationsXML; in that case it also makes sure the solution's
 * AppModules hold an HTML resource. Both paths run InitConfig, which resolves the element whose
 * children are the areas. GetChildren and AddChild work on that element, and the Area, SubArea and
 * Titles wrappers edit the same document in place. The EnsureEntityInSiteMap methods walk from the
 * Settings area to the Extensions group to a sub-area for the entity, creating each level that is
 * missing.
 */
using CrmDataProvider;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.SiteMap
{
    public class SiteMap
    {
        #region Internal fields

        /// <summary>
        /// The whole XML document; ToString, SaveToFile and the save to CRM serialize all of it,
        /// not only the sitemap part.
        /// </summary>
        private XmlDocument m_config;
        /// <summary>
        /// The outer SiteMap element, located or created by InitConfig.
        /// </summary>
        private XmlNode m_btns;
        /// <summary>
        /// The element whose child nodes are the areas: a SiteMap nested in m_btns, created when
        /// absent.
        /// </summary>
        private XmlNode m_current;

        /// <summary>
        /// Set only by the customizations constructor. SubArea.SetLanguageTitle and Titles.New
        /// reach the solution through it, so it is null for a SiteMap from RetrieveSitemap.
        /// </summary>
        internal MsCrmCustomizationsXML m_owner;
        /// <summary>
        /// The sitemap record read by RetrieveSitemap and updated by SaveAndPublishToCRM; null when
        /// the SiteMap is built from customizations.
        /// </summary>
        private global::CrmDataProvider.CRMWebService.SiteMap smCrmEntity;

        #endregion Internal fields

        #region Constructors

        /// <summary>
        /// Used by RetrieveSitemap; keeps the server record so SaveAndPublishToCRM can write the
        /// edited XML back to it.
        /// </summary>
        internal SiteMap(XmlDocument inConfig, global::CrmDataProvider.CRMWebService.SiteMap crmEntity)
        {            
            this.smCrmEntity = crmEntity;
            InitConfig(inConfig);
        }

        internal SiteMap(MsCrmCustomizationsXML inOwner)
        {
            if (Debugger.DebuggingIsActive)
                ManagedConnection.Instance.DebugMsg("Load Sitemap from the customizations.xml");

            this.smCrmEntity = null;
            this.m_owner = inOwner;

            // This lookup only feeds the debug message; InitConfig below looks up m_btns again and
            // creates it if missing.
            this.m_btns = XmlHelper.FindNode("SiteMap", this.m_owner.Document.ChildNodes);
            if (this.m_btns == null)
            {
                if (Debugger.DebuggingIsActive)
                    ManagedConnection.Instance.DebugMsg("The Sitemap ist empty.");
            }
            InitConfig(this.m_owner.Document);

            // The HTML resource goes into the solution document, not the customizations document,
            // and only when that document has an AppModules element.
            MsCrmSolutionXML solution = this.m_owner.GetParent().Solution;

            XmlNode appModules = XmlHelper.FindNode("AppModules", solution.Document.ChildNodes);
            if (appModules != null)
            {
                // Added only if no Resource with type HTML exists yet, so loading repeatedly does
                // not duplicate it.
                XmlNode appModuleResource = XmlHelper.FindNodeByNameAndAttribute("Resource", "type", "HTML", appModules.ChildNodes, true);
                if (appModuleResource == null)
                {
                    appModuleResource = solution.Document.CreateElement("Resource");

                    XmlAttribute appModuleResourceTypeAttribute = solution.Document.CreateAttribute("type");
                    appModuleResourceTypeAttribute.Value = "HTML";
                    appModuleResource.Attributes.Append(appModuleResourceTypeAttribute);

                    XmlAttribute appModuleResourceIdAttribute = solution.Document.CreateAttribute("id");
                    appModuleResourceIdAttribute.Value = "$webresource:alvoria_DynamicSitemap.html";
                    appModuleResource.Attributes.Append(appModuleResourceIdAttribute);

                    appModules.AppendChild(appModuleResource);
                }
            }
        }

        #endregion Constructors

        #region Statics

        public static SiteMap RetrieveSitemap(ManagedConnection inCrmConnection)
        {
            global::CrmDataProvider.CRMWebService.SiteMap sm = null;

            // ColumnSet(true) fetches every column, including SiteMapXml.
            QueryExpression query = new QueryExpression("sitemap");
            query.ColumnSet = new ColumnSet(true);

            // Takes the first returned record; with no sitemap record, Entities[0] throws
            // ArgumentOutOfRangeException, which reaches the caller.
            sm = (global::CrmDataProvider.CRMWebService.SiteMap)inCrmConnection.CrmCommunicator.RetrieveMultiple(query).Entities[0];

            string smxml = sm.SiteMapXml;

            XmlDocument doc = new XmlDocument();
            // LoadXml throws XmlException when SiteMapXml is not well-formed XML.
            doc.LoadXml(smxml);
            return new SiteMap(doc, sm);            
        }

        #endregion Statics

        #region Public fields

        /// <summary>
        /// Enum names become element names through ToString(), e.g. SubArea.New creates a SubArea
        /// element and CreateTitle creates a Title element; the numeric values are not written.
        /// </summary>
        public enum eItemType : int
        {
            Area = 1,
            Group = 2,
            SubArea = 3,
            Title = 6,
            Titles = 7
        } 

        public enum eAreaID
        {
            [System.ComponentModel.Description("Workplace")] Workplace = 0,
            [System.ComponentModel.Description("SFA")] SFA = 1,           // Sales
            [System.ComponentModel.Description("SFA")] MA = 2,            // Marketing
            [System.ComponentModel.Description("CS")] CS = 3,            // Service
            [System.ComponentModel.Description("General Resources")] ResourceCenter = 5,

            [System.ComponentModel.Description("Settings")] Settings = 4,  // Settings
            [System.ComponentModel.Description("Extension")] Custom = 6 // A unique Id for a custom extension, if needed to position it after all known ones
        }

        public enum eGroupID
        {
            [System.ComponentModel.Description("MyWork")] MyWork = 0,         // Workplace
            [System.ComponentModel.Description("Customer")] Customers = 1,       // SFA/MA/CS
            [System.ComponentModel.Description("SFA")] SFA = 2,             // SFA
            [System.ComponentModel.Description("MA")] MA = 3,              // MA
            [System.ComponentModel.Description("CS")] CS = 4,              // CS
            [System.ComponentModel.Description("SM")] SM = 5,              // CS
            [System.ComponentModel.Description("Extensions")] Extensions = 6,

            [System.ComponentModel.Description("Settings")] Settings = 7,  // Settings

            [System.ComponentModel.Description("General Resources")] ResourceCenter = 8,           // ResourceCenter
            [System.ComponentModel.Description("Process Center")] ProcessCenter = 13,

            [System.ComponentModel.Description("Custom")] Custom = 9,         // Eine Titel Custom-Gruppe
            [System.ComponentModel.Description("Business Settings")] Business_Setting = 10,      // Settings Business Settings
            [System.ComponentModel.Description("System Settings")] System_Setting = 11,      // Settings Integration
            [System.ComponentModel.Description("Customizations")] Customizations = 12     // Settings Customizations 
        }

        public enum eClientType
        {
            Web,
            Outlook,
            All,
            Undefined
        }

        /// <summary>
        /// Three-state value for boolean attributes; Undefined stands for the attribute being
        /// absent, as in SubArea.PassParams.
        /// </summary>
        public enum eBoolParam
        {
            False,
            True,
            Undefined
        }

        #endregion Public fields

        #region Methods

        /// <summary>
        /// Linear scan over freshly built Area wrappers; returns the first whose Id equals areaID,
        /// or null.
        /// </summary>
        public Area GetArea(SiteMap.eAreaID areaID)
        {
            foreach (Area area in this.GetChildren())
                if (area.Id == areaID)
                    return area;

            return null;
        }

        /// <summary>
        /// After adding, the area is looked up again so the result is a wrapper read from the tree,
        /// and a later call finds it instead of adding a duplicate.
        /// </summary>
        public Area CreateOrRetrieveArea(SiteMap.eAreaID areaID)
        {
            Area result = GetArea(areaID);
            if (result == null)
            {
                result = Area.New(areaID, this);
                this.AddChild(result);
            }
            return GetArea(areaID);
        }

        public void AddChild(Area item)
        {
            // The node must belong to m_config; XmlNode.AppendChild throws ArgumentException for a
            // node created by a different document.
            this.m_current.AppendChild(item.GetXmlNode());
        }

        /// <summary>
        /// Builds new Area wrappers over the live nodes on every call and skips comments; edits
        /// made through them change the document directly.
        /// </summary>
        public List<Area> GetChildren()
        {
            List<Area> list = new List<Area>();

            foreach (XmlNode node in this.m_current.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                    continue;

                list.Add(new Area(node, this));
            }
            return list;
        }

        #region Internal Methods

        internal XmlDocument GetConfig()
        {
            return this.m_config;
        }

        /// <summary>
        /// Replaces only the document reference; m_btns and m_current are not re-resolved.
        /// </summary>
        internal void SetConfig(XmlDocument inConfig)
        {
            this.m_config = inConfig;
        }

        /// <summary>
        /// Resolves two nested SiteMap elements, m_btns among the document's nodes and m_current
        /// among the children of m_btns, creating each one that is missing so later AddChild calls
        /// always have a parent.
        /// </summary>
        private void InitConfig(XmlDocument inConfig)
        {
            this.m_config = inConfig;

            // If there is no 'SiteMap' inside the config document, it's automatically inserted!
            XmlNode ns = XmlHelper.FindNode("SiteMap", this.m_config.ChildNodes);
            this.m_btns = XmlHelper.FindNode("SiteMap", this.m_config.ChildNodes);
            if (this.m_btns == null)
            {
                // Because ns is also null here, InsertAfter places the new element as the first
                // child of the document element.
                this.m_btns = this.m_config.CreateElement("SiteMap");
                this.m_config.DocumentElement.InsertAfter(this.m_btns, ns);
            }

            this.m_current = XmlHelper.FindNode("SiteMap", this.m_btns.ChildNodes);
            if (this.m_current == null)
            {
                this.m_current = this.m_config.CreateElement("SiteMap");
                this.m_btns.AppendChild(this.m_current);
            }
            if (this.m_current == null)
                this.m_current = this.m_btns;
        }

        /// <summary>
        /// Loads a new document from inConfig when one is given, otherwise keeps the current
        /// m_config. Unlike the other overload it creates nothing, and it uses m_btns itself as the
        /// area parent when there is no nested SiteMap.
        /// </summary>
        private void InitConfig(string inConfig)
        {
            if (inConfig != null)
            {
                this.m_config = new XmlDocument();
                this.m_config.LoadXml(inConfig);
            }
            this.m_btns = XmlHelper.FindNode("SiteMap", this.m_config.ChildNodes);
            this.m_current = XmlHelper.FindNode("SiteMap", this.m_btns.ChildNodes);
            if (this.m_current == null)
                this.m_current = this.m_btns;
        }

        #endregion Internal Methods
        #endregion Methods

        #region Public methods

        /// <summary>
        /// Serializes the entire document; SaveAndPublishToCRM stores this string as SiteMapXml.
        /// </summary>
        public override string ToString() => this.m_config.OuterXml;

        /// <summary>
        /// FileMode.Create overwrites an existing file, and the text is written in the system's
        /// default encoding. Does nothing when m_config is null.
        /// </summary>
        public void SaveToFile(string path)
        {
            if (this.m_config != null)
            {
                FileStream fs = new FileStream(path, FileMode.Create);
                StreamWriter sw = new StreamWriter((Stream)fs, System.Text.Encoding.Default);
                this.m_config.Save((TextWriter)sw);
                sw.Flush();
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Returns true only when both the update of the stored record and the publish succeed; any
        /// exception is discarded and yields false. For a SiteMap built from customizations
        /// smCrmEntity is null, so the first assignment throws and the result is false.
        /// </summary>
        public bool SaveAndPublishToCRM(ManagedConnection inCrmConnection)
        {
            try
            {
                this.smCrmEntity.SiteMapXml = ToString();
                inCrmConnection.CrmCommunicator.Update(this.smCrmEntity);

                // PublishAllXmlRequest publishes all pending customizations of the organization,
                // not only the sitemap.
                PublishAllXmlRequest r3 = new PublishAllXmlRequest();
                PublishAllXmlResponse r4 = (PublishAllXmlResponse)inCrmConnection.CrmCommunicator.Execute((OrganizationRequest)r3);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region public static void EnsureEntityInSitemap([...])

        /// <summary>
        /// Edits only the in-memory document; nothing is saved or published. Each missing level is
        /// created and errors are swallowed, so a failure leaves in place any levels created before
        /// it.
        /// </summary>
        public void EnsureEntityInSiteMap(string entityName)
        {
            try
            {
                Area settingsArea = GetArea(eAreaID.Settings);
                if (settingsArea == null)
                {
                    if (Debugger.DebuggingIsActive)
                        ManagedConnection.Instance.DebugMsg("SiteMap seems to be corrupted (missing AreaId eAreaID.Settings). Creating it...");

                    settingsArea = CreateOrRetrieveArea(eAreaID.Settings);
                }

                Group extensionGroup = settingsArea.GetGroup(eGroupID.Extensions);
                if (extensionGroup == null)
                {
                    extensionGroup = settingsArea.CreateOrRetrieveGroup(eGroupID.Extensions);

                    // The ResourceId is set only on a newly created group; an existing Extensions
                    // group keeps its own.
                    extensionGroup.ResourceId = "Cds_EchoCrmSettingsMenu2";
                }

                if (extensionGroup.GetSubArea(entityName) == null)
                {
                    SubArea extensionArea = extensionGroup.CreateOrRetrieveSubArea(entityName);
                    extensionArea.Entity = entityName;
                }
            }
            catch
            {
                //oh well, couldn't do it
            }
        }

        /// <summary>
        /// Retrieves the server sitemap, backs it up, adds the entity as the instance method does,
        /// and publishes. All steps share one try block, so if the backup cannot be written nothing
        /// is changed on the server; the bool returned by SaveAndPublishToCRM is ignored.
        /// </summary>
        public static void EnsureEntityInSiteMap(string backupPath, string entityName, ManagedConnection inCrmConnection)
        {
            try
            {
                SiteMap config = RetrieveSitemap(inCrmConnection);

                //  Backup the current SiteMap
                var updateTime = DateTime.Now;
                // The backup is written before any edit, so it holds the sitemap as retrieved. hh
                // is the 12-hour hour, so a time of 21:05:07 appears as 090507.
                config.SaveToFile(Path.Combine(backupPath, "SiteMap_Backup_" + updateTime.ToString("yyyyMMdd_hhmmss") + ".xml"));

                Area settingsArea = config.GetArea(eAreaID.Settings);
                if (settingsArea == null)
                {
                    inCrmConnection.DebugMsg("SiteMap seems to be corrupted (missing AreaId eAreaID.Settings). Creating it...");
                    settingsArea = config.CreateOrRetrieveArea(eAreaID.Settings);
                }

                Group extensionGroup = settingsArea.GetGroup(eGroupID.Extensions);
                if (extensionGroup == null)
                {
                    extensionGroup = settingsArea.CreateOrRetrieveGroup(eGroupID.Extensions);

                    extensionGroup.ResourceId = "Cds_EchoCrmSettingsMenu2";
                }

                if (extensionGroup.GetSubArea(entityName) == null)
                {
                    SubArea extensionArea = extensionGroup.CreateOrRetrieveSubArea(entityName);
                    extensionArea.Entity = entityName;
                }
                config.SaveAndPublishToCRM(inCrmConnection);
            }
            catch
            {
                //oh well, couldn't do it
            }
        }

        #endregion public static void EnsureEntityInSitemap([...])

        #endregion Public methods
    }
}

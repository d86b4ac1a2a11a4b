/*
 * Keeps the entity part of a customization XML document in step with a companion solution XML
 * document. It reads each Entity element into two dictionaries, one keyed by lower-cased name and
 * one by object type code, and it adds or removes entity, form, navigation and entity map nodes.
 * Loading is lazy: the dictionaries are filled on first access through Values,
 * ValuesByObjectTypeCode or Items, and loadEntities runs again after an entity is added, skipping
 * codes already loaded. The indexers add a missing entity by writing its XML from server metadata,
 * appending its maps in the solution document and reloading, so reading an indexer can change both
 * documents.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class Entities
    {

        /// <summary>
        /// The Entities element of the customization document, or null when the document has none.
        /// In that case loads give empty dictionaries, and the add methods, which create nodes
        /// through its OwnerDocument, can't be used.
        /// </summary>
        private System.Xml.XmlNode __XmlNode;

        /// <summary>
        /// Entities keyed by the lower-cased text of their Name element. It stays null until the
        /// first load, which is how Values and the indexers tell whether loading has happened.
        /// </summary>
        private Dictionary<string, Entity> entities;

        /// <summary>
        /// The same Entity objects keyed by object type code, filled in the same step as entities.
        /// </summary>
        private Dictionary<int, Entity> entitiesByObjectTypeCode;

        private MsCrmCustomizationsXML mCustomizationXML;

        /// <summary>
        /// Object type codes already turned into Entity objects. It outlives each loadEntities
        /// call, so a reload only picks up nodes whose code is new.
        /// </summary>
        private List<int> existingEntities = new List<int>();

        /// <summary>
        /// Only locates the Entities node; no entity is read until a dictionary is first requested.
        /// </summary>
        internal Entities(MsCrmCustomizationsXML customizationXML)
        {
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Entities constructor");
            }
            this.mCustomizationXML = customizationXML;
            this.__XmlNode = XmlHelper.FindNode("Entities", mCustomizationXML.Document.ChildNodes);
            if (__XmlNode == null)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Entity-Noe nicht gefunden");
                }
            }
        }

        /// <summary>
        /// Removes the entity from the customization XML, from both lookup dictionaries and from
        /// existingEntities, then removes its entries in the solution XML, so a later loadEntities
        /// loads a new node with the same object type code.
        /// </summary>
        public void DeleteEntity(Entity target)
        {
            // The dictionaries must already be loaded, for example via Values or Items, and
            // target._xmlNode must be a child of the Entities node, or RemoveChild throws.
            this.__XmlNode.RemoveChild(target._xmlNode);
            this.entities.Remove(target.Name);
            this.entitiesByObjectTypeCode.Remove(target.ObjectTypeCode);
            this.existingEntities.Remove(target.ObjectTypeCode);
            //delete in solution xml
            XmlDocument solutionXmlDocument = this.CustomizationXML.GetParent().Solution.Document;
            // These entries are looked up in the parent's solution document, not in the
            // customization document.
            XmlNode rootComponentsNode = XmlHelper.FindNode("RootComponents", solutionXmlDocument.ChildNodes);
            if (rootComponentsNode != null)
            {
                // The RootComponent is matched by its type attribute equal to the entity name plus
                // "DisplayName". A wrapped one is removed with its wrapper, a direct child alone.
                XmlNode rootComponent = XmlHelper.FindNodeByNameAndAttribute(
                    "type", target.Name + "DisplayName",
                    "RootComponent", rootComponentsNode.ChildNodes, false);
                if (rootComponent != null)
                {
                    rootComponentsNode.RemoveChild(rootComponent.ParentNode == rootComponentsNode ? rootComponent : rootComponent.ParentNode);
                }
            }
            XmlNode entityMapsNode = XmlHelper.FindNode("EntityMaps", solutionXmlDocument.ChildNodes);
            if (entityMapsNode != null)
            {
                // The EntityMap is matched by a logicalName equal to the entity name.
                XmlNode rootComponent = XmlHelper.FindNodeByNameAndAttribute(
                    "logicalName", target.Name,
                    "EntityMap", entityMapsNode.ChildNodes, false);
                if (rootComponent != null)
                {
                    entityMapsNode.RemoveChild(rootComponent);
                }
            }

        }


        internal MsCrmCustomizationsXML CustomizationXML
        {
            get { return this.mCustomizationXML; }
        }

        /// <summary>
        /// Builds or extends both dictionaries from the Entity children of the Entities node.
        /// Children with another name are skipped, and so is a node whose object type code was
        /// already seen, so calling this again after AddEntity adds just the new node. Any
        /// exception while reading one node is caught, and only that node is left out.
        /// </summary>
        internal void loadEntities()
        {
            System.Xml.XmlNode __entityNode = default(System.Xml.XmlNode);
            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Entities.loadEntities");
            }
            // Existing dictionaries are kept, so a reload appends to them rather than starting
            // over.
            if (this.entities == null)
            {
                this.entities = new Dictionary<string, Entity>();
            }
            if (this.entitiesByObjectTypeCode == null)
            {
                this.entitiesByObjectTypeCode = new Dictionary<int, Entity>();
            }
            if (this.__XmlNode != null)
            {
                if (Debugger.DebuggingIsActive)
                {
                    ManagedConnection.Instance.DebugMsg("Entities in Customization.xml gefunden");
                }
                foreach (System.Xml.XmlNode __entity in this.__XmlNode.ChildNodes)
                {
                    __entityNode = __entity;
                    if (__entityNode.Name != "Entity")
                    {
                        continue;
                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        ManagedConnection.Instance.DebugMsg("Lade Entity");
                    }
                    try
                    {

                        var __xmlNode = XmlHelper.FindNode("Name", __entityNode.ChildNodes);
                        var __xmlNodeObjTypeCode = XmlHelper.FindNode("ObjectTypeCode", __entityNode.ChildNodes);
                        int objTypeCode = -1;
                        // int.TryParse sets the out value to 0 when the text isn't an integer, so
                        // the -1 never survives. A node with code "abc" is stored under 0, and a
                        // second such node is then skipped as a duplicate.
                        int.TryParse(__xmlNodeObjTypeCode.InnerText, out objTypeCode);
                        if (existingEntities.Contains(objTypeCode))
                        {
                            continue;
                        }
                        else
                        {
                            // The code is recorded before the Entity is built, so a node that
                            // throws further on still blocks later nodes with the same code.
                            existingEntities.Add(objTypeCode);
                        }

                        // The name is lower-cased both for the Entity and for the key. A Name of
                        // "Account" is stored under "account", which matches the lower-casing done
                        // by the string indexer.
                        var entity = new Entity(__entityNode, __xmlNode.InnerText.ToLower(), objTypeCode, this);
                        // Dictionary.Add throws on a name already present under another code, and
                        // the catch below then leaves this node out of both dictionaries.
                        this.entities.Add(__xmlNode.InnerText.ToLower(), entity);
                        this.entitiesByObjectTypeCode.Add(objTypeCode, entity);
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Entity: " + __xmlNode.InnerText + " geladen");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            ManagedConnection.Instance.DebugMsg("Ein unerwarteter Fehler ist aufgetreten: " + ex.Message);
                        }
                    }
                }
            }

            if (Debugger.DebuggingIsActive)
            {
                ManagedConnection.Instance.DebugMsg("Entities.loadEntities OK");
            }
        }

        /// <summary>
        /// Loads on first use and returns the live dictionary, so callers that change it change
        /// this object's state.
        /// </summary>
        internal Dictionary<string, Entity> Values
        {
            get
            {
                if (this.entities == null)
                {
                    this.loadEntities();
                }
                return this.entities;
            }
        }

        /// <summary>
        /// Loads on first use and returns the live dictionary keyed by object type code.
        /// </summary>
        internal Dictionary<int, Entity> ValuesByObjectTypeCode
        {
            get
            {
                if (this.entitiesByObjectTypeCode == null)
                {
                    this.loadEntities();
                }
                return this.entitiesByObjectTypeCode;
            }
        }

        /// <summary>
        /// Matches the key as given. Keys are lower-case, so "Account" returns false here even when
        /// the indexer would find "account".
        /// </summary>
        public bool Contains(string inEntity)
        {
            return Values.ContainsKey(inEntity);
        }

        public bool Contains(int entityTypeCode)
        {
            return ValuesByObjectTypeCode.ContainsKey(entityTypeCode);
        }

        /// <summary>
        /// Appends a new Entity element taken from metadata looked up by the lower-cased name. It
        /// holds a Name, with LocalizedName from the user-localized display label and with
        /// OriginalName and text set to the schema name, and an ObjectTypeCode. Neither dictionary
        /// is touched; callers run loadEntities afterwards, as the indexers do. Returns the new
        /// element.
        /// </summary>
        internal System.Xml.XmlNode AddEntity(string entity)
        {
            System.Xml.XmlNode __entityNode = default(System.Xml.XmlNode);
            System.Xml.XmlNode __entityNode1 = this.__XmlNode.OwnerDocument.CreateElement("Entity");
            System.Xml.XmlNode __entityNode2 = this.__XmlNode.OwnerDocument.CreateElement("Name");
            EntityMetadata entityMetadata = MetaData.MetaDataManager.Instance.GetMetaData(ManagedConnection.Instance)[entity.ToLower()];
            {
                XmlAttribute localizedNameAttribute = this.__XmlNode.OwnerDocument.CreateAttribute("LocalizedName");
                // Metadata without a UserLocalizedLabel makes this access throw.
                localizedNameAttribute.Value = entityMetadata.DisplayName.UserLocalizedLabel.Label;
                __entityNode2.Attributes.Append(localizedNameAttribute);
                XmlAttribute originalNameAttribute = this.__XmlNode.OwnerDocument.CreateAttribute("OriginalName");
                originalNameAttribute.Value = entityMetadata.SchemaName;
                __entityNode2.Attributes.Append(originalNameAttribute);
                __entityNode2.InnerText = entityMetadata.SchemaName;
                __entityNode1.AppendChild(__entityNode2);
                XmlNode enttityNode = this.__XmlNode.OwnerDocument.CreateElement("ObjectTypeCode");
                // ObjectTypeCode is nullable in the SDK metadata, so .Value throws when it is
                // unset.
                enttityNode.InnerText = entityMetadata.ObjectTypeCode.Value.ToString();
                __entityNode1.AppendChild(enttityNode);
                this.__XmlNode.AppendChild(__entityNode1);
                __entityNode = __entityNode1;
            }
            return __entityNode;
        }

        /// <summary>
        /// Appends to entityXmlNode an EntityInfo element holding an empty layout skeleton, in this
        /// order: entity; grids with one grid named resultset; sections; bodysection with filters,
        /// relatedEntities and subgrids; and hiddenControls. The elements are created from the
        /// customization document, so entityXmlNode must belong to it or AppendChild throws.
        /// </summary>
        internal void AddEntityAttributes(XmlNode entityXmlNode, string entity)
        {
            System.Xml.XmlNode node = null;
            EntityMetadata entityMetadata = MetaData.MetaDataManager.Instance.GetMetaData(ManagedConnection.Instance)[entity.ToLower()];
            node = this.__XmlNode.OwnerDocument.CreateElement("EntityInfo");
            System.Xml.XmlNode entityInfoChild = null;
            entityInfoChild = this.__XmlNode.OwnerDocument.CreateElement("entity");
            node.AppendChild(entityInfoChild);
            entityInfoChild = this.__XmlNode.OwnerDocument.CreateElement("grids");
            System.Xml.XmlNode bodySectionChild;
            System.Xml.XmlNode gridNode = this.__XmlNode.OwnerDocument.CreateElement("grid");
            XmlAttribute gridNameAttribute = this.__XmlNode.OwnerDocument.CreateAttribute("name");
            gridNameAttribute.Value = "resultset";
            gridNode.Attributes.Append(gridNameAttribute);
            entityInfoChild.AppendChild(gridNode);
            node.AppendChild(entityInfoChild);
            entityInfoChild = this.__XmlNode.OwnerDocument.CreateElement("sections");
            node.AppendChild(entityInfoChild);
            // entityInfoChild is reused here; from this point it is the bodysection element, which
            // receives the three children below.
            entityInfoChild = this.__XmlNode.OwnerDocument.CreateElement("bodysection");
            node.AppendChild(entityInfoChild);
            bodySectionChild = this.__XmlNode.OwnerDocument.CreateElement("filters");
            entityInfoChild.AppendChild(bodySectionChild);
            bodySectionChild = this.__XmlNode.OwnerDocument.CreateElement("relatedEntities");
            entityInfoChild.AppendChild(bodySectionChild);
            bodySectionChild = this.__XmlNode.OwnerDocument.CreateElement("subgrids");
            entityInfoChild.AppendChild(bodySectionChild);
            entityInfoChild = this.__XmlNode.OwnerDocument.CreateElement("hiddenControls");
            node.AppendChild(entityInfoChild);
            entityXmlNode.AppendChild(node);
        }

        /// <summary>
        /// Adds to the solution document what an entity needs: two RootComponent entries under
        /// IconVectorNames and, under EntityMaps, an EntityMapGroup holding an EntityMap and an
        /// AttributeMap. Each part is added only when a matching node is absent, so repeated calls
        /// leave the document unchanged. A missing IconVectorNames or EntityMaps node skips that
        /// part.
        /// </summary>
        internal void AppendEntityMap(string entity)
        {
            XmlAttribute __xmlAttribute;
            EntityMetadata entityMetadata = MetaData.MetaDataManager.Instance.GetMetaData(ManagedConnection.Instance)[entity.ToLower()];
            MsCrmSolutionXML solution = this.CustomizationXML.GetParent().Solution;
            System.Xml.XmlNode rootComponentNode;
            XmlNode entityMapsNode;
            __xmlAttribute = null;
            System.Xml.XmlNode iconNode = XmlHelper.FindNode("IconVectorNames", solution.Document.ChildNodes);

            if (iconNode != null)
            {
                #region Icon
                // This entry is keyed by the schema name in its type attribute. The one below has
                // type DisplayName and does not depend on the entity, so it is written once per
                // document.
                rootComponentNode = XmlHelper.FindNodeByNameAndAttribute("type", entityMetadata.SchemaName, "RootComponent", iconNode.ChildNodes, true);
                if (rootComponentNode == null)
                {
                    rootComponentNode = solution.Document.CreateElement("RootComponent");
                    __xmlAttribute = solution.Document.CreateAttribute("behavior");
                    __xmlAttribute.Value = "2";
                    rootComponentNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("type");
                    __xmlAttribute.Value = entityMetadata.SchemaName;
                    rootComponentNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("key");
                    __xmlAttribute.Value = "DisplayName";
                    rootComponentNode.Attributes.Append(__xmlAttribute);
                    iconNode.AppendChild(rootComponentNode);
                }
                #endregion
                #region Entity
                rootComponentNode = XmlHelper.FindNodeByNameAndAttribute("type", "DisplayName", "RootComponent", iconNode.ChildNodes, true);
                if (rootComponentNode == null)
                {
                    rootComponentNode = solution.Document.CreateElement("RootComponent");
                    __xmlAttribute = solution.Document.CreateAttribute("behavior");
                    __xmlAttribute.Value = "2";
                    rootComponentNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("type");
                    __xmlAttribute.Value = "DisplayName";
                    rootComponentNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("key");
                    __xmlAttribute.Value = "DisplayName";
                    rootComponentNode.Attributes.Append(__xmlAttribute);
                    iconNode.AppendChild(rootComponentNode);
                }
                #endregion
            }

            entityMapsNode = XmlHelper.FindNode("EntityMaps", solution.Document.ChildNodes);
            if (entityMapsNode != null)
            {
                // EntityMap and AttributeMap nodes are gathered together, so new ids are unique
                // across both kinds.
                var getAttributeNodes = XmlHelper.FindNodes("EntityMap", entityMapsNode.ChildNodes, true);
                getAttributeNodes.AddRange(XmlHelper.FindNodes("AttributeMap", entityMapsNode.ChildNodes, true));
                Dictionary<string, string> possibleExistingAttributes = new Dictionary<string, string>();
                // Stays -1 when no id is read, so the first new id is 0.
                int maxAttributeCounter = -1;
                //Existierende Attribute auslesen
                try
                {
                    // For example, nodes with ids 3, 7 and 5 leave maxAttributeCounter at 7. The
                    // two new nodes below then get 8 and 9, unless their logical names are already
                    // mapped. The first node with a given logical name sets its id, and later ones
                    // with that name are ignored.
                    foreach (XmlNode node in getAttributeNodes)
                    {
                        string name = string.Empty;
                        // A node without logicalName leaves name empty, but its id still counts
                        // toward the maximum.
                        try
                        { name = node.Attributes["logicalName"].Value; }
                        catch { /*Nothing to do*/ }
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (!possibleExistingAttributes.ContainsKey(name))
                            {
                                possibleExistingAttributes.Add(name, node.Attributes["id"].Value);
                            }
                        }
                        // A missing or non-numeric id throws here. The outer catch then ends the
                        // scan and keeps the names and the maximum gathered from earlier nodes.
                        string attributeCounter = node.Attributes["id"].Value;
                        if (maxAttributeCounter < int.Parse(attributeCounter))
                        {
                            maxAttributeCounter = int.Parse(attributeCounter);
                        }
                    }
                }
                catch { /*Nothing to do*/ }

                // The presence of an AttributeMap whose logicalName is the schema name plus
                // "DisplayName" decides whether the whole group is added. This keeps repeated
                // calls from adding the group twice.
                if (XmlHelper.FindNodeByNameAndAttribute("logicalName", entityMetadata.SchemaName + "DisplayName", "AttributeMap", entityMapsNode.ChildNodes, true) == null)
                {
                    var mapGroupNode = solution.Document.CreateElement("EntityMapGroup");
                    var EntityMapNode = solution.Document.CreateElement("EntityMap");

                    #region EntityMap
                    // The EntityMap's logical name is the fixed text DisplayName, so once one
                    // exists its id is reused. If the first group's EntityMap has id 4, each later
                    // group's EntityMap gets id 4 as well.
                    __xmlAttribute = solution.Document.CreateAttribute("id");
                    var itemValue = "DisplayName";
                    if (possibleExistingAttributes.ContainsKey(itemValue))
                    {
                        __xmlAttribute.Value = possibleExistingAttributes[itemValue];
                    }
                    else
                    {
                        maxAttributeCounter++;
                        __xmlAttribute.Value = maxAttributeCounter.ToString();
                        possibleExistingAttributes.Add(itemValue, __xmlAttribute.Value);
                    }
                    EntityMapNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("type");
                    __xmlAttribute.Value = "2";
                    EntityMapNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("logicalName");
                    __xmlAttribute.Value = itemValue;
                    EntityMapNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("originalName");
                    __xmlAttribute.Value = "MISSING SOLUTION INFORMATION";
                    EntityMapNode.Attributes.Append(__xmlAttribute);
                    mapGroupNode.AppendChild(EntityMapNode);
                    #endregion

                    #region AttributeMap
                    EntityMapNode = solution.Document.CreateElement("AttributeMap");
                    __xmlAttribute = solution.Document.CreateAttribute("id");
                    // This logical name is specific to the entity; schema name new_project gives
                    // new_projectDisplayName. It is normally new, so it takes the next counter
                    // value.
                    itemValue = entityMetadata.SchemaName + "DisplayName";
                    if (possibleExistingAttributes.ContainsKey(itemValue))
                    {
                        __xmlAttribute.Value = possibleExistingAttributes[itemValue];
                    }
                    else
                    {
                        maxAttributeCounter++;
                        __xmlAttribute.Value = maxAttributeCounter.ToString();
                        possibleExistingAttributes.Add(itemValue, __xmlAttribute.Value);
                    }
                    EntityMapNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("type");
                    __xmlAttribute.Value = "2";
                    EntityMapNode.Attributes.Append(__xmlAttribute);
                    __xmlAttribute = solution.Document.CreateAttribute("logicalName");
                    __xmlAttribute.Value = itemValue;
                    EntityMapNode.Attributes.Append(__xmlAttribute);
                    mapGroupNode.AppendChild(EntityMapNode);
                    #endregion

                    // The group is attached only after both children are built.
                    entityMapsNode.AppendChild(mapGroupNode);
                }
            }

        }

        /// <summary>
        /// Makes sure the entity node has FormXml, then forms with type systemform, then a
        /// systemform for the chosen form, creating each missing level, and returns that systemform
        /// element. When formGuid is null or empty, the form is chosen by a server query; otherwise
        /// the given id is used. isDefault and setTabStops add IsDefault and tabStops children to
        /// its form element when they are absent.
        /// </summary>
        internal XmlNode AppendFormXml(System.Xml.XmlNode entityNode, string entityName, System.Guid? formGuid, bool isDefault, bool setTabStops)
        {
            System.Xml.XmlNode formsNode, formNode;

            formNode = null;
            System.Xml.XmlNode formXmlNode = XmlHelper.FindNode("FormXml", entityNode.ChildNodes);
            formsNode = null;
            // A newly created FormXml can't contain forms yet, so the lookup is done only for an
            // existing one.
            if (formXmlNode == null)
            {
                formXmlNode = this.__XmlNode.OwnerDocument.CreateElement("FormXml");
                entityNode.AppendChild(formXmlNode);
            }
            else
            {
                formsNode = XmlHelper.FindNodeFlat("forms", formXmlNode.ChildNodes);
            }

            if (formsNode == null)
            {
                formsNode = this.__XmlNode.OwnerDocument.CreateElement("forms");
                XmlAttribute formsTypeAttribute = this.__XmlNode.OwnerDocument.CreateAttribute("type");
                formsTypeAttribute.Value = "systemform";
                formsNode.Attributes.Append(formsTypeAttribute);
                formXmlNode.AppendChild(formsNode);
            }

            string formId = null;
            // Guid.Empty is treated like no value, so passing it also triggers the server query.
            if (!formGuid.HasValue || formGuid.Value == Guid.Empty)
            {
                var fetchEntity = new Microsoft.Xrm.Sdk.Query.QueryExpression("systemform");

                // The query filters on the lower-cased entity name and fixed type and activation
                // values, and the first row of the sorted result is used.
                fetchEntity.Criteria.AddCondition("objecttypecode", ConditionOperator.Equal, entityName.ToLower());
                fetchEntity.Criteria.AddCondition("type", ConditionOperator.Equal, 2);

                //mit besten Eigenschaften laden
                //aktiv
                fetchEntity.Criteria.AddCondition("formactivationstate", ConditionOperator.Equal, 1);

                //sortiert nach breite, formtype bzw. Systemform gewinnt
                fetchEntity.AddOrder("formpresentation", OrderType.Descending);
                fetchEntity.AddOrder("type", OrderType.Descending);
                fetchEntity.AddOrder("datetimetapassover", OrderType.Descending);

                var ret = this.CustomizationXML.GetParent().connection.CrmCommunicator.RetrieveMultiple(fetchEntity);

                // When no form matches, the export stops with an exception instead of writing a
                // systemform without an id.
                if (ret.Entities.Count > 0)
                {
                    // Format "B" gives the id in braces with hyphens and lower-case hex. It is the
                    // same text produced when formGuid is supplied, so both paths search alike
                    // below.
                    formId = ((global::CrmDataProvider.CRMWebService.SystemForm)ret[0]).FormId.Value.ToString("B");
                }
                else
                {
                    throw new Exception($"For entity {entityName} no form was found, export aborted.");
                }
            }
            else
            {
                formId = formGuid.Value.ToString("B");
            }
            XmlNode systemFormNode = null;
            // A systemform counts as a match when FindNodeByValue finds formId among its children.
            // The loop stops at the first match and keeps the systemform itself, not the child.
            foreach (XmlNode candidateSystemForm in formsNode.ChildNodes)
            {
                systemFormNode = XmlHelper.FindNodeByValue(formId, candidateSystemForm.ChildNodes);
                if (systemFormNode != null) { systemFormNode = candidateSystemForm; break; }
            }
            // A new systemform gets, in order, formid, a form with showImage="false", and empty
            // IsCustomizable and CanBeDeleted elements.
            if (systemFormNode == null)
            {
                System.Xml.XmlNode systemFormNode2 = this.__XmlNode.OwnerDocument.CreateElement("systemform");
                formsNode.AppendChild(systemFormNode2);
                systemFormNode = systemFormNode2;
                System.Xml.XmlNode formIdNode = this.__XmlNode.OwnerDocument.CreateElement("formid");
                formIdNode.InnerText = formId;
                systemFormNode2.AppendChild(formIdNode);
                
                formNode = this.__XmlNode.OwnerDocument.CreateElement("form");
                XmlAttribute showImageAttribute = this.__XmlNode.OwnerDocument.CreateAttribute("showImage");
                showImageAttribute.Value = "false";
                formNode.Attributes.Append(showImageAttribute);
                systemFormNode2.AppendChild(formNode);
                System.Xml.XmlNode isCustomizableNode = this.__XmlNode.OwnerDocument.CreateElement("IsCustomizable");
                systemFormNode2.AppendChild(isCustomizableNode);
                System.Xml.XmlNode canBeDeletedNode = this.__XmlNode.OwnerDocument.CreateElement("CanBeDeleted");
                systemFormNode2.AppendChild(canBeDeletedNode);
            }
            else
            {
                // For an existing systemform the form element is looked up, and the IsDefault and
                // tabStops checks below work on it.
                formNode = XmlHelper.FindNode("form", systemFormNode.ChildNodes);
            }
            if (isDefault)
            {
                // This check comes first so that repeated calls don't add a second IsDefault.
                if (XmlHelper.FindNodeFlat("IsDefault", formNode.ChildNodes) == null)
                {
                    System.Xml.XmlNode isDefaultNode = this.__XmlNode.OwnerDocument.CreateElement("IsDefault");
                    formNode.AppendChild(isDefaultNode);
                }
            }
            if (setTabStops && XmlHelper.FindNodeFlat("tabStops", formNode.ChildNodes) == null)
            {
                System.Xml.XmlNode tabStopsNode = this.__XmlNode.OwnerDocument.CreateElement("tabStops");
                XmlAttribute tabStopsTypeAttribute = this.__XmlNode.OwnerDocument.CreateAttribute("type");
                tabStopsTypeAttribute.Value = "default";
                tabStopsNode.Attributes.Append(tabStopsTypeAttribute);
                formNode.AppendChild(tabStopsNode);
            }

            return systemFormNode;
        }

        /// <summary>
        /// Finds, or with createIfNotExists appends, the entity's Navigation node (entities="name")
        /// with its rules child and, for a form id, the form holding that objectid and its rules.
        /// Returns the form node, or the Navigation node when no form id is given or, with
        /// returnNavInfoNodeInCaseOfZuneBug, when the form is missing; otherwise null.
        /// </summary>
        internal XmlNode CreateNavigationXML(XmlNode entityNode, string entityName, Guid? formGuid, bool createIfNotExists, bool returnNavInfoNodeInCaseOfZuneBug)
        {
            XmlDocument doc = entityNode.OwnerDocument;
            // Only a Navigation child whose entities attribute is "name" is reused.
            XmlNode navigation = XmlHelper.FindNodeByNameAndAttribute("entities", "name", "Navigation", entityNode.ChildNodes, true);
            if (navigation == null)
            {
                if (!createIfNotExists)
                    return null;
                navigation = doc.CreateElement("Navigation");
                XmlAttribute entities = doc.CreateAttribute("entities");
                entities.Value = "name";
                navigation.Attributes.Append(entities);
                navigation.AppendChild(doc.CreateElement("rules"));
                entityNode.AppendChild(navigation);
            }
            if (!formGuid.HasValue)
                return navigation;

            // Only children named form are checked, so the rules child is passed over. Ids are
            // compared as Guids, so a stored objectid matches with or without braces and in either
            // letter case.
            foreach (XmlNode form in navigation.ChildNodes)
            {
                XmlNode objectId = form.Name == "form" ? XmlHelper.FindNode("objectid", form.ChildNodes) : null;
                if (objectId != null && Guid.TryParse(objectId.InnerText, out Guid id) && id == formGuid.Value)
                    return form;
            }
            if (!createIfNotExists)
                return returnNavInfoNodeInCaseOfZuneBug ? navigation : null;

            XmlNode newForm = doc.CreateElement("form");
            XmlNode newObjectId = doc.CreateElement("objectid");
            // The objectid is stored in the braced "B" form.
            newObjectId.InnerText = formGuid.Value.ToString("B");
            newForm.AppendChild(newObjectId);
            newForm.AppendChild(doc.CreateElement("rules"));
            navigation.AppendChild(newForm);
            return newForm;
        }

        /// <summary>
        /// Returns a copy of the values keyed by object type code, loading them first if needed.
        /// Changing the list doesn't change the dictionaries, but the Entity objects in it are
        /// shared.
        /// </summary>
        public List<Entity> Items
        {
            get
            {
                if (this.entitiesByObjectTypeCode == null)
                {
                    this.loadEntities();
                }

                return new List<Entity>(entitiesByObjectTypeCode.Values);
            }
        }
        /// <summary>
        /// Resets the entity's EntityInfo element: an existing one is removed, and a fresh empty
        /// skeleton from AddEntityAttributes is appended at the end of the entity node. When the
        /// entity has no EntityInfo, nothing is added.
        /// </summary>
        internal void DeleteFormXml(Entity target)
        {
            XmlNode formXmlNode = XmlHelper.FindNode("EntityInfo", target._xmlNode.ChildNodes);
            if (formXmlNode != null)
            {
                target._xmlNode.RemoveChild(formXmlNode);
                // target.Name is the lower-cased name, which is the form AddEntityAttributes uses
                // for its metadata lookup.
                AddEntityAttributes(target._xmlNode, target.Name);
            }
        }
        /// <summary>
        /// Acts only when a RibbonDiffXml child exists. That child is removed, and then
        /// SetRibbonDiffXml is called on the same entity.
        /// </summary>
        internal void DeleteRibbonDiffXml(Entity target)
        {
            XmlNode ribbonDiffXmlNode = XmlHelper.FindNode("RibbonDiffXml", target._xmlNode.ChildNodes);
            if (ribbonDiffXmlNode != null)
            {
                target._xmlNode.RemoveChild(ribbonDiffXmlNode);
                target.SetRibbonDiffXml();
            }
        }

        /// <summary>
        /// Reading a name that isn't loaded yet creates it. AddEntity writes the Entity element,
        /// AppendEntityMap updates the solution document, and loadEntities picks up the new node,
        /// whose lower-cased schema name becomes the key.
        /// </summary>
        public Entity this[string entity]
        {
            get
            {
                if (!this.Values.ContainsKey(entity.ToLower()))
                {
                    AddEntity(entity);
                    AppendEntityMap(entity);
                    loadEntities();
                }
                return this.Values[entity.ToLower()];
            }
            set
            {
                // Replaces only the entry in the name dictionary; the XML and the code dictionary
                // stay as they were.
                this.Values[entity.ToLower()] = value;
            }
        }

        /// <summary>
        /// Works like the name indexer, with the name resolved from the object type code through
        /// metadata. The new node's ObjectTypeCode comes from that same metadata, so the reload
        /// stores it under this code.
        /// </summary>
        public Entity this[int entityTypeCode]
        {
            get
            {
                if (!this.ValuesByObjectTypeCode.ContainsKey(entityTypeCode))
                {
                    string entityName = MetaData.MetaDataManager.Instance.GetMetaData(ManagedConnection.Instance).GetEntityNameByTypeCode(entityTypeCode);
                    AddEntity(entityName);
                    AppendEntityMap(entityName);
                    loadEntities();
                }
                return this.ValuesByObjectTypeCode[entityTypeCode];
            }
            set
            {
                // Changes only the code dictionary, not the name dictionary or the XML.
                this.ValuesByObjectTypeCode[entityTypeCode] = value;
            }
        }

    }
}

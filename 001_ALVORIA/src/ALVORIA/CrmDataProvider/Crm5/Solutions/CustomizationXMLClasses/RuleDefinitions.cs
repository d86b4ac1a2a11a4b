/*
 * Builds ribbon rule elements inside the owner's RibbonDiffXml node, reuses them when they already
 * exist, and returns their ids so buttons can refer to them. The constructor finds or creates the
 * RuleDefinitions element and the containers under it, so every later call can search and append
 * into them. GetDisplayRuleIds and GetEnableRuleIds split a flag combination into single flags.
 * For each flag, GetDisplayRuleID or GetEnableRuleID looks for a rule whose Id is the owner's
 * entity name joined to a suffix, and creates the rule only when none matches. Because the lookup
 * comes first, repeated calls for the same entity and flag return the same id and add no duplicate
 * element.
 */
using System.Collections.Generic;
using System.Xml;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// Every rule-building method reads the nodes found or created in the constructor, so an
    /// instance is usable only after it has been built against an owner whose ribbon diff node
    /// belongs to a document.
    /// </summary>
    public class RuleDefinitions
    {
        /// <summary>
        /// The values are distinct powers of two, so several can be combined with |. NoRestrictions
        /// is 1 rather than 0, and GetDisplayRuleIds treats it as special only when it is the whole
        /// value.
        /// </summary>
        [System.Flags]
        public enum eDisplayRoles
        {
            NoRestrictions = 1,
            DisplayForWebClient = 2,
            DisplayForOutlookClient = 4,
            DisplayOnFormCreate = 8,
            DisplayOnFormUpdate = 16,
            DisplayForWebClientOnly = 32
        }

        /// <summary>
        /// The values are powers of two and combine with |. As with display roles, NoRestrictions
        /// is 1 and short-circuits GetEnableRuleIds only when it is passed alone.
        /// </summary>
        [System.Flags]
        public enum eEnableRoles
        {
            NoRestrictions = 1,
            EnableGridOneSelected = 2,
            EnableGridMultiSelect = 4,
            EnableOnFormCreate = 8,
            EnableOnFormUpdate = 16,
            EnableAsPerUser = 32
        }

        /// <summary>
        /// Supplies the XML document, the ribbon diff node and the ParentEntityName that starts
        /// every rule id.
        /// </summary>
        private RibbonDiffXml m_Owner;
        /// <summary>
        /// The RuleDefinitions element under the ribbon diff node. The containers held in the
        /// fields below are its children.
        /// </summary>
        private System.Xml.XmlNode m_RuleDefinitionNode;
        private System.Xml.XmlNode m_DisplayRulesNode;
        /// <summary>
        /// The container in which GetDisplayRuleID searches for generated display rules and to
        /// which it appends new ones.
        /// </summary>
        private System.Xml.XmlNode m_DisplayRuleNode;
        /// <summary>
        /// The element named EnableRule in which GetEnableRuleID searches for generated rules and
        /// to which it appends new ones.
        /// </summary>
        private System.Xml.XmlNode m_EnableRulesNode;

        internal RibbonDiffXml Owner { get { return m_Owner; } }

        internal System.Xml.XmlNode RuleDefinitionNode { get { return m_RuleDefinitionNode; } }

        internal RuleDefinitions(RibbonDiffXml owner)
        {
            this.m_Owner = owner;
            // Only the direct children of the ribbon diff node are searched. When no
            // RuleDefinitions element is found, one is created from the owning document and
            // appended.
            this.m_RuleDefinitionNode = XmlHelper.FindNodeFlat("RuleDefinitions", m_Owner.ribbonDiffXmlNode().ChildNodes);
            if (this.m_RuleDefinitionNode == null)
            {
                this.m_RuleDefinitionNode = m_Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("RuleDefinitions");
                // AppendChild returns the node it inserted, so the field keeps pointing at the
                // element that now lives in the document.
                this.m_RuleDefinitionNode = m_Owner.ribbonDiffXmlNode().AppendChild(this.m_RuleDefinitionNode);
            }
            // These steps must run after RuleDefinitions is guaranteed, because each container is
            // looked up among its children and appended to it.
            this.m_DisplayRulesNode = XmlHelper.FindNode("DisplayRules", this.m_RuleDefinitionNode.ChildNodes);
            if (this.m_DisplayRulesNode == null)
            {
                this.m_DisplayRulesNode = m_Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRules");
                this.m_RuleDefinitionNode.AppendChild(this.m_DisplayRulesNode);
            }
            // The DisplayRule element is appended directly to RuleDefinitions, beside
            // DisplayRules, and it is this element that receives the generated display rules.
            this.m_DisplayRuleNode = XmlHelper.FindNode("DisplayRule", this.m_RuleDefinitionNode.ChildNodes);
            if (this.m_DisplayRuleNode == null)
            {
                this.m_DisplayRuleNode = m_Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRule");
                this.m_RuleDefinitionNode.AppendChild(this.m_DisplayRuleNode);
            }
            // Enable rules are kept in an element named EnableRule, which is created under
            // RuleDefinitions when it is absent.
            this.m_EnableRulesNode = XmlHelper.FindNode("EnableRule", this.m_RuleDefinitionNode.ChildNodes);
            if (this.m_EnableRulesNode == null)
            {
                this.m_EnableRulesNode = m_Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("EnableRule");
                this.m_RuleDefinitionNode.AppendChild(this.m_EnableRulesNode);
            }
        }

        /// <summary>Generates the 'DisplayRule'. Return value is the DisplayRuleID that is the value to be used in the parent node for reference.</summary>
        internal string GetDisplayRuleID(eDisplayRoles DisplayRole)
        {
            // Delegates with inAllowOutlook set to true and returns whatever the two-argument
            // overload returns for the role.
            return GetDisplayRuleID(DisplayRole, true);
        }

        /// <summary>Generates the 'DisplayRule' for the given role, creating it when it does not exist yet, and returns its id.</summary>
        internal string GetDisplayRuleID(eDisplayRoles DisplayRole, bool inAllowOutlook)
        {
            System.Xml.XmlNode displayRuleNode;
            System.Xml.XmlAttribute tmpAttribute;
            System.Xml.XmlAttribute idAttribute;
            System.Xml.XmlNode newAndRuleNode, newClientTypeWebRule, newClientTypeOutlookRule;
            System.Xml.XmlNode webClientAttribute;
            System.Xml.XmlNode outlookClientAttribute;

            // Roles are compared with ==, so a branch matches only a single flag. A combination
            // such as 2|4, or NoRestrictions, or 0 falls through every branch and the method
            // returns null.
            if (DisplayRole == eDisplayRoles.DisplayForWebClient)
            {
                bool allowOutlook = inAllowOutlook;
                allowOutlook = true; // at present Outlook is always offered as an option
                // For an owner entity named account this gives account_DisplayForWebClient. The
                // suffix comes from the enum's ToString, so renaming an enum member changes the
                // ids of rules that were already written.
                string displayRuleId = "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString();
                if (allowOutlook == false)
                    displayRuleId = "" + this.Owner.ParentEntityName + "f" + DisplayRole.ToString();
                // Only the generated display rules are searched. When a rule with this Id exists
                // it is reused, so repeated calls never add a duplicate.
                displayRuleNode = XmlHelper.FindNodeByAttribute("Id", displayRuleId, this.m_DisplayRuleNode.ChildNodes, true);
                if (displayRuleNode == null)
                {
                    if (allowOutlook == true)
                    {
                        // Builds a DisplayRule with this Id holding an And element, which contains
                        // two CommandClientTypeRule wrappers: the first wraps a
                        // CommandClientTypeRule with Type=Web and the second one with
                        // Type=Outlook. Go by the Type values, not by the variable names that hold
                        // them.
                        displayRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRule");
                        idAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                        idAttribute.Value = displayRuleId;
                        displayRuleNode.Attributes.Append(idAttribute);
                        newAndRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("And");
                        displayRuleNode.AppendChild(newAndRuleNode);
                        newClientTypeWebRule = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CommandClientTypeRule");
                        newAndRuleNode.AppendChild(newClientTypeWebRule);
                        outlookClientAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CommandClientTypeRule");
                        tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Type");
                        tmpAttribute.Value = "Web";
                        outlookClientAttribute.Attributes.Append(tmpAttribute);
                        newClientTypeWebRule.AppendChild(outlookClientAttribute);
                        newClientTypeOutlookRule = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CommandClientTypeRule");
                        newAndRuleNode.AppendChild(newClientTypeOutlookRule);
                        webClientAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CommandClientTypeRule");
                        tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Type");
                        tmpAttribute.Value = "Outlook";
                        webClientAttribute.Attributes.Append(tmpAttribute);
                        newClientTypeOutlookRule.AppendChild(webClientAttribute);
                        // The rule is attached to the DisplayRule container, where the lookup
                        // above finds it on the next call.
                        this.m_DisplayRuleNode.AppendChild(displayRuleNode);
                    }
                    else
                    {
                        displayRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRule");
                        idAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                        idAttribute.Value = displayRuleId;
                        displayRuleNode.Attributes.Append(idAttribute);
                        // web client only, no Outlook rule required
                        outlookClientAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CommandClientTypeRule");
                        tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Type");
                        tmpAttribute.Value = "Web";
                        outlookClientAttribute.Attributes.Append(tmpAttribute);
                        displayRuleNode.AppendChild(outlookClientAttribute);
                        this.m_DisplayRuleNode.AppendChild(displayRuleNode);
                    }
                }
                // Returns the Id of the rule that was found or just created; the caller places
                // this value in the button's rule reference.
                return displayRuleNode.Attributes["Id"].Value;
            }
            else if (DisplayRole == eDisplayRoles.DisplayForOutlookClient)
            {
                // Same find-or-create pattern, keyed as the entity name plus
                // _DisplayForOutlookClient. A new rule holds a single CommandClientTypeRule with
                // Type=Outlook.
                displayRuleNode = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString(), this.m_DisplayRuleNode.ChildNodes, true);
                if (displayRuleNode == null)
                {
                    displayRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRule");
                    idAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    idAttribute.Value = "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString();
                    displayRuleNode.Attributes.Append(idAttribute);
                    outlookClientAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CommandClientTypeRule");
                    tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Type");
                    tmpAttribute.Value = "Outlook";
                    outlookClientAttribute.Attributes.Append(tmpAttribute);
                    displayRuleNode.AppendChild(outlookClientAttribute);
                    this.m_DisplayRuleNode.AppendChild(displayRuleNode);
                }
                return displayRuleNode.Attributes["Id"].Value;
            }
            else if (DisplayRole == eDisplayRoles.DisplayForWebClientOnly)
            {
                // Keyed as the entity name plus _DisplayForWebClientOnly, so it never collides
                // with the DisplayForWebClient rule even though both target the web client. It
                // holds a single CommandClientTypeRule with Type=Web and no And wrapper.
                displayRuleNode = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString(), this.m_DisplayRuleNode.ChildNodes, true);
                if (displayRuleNode == null)
                {
                    displayRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRule");
                    idAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    idAttribute.Value = "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString();
                    displayRuleNode.Attributes.Append(idAttribute);
                    outlookClientAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CommandClientTypeRule");
                    tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Type");
                    tmpAttribute.Value = "Web";
                    outlookClientAttribute.Attributes.Append(tmpAttribute);
                    displayRuleNode.AppendChild(outlookClientAttribute);
                    this.m_DisplayRuleNode.AppendChild(displayRuleNode);
                }
                return displayRuleNode.Attributes["Id"].Value;
            }
            else if (DisplayRole == eDisplayRoles.DisplayOnFormCreate)
            {
                displayRuleNode = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString(), this.m_DisplayRuleNode.ChildNodes, true);
                if (displayRuleNode == null)
                {
                    displayRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRule");
                    idAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    idAttribute.Value = "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString();
                    displayRuleNode.Attributes.Append(idAttribute);
                    // A FormStateRule with State=Create and Inverted=false, which matches the
                    // create form state. The variable reuses the name newAndRuleNode, but no And
                    // element is built in this branch.
                    newAndRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("FormStateRule");
                    tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("State");
                    tmpAttribute.Value = "Create";
                    newAndRuleNode.Attributes.Append(tmpAttribute);
                    tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Inverted");
                    tmpAttribute.Value = "false";
                    newAndRuleNode.Attributes.Append(tmpAttribute);
                    displayRuleNode.AppendChild(newAndRuleNode);
                    this.m_DisplayRuleNode.AppendChild(displayRuleNode);
                }
                return displayRuleNode.Attributes["Id"].Value;
            }
            else if (DisplayRole == eDisplayRoles.DisplayOnFormUpdate)
            {
                displayRuleNode = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString(), this.m_DisplayRuleNode.ChildNodes, true);
                if (displayRuleNode == null)
                {
                    displayRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("DisplayRule");
                    idAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    idAttribute.Value = "" + this.Owner.ParentEntityName + "_" + DisplayRole.ToString();
                    displayRuleNode.Attributes.Append(idAttribute);
                    // This uses the same State=Create as the create branch but sets Inverted=true,
                    // so the rule matches every form state other than Create. The Inverted value
                    // is the only difference between the two rules.
                    newAndRuleNode = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("FormStateRule");
                    tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("State");
                    tmpAttribute.Value = "Create";
                    newAndRuleNode.Attributes.Append(tmpAttribute);
                    tmpAttribute = this.Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Inverted");
                    tmpAttribute.Value = "true";
                    newAndRuleNode.Attributes.Append(tmpAttribute);
                    displayRuleNode.AppendChild(newAndRuleNode);
                    this.m_DisplayRuleNode.AppendChild(displayRuleNode);
                }
                return displayRuleNode.Attributes["Id"].Value;
            }
            // Reached for NoRestrictions, for 0 and for any combination of flags.
            // GetDisplayRuleIds splits combinations into single flags before calling this method.
            return null;
        }

        /// <summary>Generates the 'Enable Rule Node. and Returns the Enable Rule ID that needs to be appended to the Parent Node as a reference.</summary>
        /// <param name="EnableRole">The overall required behavior for button.</param>
        /// <returns>Returns the ruleID of the newly Applied rule.</returns>
        internal string GetEnableRuleID(eEnableRoles EnableRole)
        {
            // Unlike the other branches, the Id suffix is the connection's current Product rather
            // than the role name. Each product therefore gets its own rule, and the lookup uses
            // that same key.
            if (EnableRole == eEnableRoles.EnableAsPerUser)
            {
                System.Xml.XmlNode Generater = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + ManagedConnection.Instance.Product.ToString(), this.m_EnableRulesNode.ChildNodes, true);
                if (Generater == null)
                {
                    Generater = Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CrmClientTypeRule");
                    var newId = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    // Built from the same ParentEntityName and Product as the lookup key above, so
                    // a later call finds this node.
                    newId.Value = "" + Owner.ParentEntityName + "_" + ManagedConnection.Instance.Product;
                    Generater.Attributes.Append(newId);
                    // The child OtherClientProductTypeRule carries a fixed InternalName, a Value
                    // naming the product, Undefined=true and Inverted=false.
                    var otherProd = Generater.OwnerDocument.CreateElement("OtherClientProductTypeRule");
                    var otherProdId = Generater.OwnerDocument.CreateAttribute("InternalName");
                    otherProdId.Value = "Mscrm.OtherClientProductTypeRule";
                    otherProd.Attributes.Append(otherProdId);
                    var otherProdStName = Generater.OwnerDocument.CreateAttribute("Value");
                    // The cast makes ToString write the eProductAbbreviation member name followed
                    // by ProductInstalled. A value with no named member would be written as its
                    // number.
                    otherProdStName.Value = "" + ((eProductAbbreviation)ManagedConnection.Instance.Product).ToString() + "ProductInstalled";
                    otherProd.Attributes.Append(otherProdStName);
                    var otherProdUndef = Generater.OwnerDocument.CreateAttribute("Undefined");
                    otherProdUndef.Value = "true";
                    otherProd.Attributes.Append(otherProdUndef);
                    var otherProdInv = Generater.OwnerDocument.CreateAttribute("Inverted");
                    otherProdInv.Value = "false";
                    otherProd.Attributes.Append(otherProdInv);
                    Generater.AppendChild(otherProd);
                    // Appended to the EnableRule container, where the lookup above finds it on the
                    // next call.
                    m_EnableRulesNode.AppendChild(Generater);
                }
                // Returns the product-based Id, which the caller places in the button's enable
                // rule reference.
                return Generater.Attributes["Id"].Value;
            }
            else if (EnableRole == eEnableRoles.EnableGridOneSelected)
            {
                // Keyed by entity name and role, for example account_EnableGridOneSelected. A new
                // rule is a CrmClientTypeRule element holding a single CheckPermissionRule.
                System.Xml.XmlNode Generater = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + EnableRole.ToString(), this.m_EnableRulesNode.ChildNodes, true);
                if (Generater == null)
                {
                    Generater = Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CrmClientTypeRule");
                    var newId = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    newId.Value = "" + Owner.ParentEntityName + "_" + EnableRole.ToString();
                    Generater.Attributes.Append(newId);
                    // The permission check applies to the selected entity with PrivilegeType=Write
                    // and Default=Write. The Default attribute is the only difference from the
                    // multi-select rule.
                    var om = Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CheckPermissionRule");
                    var om1 = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("AppliesTo");
                    om1.Value = "SelectedEntity";
                    om.Attributes.Append(om1);
                    var om2 = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Default");
                    om2.Value = "Write";
                    om.Attributes.Append(om2);
                    var om3 = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("PrivilegeType");
                    om3.Value = "Write";
                    om.Attributes.Append(om3);
                    Generater.AppendChild(om);
                    m_EnableRulesNode.AppendChild(Generater);
                }
                return Generater.Attributes["Id"].Value;
            }
            else if (EnableRole == eEnableRoles.EnableGridMultiSelect)
            {
                System.Xml.XmlNode Generater = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + EnableRole.ToString(), this.m_EnableRulesNode.ChildNodes, true);
                if (Generater == null)
                {
                    Generater = Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CrmClientTypeRule");
                    var newId = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    newId.Value = "" + Owner.ParentEntityName + "_" + EnableRole.ToString();
                    Generater.Attributes.Append(newId);
                    // Builds the same CheckPermissionRule as the one-selected case, on the
                    // selected entity with PrivilegeType=Write, but without a Default attribute.
                    var m = Generater.OwnerDocument.CreateElement("CheckPermissionRule");
                    var m1 = Generater.OwnerDocument.CreateAttribute("AppliesTo");
                    m1.Value = "SelectedEntity";
                    m.Attributes.Append(m1);
                    var m2 = Generater.OwnerDocument.CreateAttribute("PrivilegeType");
                    m2.Value = "Write";
                    m.Attributes.Append(m2);
                    Generater.AppendChild(m);
                    m_EnableRulesNode.AppendChild(Generater);
                }
                return Generater.Attributes["Id"].Value;
            }
            else if (EnableRole == eEnableRoles.EnableOnFormCreate)
            {
                System.Xml.XmlNode Generater = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + EnableRole.ToString(), this.m_EnableRulesNode.ChildNodes, true);
                if (Generater == null)
                {
                    Generater = Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CrmClientTypeRule");
                    var newId = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    newId.Value = "" + Owner.ParentEntityName + "_" + EnableRole.ToString();
                    Generater.Attributes.Append(newId);
                    // Mirrors the DisplayOnFormCreate rule with a FormStateRule of State=Create
                    // and Inverted=false. Because the Id suffix differs and the containers differ,
                    // the display rule and the enable rule are separate nodes.
                    var o = Generater.OwnerDocument.CreateElement("FormStateRule");
                    var o1 = Generater.OwnerDocument.CreateAttribute("State");
                    o1.Value = "Create";
                    o.Attributes.Append(o1);
                    var o2 = Generater.OwnerDocument.CreateAttribute("Inverted");
                    o2.Value = "false";
                    o.Attributes.Append(o2);
                    Generater.AppendChild(o);
                    m_EnableRulesNode.AppendChild(Generater);
                }
                return Generater.Attributes["Id"].Value;
            }
            else if (EnableRole == eEnableRoles.EnableOnFormUpdate)
            {
                System.Xml.XmlNode Generater = XmlHelper.FindNodeByAttribute("Id", "" + this.Owner.ParentEntityName + "_" + EnableRole.ToString(), this.m_EnableRulesNode.ChildNodes, true);
                if (Generater == null)
                {
                    Generater = Owner.ribbonDiffXmlNode().OwnerDocument.CreateElement("CrmClientTypeRule");
                    var newId = Owner.ribbonDiffXmlNode().OwnerDocument.CreateAttribute("Id");
                    newId.Value = "" + Owner.ParentEntityName + "_" + EnableRole.ToString();
                    Generater.Attributes.Append(newId);
                    // Inverted=true on State=Create, so this rule enables the button in any form
                    // state other than Create.
                    var a = Generater.OwnerDocument.CreateElement("FormStateRule");
                    var a1 = Generater.OwnerDocument.CreateAttribute("State");
                    a1.Value = "Create";
                    a.Attributes.Append(a1);
                    var a2 = Generater.OwnerDocument.CreateAttribute("Inverted");
                    a2.Value = "true";
                    a.Attributes.Append(a2);
                    Generater.AppendChild(a);
                    m_EnableRulesNode.AppendChild(Generater);
                }
                return Generater.Attributes["Id"].Value;
            }
            // NoRestrictions, 0 and any combination of flags return null. GetEnableRuleIds splits
            // combinations into single flags first.
            return null;
        }

        /// <summary> Computes the names of the Rules for Display. Which is used in RibbonDiffXml.Button.ActualRules.</summary>
        public List<string> GetDisplayRuleIds(eDisplayRoles roles)
        {
            // Delegates with inAllowOutlook set to true.
            return GetDisplayRuleIds(roles, true);
        }

        /// <summary> Computes the names of the Rules for Display. Which is used in RibbonDiffXml.Button.ActualRules.</summary>
        public List<string> GetDisplayRuleIds(eDisplayRoles roles, bool inAllowOutlook)
        {
            List<string> result = new List<string>();
            // Only an exact NoRestrictions value returns early. A value of 3
            // (NoRestrictions|DisplayForWebClient) still adds the web rule, and 0 yields an empty
            // list because none of the flag tests below passes.
            if (roles == eDisplayRoles.NoRestrictions)
            {
                return result;
            }
            // Each set flag is passed alone to GetDisplayRuleID, which creates any missing rule as
            // a side effect. Ids are added in a fixed order: Outlook, web, form create, form
            // update, web only. For example, roles 18 (2|16) for entity account yield
            // account_DisplayForWebClient and then account_DisplayOnFormUpdate.
            if ((roles & eDisplayRoles.DisplayForOutlookClient) == eDisplayRoles.DisplayForOutlookClient)
            {
                result.Add(GetDisplayRuleID(eDisplayRoles.DisplayForOutlookClient, inAllowOutlook));
            }
            if ((roles & eDisplayRoles.DisplayForWebClient) == eDisplayRoles.DisplayForWebClient)
            {
                result.Add(GetDisplayRuleID(eDisplayRoles.DisplayForWebClient, inAllowOutlook));
            }
            if ((roles & eDisplayRoles.DisplayOnFormCreate) == eDisplayRoles.DisplayOnFormCreate)
            {
                result.Add(GetDisplayRuleID(eDisplayRoles.DisplayOnFormCreate, inAllowOutlook));
            }
            if ((roles & eDisplayRoles.DisplayOnFormUpdate) == eDisplayRoles.DisplayOnFormUpdate)
            {
                result.Add(GetDisplayRuleID(eDisplayRoles.DisplayOnFormUpdate, inAllowOutlook));
            }
            if ((roles & eDisplayRoles.DisplayForWebClientOnly) == eDisplayRoles.DisplayForWebClientOnly)
            {
                // Passes false rather than inAllowOutlook. The DisplayForWebClientOnly branch does
                // not read that argument, so the id is the same either way.
                result.Add(GetDisplayRuleID(eDisplayRoles.DisplayForWebClientOnly, false));
            }
            // Holds one id per recognised flag. Since each lookup reuses existing nodes, a second
            // call with the same roles returns the same ids and adds no XML.
            return result;
        }

        /// <summary> Computes the names of the Rules for Enabling. Which is used in RibbonDiffXml.Button.ActualRules.</summary>
        public List<string> GetEnableRuleIds(eEnableRoles roles)
        {
            List<string> result = new List<string>();
            // Only an exact NoRestrictions value returns early. Passing 0 also yields an empty
            // list, because none of the flag tests passes.
            if (roles == eEnableRoles.NoRestrictions)
            {
                return result;
            }
            // Ids are added in this order, not in enum order: multi-select, one selected, form
            // create, form update, then the product rule. For example, roles 6 (2|4) return the
            // EnableGridMultiSelect id first and then the EnableGridOneSelected id.
            if ((roles & eEnableRoles.EnableGridMultiSelect) == eEnableRoles.EnableGridMultiSelect)
            {
                result.Add(GetEnableRuleID(eEnableRoles.EnableGridMultiSelect));
            }
            if ((roles & eEnableRoles.EnableGridOneSelected) == eEnableRoles.EnableGridOneSelected)
            {
                result.Add(GetEnableRuleID(eEnableRoles.EnableGridOneSelected));
            }
            if ((roles & eEnableRoles.EnableOnFormCreate) == eEnableRoles.EnableOnFormCreate)
            {
                result.Add(GetEnableRuleID(eEnableRoles.EnableOnFormCreate));
            }
            if ((roles & eEnableRoles.EnableOnFormUpdate) == eEnableRoles.EnableOnFormUpdate)
            {
                result.Add(GetEnableRuleID(eEnableRoles.EnableOnFormUpdate));
            }
            // EnableAsPerUser adds an id that depends on ManagedConnection.Instance.Product at
            // call time, so the same roles can give different ids under different products.
            if ((roles & eEnableRoles.EnableAsPerUser) == eEnableRoles.EnableAsPerUser)
            {
                result.Add(GetEnableRuleID(eEnableRoles.EnableAsPerUser));
            }
            return result;
        }
    }
}

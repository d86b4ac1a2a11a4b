/*
 * Exposes one XML element of a customization document as typed properties, reading and writing its
 * attributes in place so changes land directly in the owning XmlDocument. Each getter falls back
 * to a default (empty string, Guid.Empty or false) when the attribute is absent or its value fails
 * to parse. Each setter creates and appends the attribute when it is missing. The parent
 * collection passed to the constructor is kept so callers can reach back through GetHandlers.
 */
using System;
using System.Xml;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class Handler
    {
        private XmlNode node;
        private Handlers handlers;
        /// <summary>
        /// Stores references only, so edits through the properties change the shared document; a
        /// debug message is logged first when debugging is active.
        /// </summary>
        internal Handler(XmlNode node, Handlers handlers) { if (Debugger.DebuggingIsActive) ManagedConnection.Instance.DebugMsg(ResourceLookup.ars(-1282728260)); this.node = node; this.handlers = handlers; }
        internal Handlers GetHandlers() { return handlers; }
        internal XmlNode GetNode() { return node; }
        public string FunctionName
        {
            // A missing attribute makes the indexer return null and the .Value access throw; the
            // empty catch turns that into string.Empty.
            get { try { return node.Attributes[ResourceLookup.ars(-1282731308)].Value; } catch {} return string.Empty; }
            // The new attribute is created from node.OwnerDocument so it belongs to the same
            // document before being appended, then the value is assigned.
            set { XmlAttribute attribute = null; try { attribute = node.Attributes[ResourceLookup.ars(-1282731308)]; } catch {} if (attribute == null) { attribute = node.OwnerDocument.CreateAttribute(ResourceLookup.ars(-1282731308)); node.Attributes.Append(attribute); }; attribute.Value = value; }
        }
        public string LibraryName
        {
            get { try { return node.Attributes[ResourceLookup.ars(-1282731349)].Value; } catch {} return string.Empty; }
            set { XmlAttribute attribute = null; try { attribute = node.Attributes[ResourceLookup.ars(-1282731349)]; } catch {} if (attribute == null) { attribute = node.OwnerDocument.CreateAttribute(ResourceLookup.ars(-1282731349)); node.Attributes.Append(attribute); }; attribute.Value = value; }
        }
        public string Parameters
        {
            get { try { return node.Attributes[ResourceLookup.ars(-1282450084)].Value; } catch {} return string.Empty; }
            set { XmlAttribute attribute = null; try { attribute = node.Attributes[ResourceLookup.ars(-1282450084)]; } catch {} if (attribute == null) { attribute = node.OwnerDocument.CreateAttribute(ResourceLookup.ars(-1282450084)); node.Attributes.Append(attribute); }; attribute.Value = value; }
        }
        public Guid HandlerUniqueId
        {
            // A value that is not valid Guid text also yields Guid.Empty, so Empty can mean
            // missing or malformed.
            get { try { return new Guid(node.Attributes[ResourceLookup.ars(-1282731335)].Value); } catch {} return Guid.Empty; }
            set { XmlAttribute attribute = null; try { attribute = node.Attributes[ResourceLookup.ars(-1282731335)]; } catch {} if (attribute == null) { attribute = node.OwnerDocument.CreateAttribute(ResourceLookup.ars(-1282731335)); node.Attributes.Append(attribute); }; attribute.Value = value.ToString(); }
        }
        public bool Enabled
        {
            // bool.Parse accepts "true" or "false" in any case; anything else, or a missing
            // attribute, gives false.
            get { try { return bool.Parse(node.Attributes[ResourceLookup.ars(-1282731373)].Value); } catch {} return false; }
            // Written in lower case, e.g. true is stored as "true" rather than "True".
            set { XmlAttribute attribute = null; try { attribute = node.Attributes[ResourceLookup.ars(-1282731373)]; } catch {} if (attribute == null) { attribute = node.OwnerDocument.CreateAttribute(ResourceLookup.ars(-1282731373)); node.Attributes.Append(attribute); }; attribute.Value = value.ToString().ToLower(); }
        }
        public bool PassExecutionContext
        {
            get { try { return bool.Parse(node.Attributes[ResourceLookup.ars(-1282731363)].Value); } catch {} return false; }
            // Same lower-case write as Enabled, which the getter's bool.Parse reads back
            // unchanged.
            set { XmlAttribute attribute = null; try { attribute = node.Attributes[ResourceLookup.ars(-1282731363)]; } catch {} if (attribute == null) { attribute = node.OwnerDocument.CreateAttribute(ResourceLookup.ars(-1282731363)); node.Attributes.Append(attribute); }; attribute.Value = value.ToString().ToLower(); }
        }
    }
}

/*
 * Wraps one event element and exposes its "name", "application" and "active" attributes and its
 * "Handlers" child as properties that read and write the XML directly. Getters fall back to an
 * empty string or false when an attribute is missing or cannot be read, and setters create the
 * attribute on first write. RemoveHandlers hands the whole event to the parent Events collection
 * for removal.
 */
using System;
using System.Linq;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    public class Event
    {
        XmlNode _node;
        Events _parent;
        internal Event(XmlNode xmlNode, Events parent)
        {
            if (PerfectCoding.Debugger.DebuggingIsActive)
                (ManagedConnection.Instance).DebugMsg($"CustomizationXMLClasses::Event::Ctor");

            this._node = xmlNode;
            this._parent = parent;
        }
        internal Events Parent
        {
            get { return this._parent; }
        }
        internal XmlNode _xmlNode
        {
            get { return this._node; }
        }

        public string Name
        {
            // Any exception from the lookup, including a missing attribute, yields string.Empty,
            // so an absent name and an empty one read the same.
            get
            {
                try
                {
                    return this._node.Attributes["name"].Value;
                }
                catch
                {
                    return string.Empty;
                }

            }
            // Reuses the existing "name" attribute when found, otherwise creates one in the node's
            // document and appends it, then sets the value.
            set
            {
                XmlAttribute attribute = null;
                try
                {
                    attribute = this._node.Attributes["name"];
                }
                catch
                {
                }

                if (attribute == null)
                {
                    attribute = this._node.OwnerDocument.CreateAttribute("name");
                    this._node.Attributes.Append(attribute);
                }
                attribute.Value = value;
            }
        }

        public bool Application
        {
            // Parsed with bool.Parse, which accepts "true" or "false" in any letter case; other
            // text or a missing attribute reads as false.
            get
            {
                try
                {
                    return bool.Parse(this._node.Attributes["application"].Value);
                }
                catch
                {
                    return false;
                }

            }
            // Writes lowercase "true" or "false", creating the attribute on first write.
            set
            {
                XmlAttribute attribute = null;
                try
                {
                    attribute = this._node.Attributes["application"];
                }
                catch
                {
                }

                if (attribute == null)
                {
                    attribute = this._node.OwnerDocument.CreateAttribute("application");
                    this._node.Attributes.Append(attribute);
                }
                attribute.Value = value.ToString().ToLower();
            }
        }

        public bool Active
        {
            // Same parsing as Application: anything other than a case-insensitive "true" or
            // "false", or no attribute, reads as false.
            get
            {
                try
                {
                    return bool.Parse(this._node.Attributes["active"].Value);
                }
                catch
                {
                    return false;
                }

            }
            // Writes lowercase "true" or "false", creating the attribute on first write.
            set
            {
                XmlAttribute attribute = null;
                try
                {
                    attribute = this._node.Attributes["active"];
                }
                catch
                {
                }

                if (attribute == null)
                {
                    attribute = this._node.OwnerDocument.CreateAttribute("active");
                    this._node.Attributes.Append(attribute);
                }
                attribute.Value = value.ToString().ToLower();
            }
        }

        public Handlers Handlers
        {
            // Wraps the "Handlers" child, creating it with action="append" when missing. The
            // attribute comes from the parent's EventsNode document and the element from this
            // node's document, so both must be the same document for the attribute to be appended.
            get
            {
                XmlNode handlers = Helper.XmlHelper.FindNode("Handlers", this._node.ChildNodes);
                if (handlers == null)
                {
                    handlers = this._node.OwnerDocument.CreateElement("Handlers");
                    XmlAttribute action = this._parent.EventsNode.OwnerDocument.CreateAttribute("action");
                    action.Value = "append";
                    handlers.Attributes.Append(action);
                    this._node.AppendChild(handlers);
                }

                return new Handlers(handlers, this);
            }
        }

        /// <summary>
        /// Removes the whole event through Parent.RemoveEvent, not only its Handlers child.
        /// </summary>
        public void RemoveHandlers()
        {
            this.Parent.RemoveEvent(this);
        }
    }
}

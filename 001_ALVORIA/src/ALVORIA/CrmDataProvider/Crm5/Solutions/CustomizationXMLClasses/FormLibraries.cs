using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions.CustomizationXMLClasses
{
    /// <summary>
    /// Wraps a formlibraries element of an Entity or an EntityForm: one Library per child.
    /// </summary>
    public class FormLibraries
    {
        private readonly XmlNode librariesNode;
        private readonly object owner;

        internal FormLibraries(XmlNode node, object inOwner)
        {
            librariesNode = node;
            owner = inOwner;
        }

        internal object Owner { get { return owner; } }

        internal XmlNode LibrariesNode { get { return librariesNode; } }

        public List<Library> Libraries
        {
            get
            {
                List<Library> list = new List<Library>();
                foreach (XmlNode node in librariesNode.ChildNodes)
                    if (node.NodeType == XmlNodeType.Element)
                        list.Add(new Library(node, this));
                return list;
            }
        }
    }

    /// <summary>The form libraries of an owner of type T.</summary>
    public class FormLibrariesTyped<T> : FormLibraries
    {
        internal FormLibrariesTyped(XmlNode node, T inOwner) : base(node, inOwner) { }
    }

    /// <summary>The events of an owner of type T.</summary>
    public class EventsTyped<T> : Events
    {
        internal EventsTyped(XmlNode node, T inOwner) : base(node, inOwner) { }
    }
}

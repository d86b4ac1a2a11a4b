/*
 * Adapts a LINQ to XML element to the tree node interfaces, reading and changing the XElement held
 * by the base wrapper. Children exposes only the element's attributes, each wrapped in an
 * attribute wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

internal sealed partial class XmlNodeWrapper : XContainerWrapper, INodeCursor, ITreeNode
{
    private XElement Element()
    {
        return (XElement)((XObjectNode)this).GetWrappedObject();
    }

    public void Apply(ITreeNode node)
    {
        // The node must be an XObjectNode, or the cast throws; its wrapped object is appended as
        // the element's last child.
        XObjectNode wrapper = (XObjectNode)node;
        Element().Add(wrapper.GetWrappedObject());
    }

    public override IList<ITreeNode> Children()
    {
        IEnumerable<XAttribute> attributes = Element().Attributes();
        Func<XAttribute, XmlAttributeWrapper> converter = AttributeCache.attributeConverter;
        if (converter == null)
        {
            converter = new Func<XAttribute, XmlAttributeWrapper>(AttributeCache.Instance.bpf);
            AttributeCache.attributeConverter = converter;
        }
        return Enumerable.ToList<ITreeNode>(Enumerable.Cast<ITreeNode>((System.Collections.IEnumerable)Enumerable.Select<XAttribute, XmlAttributeWrapper>(attributes, converter)));
    }

    public override string GetValue()
    {
        // Returns the concatenated text of all descendant text nodes; SetValue replaces all child
        // nodes with a single text node.
        return Element().Value;
    }

    public override void SetValue(string value)
    {
        Element().Value = value;
    }

    public override string GetLocalName()
    {
        return Element().Name.LocalName;
    }

    public override string GetPath()
    {
        // Returns the namespace URI of the element's name, or an empty string when it has none.
        return Element().Name.NamespaceName;
    }

    public string Apply(string namespaceName)
    {
        // Returns the prefix declared in scope for that namespace, or null when none is declared.
        return Element().GetPrefixOfNamespace((XNamespace)namespaceName);
    }

    [Serializable]
    private sealed partial class AttributeCache
    {
        public static readonly AttributeCache Instance = new AttributeCache();
        public static Func<XAttribute, XmlAttributeWrapper> attributeConverter;
    }
}

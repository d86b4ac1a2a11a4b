/*
 * Base adapter that exposes an XObject through ITreeNode with defaults. The node type comes from
 * the wrapped object; name, value, attributes, parent and path are null. Children are an empty
 * list, and SetValue and AppendChild throw InvalidOperationException. Subclasses such as
 * ProcessingInstructionNode override what their XObject kind supports.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

internal class XObjectNode : ITreeNode
{
    #region Fields

    private readonly XObject xObject;

    #endregion Fields

    #region Constructors

    public XObjectNode(XObject xObject)
    {
        this.xObject = xObject;
    }

    #endregion Constructors

    #region Properties

    public object GetWrappedObject()
    {
        return xObject;
    }

    public virtual XmlNodeType GetNodeType()
    {
        return xObject.NodeType;
    }

    public virtual string GetLocalName()
    {
        return null;
    }

    public virtual IList<ITreeNode> GetChildNodes()
    {
        // A new empty list is built on every call, so adding to it never changes the node.
        return new List<ITreeNode>();
    }

    public virtual IList<ITreeNode> GetAttributes()
    {
        return null;
    }

    public virtual ITreeNode GetParentNode()
    {
        return null;
    }

    public virtual string GetValue() { return null; }

    public virtual void SetValue(string value)
    {
        throw new InvalidOperationException();
    }

    public virtual ITreeNode AppendChild(ITreeNode value)
    {
        throw new InvalidOperationException();
    }

    public virtual string GetPath() { return null; }

    #endregion Properties
}

/*
 * Wraps an XDeclaration as a tree node whose node type is XmlDeclaration. The display getters
 * expose the declaration's version, encoding and standalone values.
 */
using System;
using System.Xml;
using System.Xml.Linq;

internal sealed class XmlDeclarationNode2 : XObjectNode, IDisplayItem, ITreeNode
{
	private XDeclaration declaration;

	public XmlDeclarationNode2(XDeclaration declaration) : base(null)
	{
		this.SetDeclaration(declaration);
	}

	internal XDeclaration GetDeclaration()
	{
		return this.declaration;
	}

	private void SetDeclaration(XDeclaration value)
	{
		this.declaration = value;
	}

	public override XmlNodeType GetNodeType()
	{
		return XmlNodeType.XmlDeclaration;
	}

	public string Title()
	{
		// Reads go straight to the wrapped declaration, so a null declaration passed to the
		// constructor makes these getters throw.
		return this.GetDeclaration().Version;
	}

	public string Subtitle()
	{
		return this.GetDeclaration().Encoding;
	}

	public void Title(string value)
	{
		this.GetDeclaration().Encoding = value;
	}

	public string Summary()
	{
		return this.GetDeclaration().Standalone;
	}

	public void Subtitle(string value)
	{
		this.GetDeclaration().Standalone = value;
	}
}

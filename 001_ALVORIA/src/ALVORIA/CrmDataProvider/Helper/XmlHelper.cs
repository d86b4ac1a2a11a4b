using Microsoft.Xrm.Sdk.Metadata;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace ALVORIA.CrmDataProvider.Helper
{
    /// <summary>
    /// Helperclass for XML readings/manipulations
    /// 
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// Find nodes by checking the values of its inner text
        /// </summary>
        /// <param name="nodeValue">The value which should exists in node right now</param>
        /// <param name="nodes">List of nodes</param>
        /// <param name="inCaseSensitive">Case sensitive check of the inner text values</param>
        /// <returns>Null if no node was found or not-null when found</returns>
        public static XmlNode FindNodeByValue(string nodeValue, XmlNodeList nodes, bool inCaseSensitive = true)
        {
            // Nodes are tested in document order, and the first match wins; an empty list gives
            // null.
            foreach (XmlNode node in nodes)
            {
                string val1 = null;
                string val2 = nodeValue;
                try
                {
                    // InnerXml keeps markup, so a value matches only when it also has the same
                    // child elements and escaping; InnerText is the fallback if InnerXml throws.
                    val1 = node.InnerXml;
                }
                catch
                {
                    val1 = node.InnerText;
                }
                // With inCaseSensitive false both sides are lowered, so "ABC" equals "abc"; null
                // values are left null and match only each other.
                if (!inCaseSensitive)
                {
                    if (val1 != null)
                        val1 = val1.ToLower();
                    if (val2 != null)
                        val2 = val2.ToLower();
                }
                if (val1 == val2)
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Find nodes by checking the values of its inner text
        /// </summary>
        /// <param name="nodeValue">The value which should exists in node right now</param>
        /// <param name="nodes">List of nodes</param>
        /// <returns>Null if no node was found or not-null when found</returns>
        public static XmlNode FindNodeByValue(string nodeValue, XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
            {
                // Exact, case-sensitive comparison of InnerXml, so surrounding whitespace or an
                // escaped character makes it fail.
                if (node.InnerXml == nodeValue)
                    return node;
            }

            return null;
        }

        /// <summary>
        /// Find in node tree a node with nodeName
        /// </summary>
        /// <param name="nodeName">Node name</param>
        /// <param name="nodes">List of nodes (NodeList)</param>
        /// <returns>Null if no node was found or not-null when found</returns>
        public static XmlNode FindNode(string nodeName, XmlNodeList nodes)
        {
            XmlNode xNode = null;
            // Breadth before depth at each level: all siblings are checked by name first, and only
            // then each sibling's subtree in order.
            foreach (XmlNode node in nodes)
            {
                if (node.Name == nodeName)
                {
                    return node;
                }                
            }
            // search sub nodes
            foreach (XmlNode node in nodes)
            {
                // The first subtree that yields a match ends the search, so a deeper hit under an
                // earlier sibling beats one under a later sibling.
                xNode = FindNode(nodeName, node.ChildNodes);
                if (xNode != null)
                    break;
            }
            return xNode;
        }

        /// <summary>
        /// Find in node tree a node with nodeName
        /// </summary>
        /// <param name="nodeName">Node name</param>
        /// <param name="nodes">List of nodes (NodeList)</param>
        /// <returns>Empty list; or list with found items</returns>
        public static List<XmlNode> FindNodes(string nodeName, XmlNodeList nodes, bool inCaseSensitive = true)
        {
            List<XmlNode> xItems = new List<XmlNode>();
            // Matches at this level are added before any descendants, so the list holds all
            // siblings' hits, then the first subtree's hits, and so on.
            foreach (XmlNode node in nodes)
            {
                if (inCaseSensitive)
                {
                    if (node.Name == nodeName)
                    {
                        xItems.Add(node);
                    }
                }
                else
                {
                    // Eq is the case-insensitive comparison used when inCaseSensitive is false.
                    if (node.Name.Eq(nodeName))
                    {
                        xItems.Add(node);
                    }
                }
            }
            // search sub nodes
            foreach (XmlNode node in nodes)
            {
                xItems.AddRange(FindNodes(nodeName, node.ChildNodes, inCaseSensitive));
            }
            return xItems;
        }

        /// <summary>
        /// Find in node tree the first node with nodeName
        /// </summary>
        /// <param name="nodeName">Node name</param>
        /// <param name="nodes">List of nodes (NodeList)</param>
        /// <returns>Null if no node was found or not-null when found</returns>
        public static XmlNode FindNodeFlat(string nodeName, XmlNodeList nodes)
        {
            // first found as result is best match (like node name) parent=child ("Entity"; "Entity.Attributes")
            XmlNode xFirstFound = null;
            // Only the given list is scanned, with no descent into children; the first exact name
            // match is returned.
            foreach (XmlNode node in nodes)
            {
                if (node.Name == nodeName)
                {
                    xFirstFound = node;
                    break;
                }
            }
            return xFirstFound;
        }

        /// <summary>
        /// Find in node tree the first node with nodeName
        /// </summary>
        /// <param name="nodeNamePattern">Node name pattern</param>
        /// <param name="nodes">List of nodes (NodeList)</param>
        /// <returns>Null if no node was found or not-null when found</returns>
        public static XmlNode FindNodeFlatPattern(string nodeNamePattern, XmlNodeList nodes)
        {
            // first found as result is best match (like node name) parent=child ("Entity"; "Entity.Attributes")
            XmlNode xFirstFound = null;
            foreach (XmlNode node in nodes)
            {
                // Like applies the pattern to the node name; only the given level is checked.
                if (node.Name.Like(nodeNamePattern))
                {
                    xFirstFound = node;
                    break;
                }
            }
            return xFirstFound;
        }

        /// <summary>
        /// Find in node tree the first node with nodeName
        /// </summary>
        /// <param name="nodeNamePattern">Node name pattern</param>
        /// <param name="nodes">List of nodes (NodeList)</param>
        /// <returns>Null if no node was found or not-null when found</returns>
        public static XmlNode FindNodePattern(string nodeNamePattern, XmlNodeList nodes)
        {
            // first found as result is best match (like node name) parent=child ("Entity"; "Entity.Attributes")
            XmlNode xFirstFound = null;
            // Same as FindNodeFlatPattern at this level, but falls back to searching each subtree
            // in order when nothing here matches.
            foreach (XmlNode node in nodes)
            {
                if (node.Name.Like(nodeNamePattern))
                {
                    xFirstFound = node;
                    break;
                }
            }
            if (xFirstFound != null)
                return xFirstFound;
            // search sub nodes
            foreach (XmlNode node in nodes)
            {
                XmlNode xNode = FindNodePattern(nodeNamePattern, node.ChildNodes);
                if (xNode != null)
                {
                    xFirstFound = xNode;
                    break;
                }
            }
            return xFirstFound;
        }

        /// <summary>
        /// Searches nodes and sub nodes
        /// </summary>
        /// <param name="attributeName">Attribute name; ie. "RelationResult.Attributes.Name" = "__name"</param>
        /// <param name="attributeValue">Attribute value; ie. "RelationResult.Attributes.Name" = "__name"</param>
        /// <param name="nodeName">Node name ie. Node.Text</param>
        /// <param name="nodes">Node tree</param>
        /// <returns>Null if not found else node found</returns>
        public static XmlNode FindNodeByNameAndAttribute(string attributeName, string attributeValue, string nodeName, XmlNodeList nodes, bool caseSensitive = true)
        {
            XmlNode xNode = null;
            foreach (XmlNode node in nodes)
            {
                // GetAttribute gives null when the node has no such attribute, so a null
                // attributeValue matches every node named nodeName that lacks the attribute.
                string val1 = GetAttribute(attributeName, node);
                // Both the name test and the attribute value must hold; only the value comparison
                // is made case-insensitive, the node name is always compared exactly.
                if (!caseSensitive)
                {
                    string lowCase1 = val1;
                    string lowCase2 = attributeValue;
                    if (lowCase1 != null)
                        lowCase1 = lowCase1.ToLower();
                    if (lowCase2 != null)
                        lowCase2 = lowCase2.ToLower();
                    if (lowCase1 == lowCase2 && node.Name == nodeName)
                    {
                        return node;
                    }
                }
                else
                {
                    if (val1 == attributeValue && node.Name == nodeName)
                        return node;
                }
            }
            // Subtrees are searched only after the whole level fails, and the first hit in sibling
            // order is returned.
            foreach (XmlNode node in nodes)
            {
                xNode = FindNodeByNameAndAttribute(attributeName, attributeValue, nodeName, node.ChildNodes, caseSensitive);
                if (xNode != null)
                    break;
            }
            return xNode;
        }

        /// <summary>
        /// Searches nodes and sub nodes
        /// </summary>
        /// <param name="attributeName">Attribute name; ie. "RelationResult.Attributes.Name" = "__name"</param>
        /// <param name="attributeValue">Attribute value; ie. "RelationResult.Attributes.Name" = "__name"</param>
        /// <param name="nodes">Node tree</param>
        /// <returns>Null if not found else node found</returns>
        public static XmlNode FindNodeByAttribute(string attributeName, string attributeValue, XmlNodeList nodes, bool caseSensitive = true)
        {
            XmlNode xNode = null;
            foreach (XmlNode node in nodes)
            {
                // A null attributeValue matches any node without the attribute, including text and
                // comment nodes, since GetAttribute returns null for them.
                string attr = GetAttribute(attributeName, node);
                if (caseSensitive)
                {
                    if (attr == attributeValue)
                        return node;
                }
                else
                {
                    // ToLower is only called when both sides are non-null; otherwise the values
                    // match only if both are null.
                    if (attr != null && attributeValue != null)
                    {
                        if (attr.ToLower() == attributeValue.ToLower())
                        {
                            return node;
                        }
                    }
                    else
                    {
                        if (attr == attributeValue)
                        {
                            return node;
                        }
                    }
                }
            }
            foreach (XmlNode node in nodes)
            {
                xNode = FindNodeByAttribute(attributeName, attributeValue, node.ChildNodes, caseSensitive);
                if (xNode != null)
                    break;
            }
            return xNode;
        }

        /// <summary>
        /// For sub nodes and nodes
        /// </summary>
        /// <param name="attributeName">Attribute name; ie. "RelationResult.Attributes.Name" = "__name"</param>
        /// <param name="attributeValue">Attribute value; ie. "RelationResult.Attributes.Name" = "__name"</param>
        /// <param name="nodes">Node tree</param>
        /// <returns>Empty list if not found else nodes found</returns>
        public static List<XmlNode> FindNodesByAttribute(string attributeName, string attributeValue, XmlNodeList nodes, bool caseSensitive = true)
        {
            List<XmlNode> found = new List<XmlNode>();
            // Unlike the single-node search, each node's own match comes before its descendants,
            // giving depth-first document order.
            foreach (XmlNode node in nodes)
            {
                string attr = GetAttribute(attributeName, node);
                if (caseSensitive)
                {
                    if (attr == attributeValue)
                        found.Add(node);
                }
                else
                {
                    if (attr != null && attributeValue != null)
                    {
                        if (attr.ToLower() == attributeValue.ToLower())
                        {
                            found.Add(node);
                        }
                    }
                    else
                    {
                        if (attr == attributeValue)
                        {
                            found.Add(node);
                        }
                    }
                }
                found.AddRange(FindNodesByAttribute(attributeName, attributeValue, node.ChildNodes, caseSensitive));
            }
            return found;
        }

        /// <summary>
        /// Collects every node, at any depth, whose attribute exists and fits the pattern; null,
        /// empty or "*" as the pattern matches every node that has the attribute.
        /// </summary>
        public static List<XmlNode> FindNodesByAttributePattern(string attributeName, string attributeValuePattern, XmlNodeList nodes)
        {
            List<XmlNode> found = new List<XmlNode>();
            foreach (XmlNode node in nodes)
            {
                string attr = GetAttribute(attributeName, node);
                // Nodes lacking the attribute are skipped even for a match-all pattern.
                if (attr != null)
                {
                    if (string.IsNullOrEmpty(attributeValuePattern) || attributeValuePattern == "*" || attr.Like(attributeValuePattern))
                    {
                        found.Add(node);
                    }
                }
                found.AddRange(FindNodesByAttributePattern(attributeName, attributeValuePattern, node.ChildNodes));
            }
            return found;
        }

        /// <summary>
        /// Collects every node at any depth whose name and InnerXml both equal the inputs, in
        /// depth-first document order.
        /// </summary>
        public static List<XmlNode> FindNodesByNameAndValue(string inNodeName, string inValue, XmlNodeList nodes, bool caseSensitive = true)
        {
            List<XmlNode> found = new List<XmlNode>();
            foreach (XmlNode node in nodes)
            {
                string node1 = node.Name;
                string node2 = inNodeName;
                if (!caseSensitive)
                {
                    // inNodeName must not be null when caseSensitive is false, since ToLower would
                    // throw.
                    node1 = node1.ToLower();
                    node2 = node2.ToLower();
                }
                if (node1 == node2)
                {
                    string val1 = node.InnerXml;
                    string val2 = inValue;
                    if (!caseSensitive)
                    {
                        // inValue must not be null when caseSensitive is false.
                        val1 = val1.ToLower();
                        val2 = val2.ToLower();
                    }
                    if (val1 == val2)
                    {
                        found.Add(node);
                    }
                }

                found.AddRange(FindNodesByNameAndValue(inNodeName, inValue, node.ChildNodes, caseSensitive));
            }
            return found;
        }

        /// <summary>
        /// Get attribute value
        /// </summary>
        /// <param name="attrName">Attribute name</param>
        /// <param name="node">Node</param>
        /// <returns>Null or empty string if not found</returns>
        public static string GetAttribute(string attrName, XmlNode node)
        {
            // Non-element nodes such as text have no attribute collection.
            if (node.Attributes == null)
                return null;
            // The name is matched exactly, including any prefix.
            XmlNode attrNode = node.Attributes.GetNamedItem(attrName);
            if (attrNode != null)
                return attrNode.Value;
            return null;
        }

        /// <summary>
        /// Creates an XML document
        /// </summary>
        /// <param name="inXml"></param>
        /// <returns></returns>
        public static XmlDocument CreateXmlDocumentFromString(string inXml)
        {
            // Returns null for any parse failure instead of throwing, after logging the message
            // and the full input text.
            XmlDocument xDoc = new XmlDocument();
            try
            {
                // A null inXml makes the StringReader constructor throw, which also ends in the
                // null return.
                StringReader xstream = new StringReader(inXml);
                xDoc.Load(xstream);
                xstream.Close();
            }
            catch (Exception ex)
            {
                ManagedConnection.Instance.DebugMsg("Error in CreateXmlDocumentFromString: " + ex.Message + Environment.NewLine + inXml);
                return null;
            }
            return xDoc;
        }

        public static void DumpMetaData(EntityMetadata metadata, string dumpLocation)
        {
            MessageBox.Show("Not available in FETCH plugin");
        }

        private static void addDecimal(DecimalAttributeMetadata attr, XmlTextWriter writer)
        {
            decimal? xMinValue = attr.MinValue;
            decimal? xMaxValue = attr.MaxValue;
            int? xPrecision = attr.Precision;
            // A null nullable prints as an empty string, so an unset bound writes an empty
            // element.
            writer.WriteElementString("MinValue", xMinValue.ToString());
            writer.WriteElementString("MaxValue", xMaxValue.ToString());
            writer.WriteElementString("Precision", xPrecision.ToString());
        }

        private static void addInteger(IntegerAttributeMetadata attr, XmlTextWriter writer)
        {
            int? xMinValue = attr.MinValue;
            int? xMaxValue = attr.MaxValue;
            writer.WriteElementString("MinValue", xMinValue.ToString());
            writer.WriteElementString("MaxValue", xMaxValue.ToString());
        }

        private static void addMoney(MoneyAttributeMetadata attr, XmlTextWriter writer)
        {
            double? xMinValue = attr.MinValue;
            double? xMaxValue = attr.MaxValue;
            int? xPrecision = attr.Precision;
            writer.WriteElementString("MinValue", xMinValue.ToString());
            writer.WriteElementString("MaxValue", xMaxValue.ToString());
            writer.WriteElementString("Precision", xPrecision.ToString());
        }

        private static void addPicklist(PicklistAttributeMetadata attr, XmlTextWriter writer)
        {
            MessageBox.Show("Not available in FETCH plugin");
        }

        private static void addState(StateAttributeMetadata attr, XmlTextWriter writer)
        {
            MessageBox.Show("Not available in FETCH plugin");
        }

        private static void addStatus(StatusAttributeMetadata attr, XmlTextWriter writer)
        {
            MessageBox.Show("Not available in FETCH plugin");
        }

        private static void addString(StringAttributeMetadata attr, XmlTextWriter writer)
        {
            // An unset MaxLength writes an empty MaxLength element.
            int? xLength = attr.MaxLength;
            writer.WriteElementString("MaxLength", xLength.ToString());
        }

        /// <summary>
        /// Adds all new elements from a source node to an result node recursively
        /// </summary>
        /// <param name="src"></param>
        /// <param name="merge"></param>
        public static void Merge(XmlNode src, XmlNode merge)
        {
            // Each child of merge is matched against src children with the same name; a match is
            // merged into recursively, and a child with no match is copied into src.
            foreach(XmlNode node in merge.ChildNodes)
            {
                List<XmlNode> nodesToBeAppended = new List<XmlNode>();
                Dictionary<XmlNode, XmlNode> nodesToBeMerged = new Dictionary<XmlNode, XmlNode>();
                bool isToBeMerged = false;
                XmlNode attributesNode = null;
                foreach(XmlNode existNode in src.ChildNodes )
                {
                    // When several src children match, the last one found is used as the merge
                    // target, because later loop passes overwrite attributesNode.
                    if (existNode.Name == node.Name)
                    {
                        bool l_unequal = false;
                        if (existNode.Attributes != null && node.Attributes != null)
                        {
                            try
                            {
                                // Attribute sets of different sizes are not compared here; such
                                // nodes count as different.
                                if (existNode.Attributes.Count != node.Attributes.Count)
                                    l_unequal = true;
                                else
                                {
                                    foreach (XmlAttribute attr in existNode.Attributes)
                                    {
                                        // The indexer returns null for an attribute the other node
                                        // lacks, so reading Value throws and the catch marks the
                                        // pair as different.
                                        if (attr.Value != node.Attributes[attr.Name].Value)
                                        {
                                            l_unequal = true;
                                            break;
                                        }
                                    }
                                    foreach (XmlAttribute attr in node.Attributes)
                                    {
                                        if (attr.Value != existNode.Attributes[attr.Name].Value)
                                        {
                                            l_unequal = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                l_unequal = true;
                            }
                            // A later same-named node that differs keeps isToBeMerged set by an
                            // earlier match, so any equal same-named src child leads to a merge.
                            isToBeMerged = isToBeMerged || !l_unequal;
                            if (!l_unequal)
                                attributesNode = existNode;
                        }
                        else
                        {
                            // When either node has no attribute collection, as with text nodes,
                            // name equality alone is enough to merge.
                            isToBeMerged = true;
                            attributesNode = existNode;
                        }
                    }
                }
                if (isToBeMerged)
                    nodesToBeMerged.Add(attributesNode, node); // recursion for deeper node
                else
                    nodesToBeAppended.Add(node);
                foreach(XmlNode appendNode in nodesToBeAppended)
                {
                    // ImportNode with deep copy is needed because the node belongs to another
                    // document; AppendChild would throw for a foreign node.
                    src.AppendChild(src.OwnerDocument.ImportNode(appendNode, true));
                }
                foreach (var keyValuePair in nodesToBeMerged)
                {
                    // Recursion merges the children of the matching pair; text nodes share the
                    // name "#text", so differing text is never added beside existing text.
                    Merge(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }
    }
}

/*
 * Reorders the child elements of the fetch element in a FetchXml string, in place through the ref
 * parameter. Children before the first grouped element keep their place, then come all elements
 * with the first matched name, then all with the second, then every other element in its original
 * order. If parsing or any later step throws, the exception is swallowed and fetchXml is left as
 * it was.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ALVORIA.CrmDataProvider.WebService
{
    public static class FetchOptimizer
    {
        internal static void OptimizeFetchXml(ref string fetchXml)
        {
            try
            {
                var x = new XmlDocument();
                x.LoadXml(fetchXml);
                var leadingNodes = new List<XmlNode>();
                var trailingNodes = new List<XmlNode>();
                var firstGroupNodes = new List<XmlNode>();
                var secondGroupNodes = new List<XmlNode>();
                // Ungrouped elements go to leadingNodes until any grouped element is seen, then to
                // trailingNodes: children A, F, B, S, C (F and S grouped) become A, F, S, B, C.
                var current = leadingNodes;
                var fetchNode = XmlHelper.FindNode(dx.ars(-1282579452), x.ChildNodes);
                while (fetchNode.ChildNodes.Count > 0)
                {
                    // Always takes index 0, because the RemoveChild below shrinks the list, so
                    // every child is visited once.
                    var node = fetchNode.ChildNodes[0];
                    if (node.Name.ToLower() == dx.ars(-1282977612))
                    {
                        firstGroupNodes.Add(node);
                        current = trailingNodes;
                    }
                    else if (node.Name.ToLower() == dx.ars(-1282981394))
                    {
                        secondGroupNodes.Add(node);
                        current = trailingNodes;
                    }
                    else
                        current.Add(node);
                    // Without this removal the loop would never end, and the appends below would
                    // duplicate nodes.
                    fetchNode.RemoveChild(node);
                }
                foreach (XmlNode n in leadingNodes)
                    fetchNode.AppendChild(n);
                foreach (XmlNode n in firstGroupNodes)
                    fetchNode.AppendChild(n);
                foreach (XmlNode n in secondGroupNodes)
                    fetchNode.AppendChild(n);
                foreach (XmlNode n in trailingNodes)
                    fetchNode.AppendChild(n);
                // The ref string is only replaced after every step has succeeded.
                fetchXml = x.OuterXml;
            }
            catch { }
        }
    }
}

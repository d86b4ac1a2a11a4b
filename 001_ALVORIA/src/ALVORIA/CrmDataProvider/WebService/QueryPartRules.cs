using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// A split rule of QueryPart: the elements of a FetchXML with one name, optionally only those
    /// whose attribute has a given value, and how many of them one query part may hold.
    /// azx(string) / azy(string) / azz(string) set the element name, attribute name and value,
    /// azx(int) the limit; azx() and nxa() read the name and the limit.
    /// </summary>
    internal class go
    {
        private string elementName;
        private string attributeName;
        private string attributeValue;
        private int limit;

        internal void azx(string inElementName) { elementName = inElementName; }
        internal void azy(string inAttributeName) { attributeName = inAttributeName; }
        internal void azz(string inAttributeValue) { attributeValue = inAttributeValue; }
        internal void azx(int inLimit) { limit = inLimit; }
        internal string azx() { return elementName; }
        internal int nxa() { return limit; }

        /// <summary>The element itself is one the rule names.</summary>
        private bool Matches(XElement inElement)
        {
            if (inElement.Name.LocalName != elementName)
                return false;
            if (string.IsNullOrEmpty(attributeName))
                return true;
            XAttribute attribute = inElement.Attribute(attributeName);
            return attribute != null && (attributeValue == null || string.Equals(attribute.Value, attributeValue, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// inOnlySelf: the element itself matches; otherwise the element or one below it matches.
        /// </summary>
        internal bool azy(XElement inElement, bool inOnlySelf)
        {
            return Matches(inElement) || (!inOnlySelf && inElement.Descendants().Any(Matches));
        }

        /// <summary>Matches the element counts for: itself, and with inDeep those below it.</summary>
        internal int nxb(XElement inElement, bool inDeep)
        {
            return (Matches(inElement) ? 1 : 0) + (inDeep ? inElement.Descendants().Count(Matches) : 0);
        }

        /// <summary>Matches among the elements (with inDeep, also below each).</summary>
        internal int azx(IEnumerable<XElement> inElements, bool inDeep)
        {
            return inElements.Sum(element => nxb(element, inDeep));
        }
    }

    /// <summary>
    /// The settings of one DeepFetch that every QueryPart of it shares: the statement, the
    /// service, image resolving, the user to act as, tracing, splitting, optimizing, retrying
    /// and the debugger.
    /// </summary>
    internal class hi
    {
        internal string bdi;
        internal IPTMOrganizationProxy bdj;
        internal bool bdk;
        internal Guid? bdl;
        internal bool bdm;
        internal bool bdn;
        internal bool bdo;
        internal bool bdp;
        internal IDebugger bdq;
    }
}

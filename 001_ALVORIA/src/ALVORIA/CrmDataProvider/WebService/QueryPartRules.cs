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
    /// SetElementName / SetAttributeName / SetAttributeValue set the element name, attribute name and value,
    /// SetLimit the limit; GetElementName() and GetLimit() read the name and the limit.
    /// </summary>
    internal class SplitRule
    {
        private string elementName;
        private string attributeName;
        private string attributeValue;
        private int limit;

        internal void SetElementName(string inElementName) { elementName = inElementName; }
        internal void SetAttributeName(string inAttributeName) { attributeName = inAttributeName; }
        internal void SetAttributeValue(string inAttributeValue) { attributeValue = inAttributeValue; }
        internal void SetLimit(int inLimit) { limit = inLimit; }
        internal string GetElementName() { return elementName; }
        internal int GetLimit() { return limit; }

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
        internal bool HasMatch(XElement inElement, bool inOnlySelf)
        {
            return Matches(inElement) || (!inOnlySelf && inElement.Descendants().Any(Matches));
        }

        /// <summary>Matches the element counts for: itself, and with inDeep those below it.</summary>
        internal int CountMatches(XElement inElement, bool inDeep)
        {
            return (Matches(inElement) ? 1 : 0) + (inDeep ? inElement.Descendants().Count(Matches) : 0);
        }

        /// <summary>Matches among the elements (with inDeep, also below each).</summary>
        internal int CountMatches(IEnumerable<XElement> inElements, bool inDeep)
        {
            return inElements.Sum(element => CountMatches(element, inDeep));
        }
    }

    /// <summary>
    /// The settings of one DeepFetch that every QueryPart of it shares: the statement, the
    /// service, image resolving, the user to act as, tracing, splitting, optimizing, retrying
    /// and the debugger.
    /// </summary>
    internal class QuerySettings
    {
        internal string FetchXmlStatement;
        internal IPTMOrganizationProxy ServiceProxy;
        internal bool ResolveEntityImages;
        internal Guid? ImpersonateAsUser;
        internal bool TraceFetchRuntime;
        internal bool EnableFetchSplitting;
        internal bool EnableFetchOptimizing;
        internal bool RetryOnConnectionError;
        internal IDebugger Debug;
    }
}

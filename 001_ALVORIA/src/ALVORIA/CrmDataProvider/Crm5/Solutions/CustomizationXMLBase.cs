using System.IO;
using System.Xml;
using ALVORIA.CrmDataProvider.Helper;

namespace ALVORIA.CrmDataProvider.Crm5.Solutions
{
    /// <summary>
    /// Holds one customization XML file in memory, tied to its parent exported solution.
    /// </summary>
    public class CustomizationXMLBase
    {
        #region Protected Properties
        protected XmlDocument rawXML;
        #endregion

        #region Private Properties
        private string _xmlFile;
        private MsCrmExportedSolution _myParent;
        #endregion

        #region Protected Property
        protected string xmlName = string.Empty;
        #endregion

        #region Constructor
        public CustomizationXMLBase(MsCrmExportedSolution inParent)
        {
            _myParent = inParent;
        }
        public CustomizationXMLBase(string inFile, MsCrmExportedSolution inParent) : this(inParent)
        {
            SetXmlFile(inFile);
        }
        #endregion

        #region Internal Methods
        internal MsCrmExportedSolution GetParent()
        {
            return _myParent;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Creates an empty document on demand, so lookups before a file is set find nothing rather
        /// than throwing.
        /// </summary>
        internal virtual XmlDocument GetXmlDocument()
        {
            if (rawXML == null)
            {
                rawXML = new XmlDocument();
            }
            return rawXML;
        }

        /// <summary>
        /// The document of the file; a derived file type may build a default one instead.
        /// </summary>
        internal virtual XmlDocument Document
        {
            get { return GetXmlDocument(); }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Gets the path location of the XML file.
        /// </summary>
        /// <returns>File and Path locaiton of the Entities.xml file</returns>
        internal string GetXmlFile()
        {
            return _xmlFile;
        }

        /// <summary>
        /// Set the Path location that the Customization XMl object stores.
        /// </summary>
        /// <param name="InFile">the full string location of the XML file.</param>
        internal void SetXmlFile(string inFile)
        {
            // Setting a path always drops the loaded document; a missing file leaves it empty
            // rather than failing.
            _xmlFile = inFile;

            rawXML = new XmlDocument();
            if (File.Exists(_xmlFile))
            {
                StreamReader kr = File.OpenText(_xmlFile);
                // Loads the text as a whole; malformed XML throws out of this method and the
                // reader is not closed.
                rawXML.LoadXml(kr.ReadToEnd());
                kr.Close();
            }
        }

        /// <summary>
        /// Retrieves The value provided.  This method only works for a single attribute on an XML node
        /// </summary>
        /// <param name="inNodeName">The name of the node to search for</param>
        /// <param name="inAttributeName">The name of the attribute on that node</param>
        /// <returns>The string value of that attribute</returns>
        protected string GetNodeAttributeValue(string inNodeName, string inAttributeName)
        {
            // Acts on the first matching node only. A missing node or missing attribute both give
            // null.
            XmlNode _myNode = XmlHelper.FindNode(inNodeName, GetXmlDocument().ChildNodes);
            try
            {
                if (_myNode != null)
                {
                    return _myNode.Attributes[inAttributeName].Value;
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Set the value of the first occurance of a node by that Node Name.
        /// </summary>
        /// <param name="inNodeName">the name of the Node</param>
        /// <param name="inAttributeName">the name of the attribute on that node</param>
        /// <param name="inValue">the value to set</param>
        protected void SetNodeAttributeValue(string inNodeName, string inAttributeName, string inValue)
        {
            // A missing node or attribute is ignored silently; no attribute is created.
            XmlNode _myNode = XmlHelper.FindNode(inNodeName, GetXmlDocument().ChildNodes);
            try
            {
                if (_myNode != null)
                {
                    _myNode.Attributes[inAttributeName].Value = inValue;
                }
            }
            catch
            {

            }
        }

        /// <param name="inNodeName">the name of the Parent Node</param>
        /// <returns>the string value of that Element</returns>
        protected string GetNodeValue(string inNodeName)
        {
            // Returns the concatenated text of the node and all its descendants, or null if the
            // node is not found.
            XmlNode _myNode = XmlHelper.FindNode(inNodeName, GetXmlDocument().ChildNodes);
            try
            {
                if (_myNode != null)
                {
                    return _myNode.InnerText;
                }
            }
            catch
            {

	        }
            return null;
        }

        /// <summary>
        /// Sets Specific Node Values.  
        /// </summary>
        /// <param name="inNodeName">Name of the Parent Node to update</param>
        /// <param name="inValue">the value of the element who searches for the first occuring element, and then updates the parent wrapping element to hold the inValue</param>
        protected void SetNodeValue(string inNodeName, string inValue)
        {
            XmlNode _myNode = XmlHelper.FindNode(inNodeName, GetXmlDocument().ChildNodes);
            try
            {
                if (_myNode != null)
                {
                    // Setting InnerText replaces all child elements of the node with a single text
                    // node.
                    _myNode.InnerText = inValue;
                }
            }
            catch
            {

	        }
        }

        #endregion
    }
}

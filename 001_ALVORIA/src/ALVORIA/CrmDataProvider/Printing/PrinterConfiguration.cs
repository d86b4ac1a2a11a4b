/*
 * Holds one printer's settings in an XML document: its identity, type, credentials and chosen
 * capability values. It turns them into the ticket, JSON or option objects that each print back
 * end needs. A configuration is built either from a live IPTMPrinter plus credentials, which
 * writes a fresh document through the property setters, or from saved XML text. Every keyed read
 * and write goes through CheckConfiguration, which makes sure a PrinterCapabilities root and a
 * TicketCapabilities child exist. Identity, type, credential, name and description values sit
 * under the root, and capability values sit under the child. The Printer property resolves and
 * caches the live printer for the stored type, and the To… methods combine that printer or a fixed
 * capability list with the stored values, applying them by hand parsing or by reflection through
 * ApplyConfigurationValue.
 */
namespace ALVORIA.CrmDataProvider.Printing
{
    using global::CrmDataProvider.GoogleCloudPrinting.GoogleCloud;
    using Helper;
    using PDFPrint;
    using PerfectCoding;
    using ALVORIA.MSGraphAPI;
    using ALVORIA.MSGraphAPI.UniversalPrint;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Web.Configuration;
    using System.Web.Script.Serialization;
    using System.Xml;
    using PrintIx;
    using PdfPrintingNet;
    using PrintNode;

    /// <summary>
    /// Apart from the cached identity strings and the live printer object, all state lives in
    /// m_xmlConfiguration, and ToString returns that document's text.
    /// </summary>
    public class PrinterConfiguration
    {
        /// <summary>
        /// Given as the second argument to every PdfPrint that ToPDFPrint creates.
        /// </summary>
        public static string PDFPrintPassCode = "5l1p3eI5qBebrhGA";

        // Where printer configurations are kept in CRM: settings values whose key begins with the
        // number of the printer type; the value holds the configuration.
        public const string EntityName = "alvoria_settingskeyvalue";
        public const string FieldNameType = "alvoria_key";
        public const string FieldNameUri = "alvoria_value";
        /// <summary>
        /// Text form of the universalPrint enum number, matching the key prefix described above for
        /// Universal Print entries.
        /// </summary>
        public static readonly string PrinterTypeInt = ((int)ePrinterType.universalPrint).ToString();

        /// <summary>
        /// Stays null until the string constructor loads it or CheckConfiguration creates it on the
        /// first keyed read or write.
        /// </summary>
        private XmlDocument m_xmlConfiguration;
        /// <summary>
        /// Root element; identity, type, credential, name and description values are its child
        /// elements.
        /// </summary>
        private XmlNode m_rootCapabilityNode;
        /// <summary>
        /// Child of the root holding one element per chosen capability, each optionally carrying a
        /// Type attribute.
        /// </summary>
        private XmlNode m_capabilityContainerNode;

        /// <summary>
        /// Cache for ALVORIAPrinterName: filled by the string constructor or by the first getter
        /// call, and not touched by the setter, which writes only to the XML.
        /// </summary>
        private string m_printerName;
        /// <summary>
        /// Cache for ALVORIAPrinterId, with the same fill rules as m_printerName.
        /// </summary>
        private string m_printerId;
        /// <summary>
        /// Live printer, either passed to the first public constructor or resolved and kept by the
        /// Printer getter.
        /// </summary>
        private IPTMPrinter m_printer;
        
        /// <summary>
        /// Indexer used by ToTicket, ToJson and the conversion methods to read a configured value
        /// by capability name; only SetCapabilitiesAccessor replaces it.
        /// </summary>
        private CapabilityAccessor m_capAccessor;

        /// <summary>
        /// Both public constructors chain here, so the accessor exists before any value is read;
        /// the XML document is left for CheckConfiguration to create.
        /// </summary>
        private PrinterConfiguration()
        {
            this.m_capAccessor = new CapabilityAccessor(this);
        }

        /// <summary>
        /// PrinterType is written first, and that first write runs CheckConfiguration, which
        /// creates the empty document with its root and capability container. The type is chosen by
        /// exact runtime type, so any other printer class, including a subclass of one of the four
        /// named ones, is treated as localPDF.
        /// </summary>
        public PrinterConfiguration(IPTMPrinter inPrinter, string inUserName, string inPassword)
            : this()
        {
            this.m_printer = inPrinter;
            if ((inPrinter.GetType() == typeof(CloudPrinter)))
            {
                this.PrinterType = ePrinterType.googleCloud;
            }
            else if ((inPrinter.GetType() == typeof(PrintIx.PrintIxPrinter)))
            {
                this.PrinterType = ePrinterType.printix;
            }
            else if ((inPrinter.GetType() == typeof(ALVORIA.MSGraphAPI.UniversalPrint.ALVORIAUniversalPrinter)))
            {
                this.PrinterType = ePrinterType.universalPrint;
            }
            else if ((inPrinter.GetType() == typeof(PrintNodePrinter)))
            {
                this.PrinterType = ePrinterType.printnode;
            }
            else
            {
                this.PrinterType = ePrinterType.localPDF;
            }

            // These setters write only the XML nodes and leave the m_printerId and m_printerName
            // caches null, so the getters later read back what is written here.
            this.ALVORIAPrinterId = inPrinter.Id;
            this.ALVORIAPrinterName = inPrinter.UniqueName;
            // For printix the display Name replaces the UniqueName just stored; SetValue finds the
            // existing node and overwrites its text.
            if ((this.PrinterType == ePrinterType.printix))
            {
                this.ALVORIAPrinterName = inPrinter.Name;
            }

            // Both pass through the property setters: the user name is stored Base64-encoded and
            // the password URL-encoded once.
            this.UserName = inUserName;
            this.PassWord = inPassword;
        }

        /// <summary>
        /// Rebuilds a configuration from XML text such as ToString returns. A null argument throws
        /// into the outer catch, which rethrows only when Debugger.ThrowOnException is set;
        /// otherwise construction finishes with no document, and CheckConfiguration creates an
        /// empty one on first use.
        /// </summary>
        [MethodName("PrinterConfiguration")]
        public PrinterConfiguration(string inPrinterSettings)
            : this()
        {
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("xjqfdxd", null);
            }
            try
            {
                if (inPrinterSettings == null)
                    throw new ArgumentNullException("inPrinterSettings");

                // Any failure while reading nodes, such as a missing node making .InnerText throw
                // on null, is only logged; fields assigned before the failure keep their values
                // and later ones stay unset.
                try
                {
                    if (Debugger.DebuggingIsActive && e != null) e.Information("Loading printer configuration from string\r\n");
                    this.m_xmlConfiguration = new XmlDocument();
                    this.m_xmlConfiguration.LoadXml(inPrinterSettings);
                    if (Debugger.DebuggingIsActive && e != null) e.Information("Printer configration loaded\r\n");

                    // The node references are kept so that CheckConfiguration and the value
                    // helpers reuse these elements instead of creating new ones.
                    this.m_rootCapabilityNode = XmlHelper.FindNode("PrinterCapabilities", this.m_xmlConfiguration.ChildNodes);
                    this.m_capabilityContainerNode = XmlHelper.FindNode("TicketCapabilities", this.m_xmlConfiguration.ChildNodes);
                    // The identity values go straight into the caches, so the ALVORIAPrinterId and
                    // ALVORIAPrinterName getters do not consult the XML again.
                    this.m_printerId = XmlHelper.FindNode("ALVORIAPrinterId", this.m_xmlConfiguration.ChildNodes).InnerText;
                    this.m_printerName = XmlHelper.FindNode("ALVORIAPrinterName", this.m_xmlConfiguration.ChildNodes).InnerText;
                    this.ConfigurationName = XmlHelper.FindNode("ConfigurationName", this.m_xmlConfiguration.ChildNodes).InnerText;
                    // An empty Description is replaced by the configuration name; because the node
                    // already exists, the setter overwrites its text, so the fallback is also
                    // saved in the document.
                    if (!string.IsNullOrEmpty(XmlHelper.FindNode("Description", this.m_xmlConfiguration.ChildNodes).InnerText))
                    {
                        this.Description = XmlHelper.FindNode("Description", this.m_xmlConfiguration.ChildNodes).InnerText;
                    }
                    else
                    {
                        this.Description = this.ConfigurationName;
                    }
                    // UserName already reads the loaded document here and returns the decoded
                    // name.
                    if (Debugger.DebuggingIsActive && e != null) e.Information("UserName:" + UserName);

                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive && e != null) e.Information("Error opening printer configuration\r\n" + inPrinterSettings + "\r\n" + ex.Message);
                }
                if (Debugger.DebuggingIsActive && e != null) e.Information("Create PrinterConfiguration");
            }
            catch (Exception ex)
            {
                // Logs the exception and each inner exception in its chain before deciding whether
                // to rethrow.
                if (Debugger.DebuggingIsActive && e != null)
                {

                    e.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        e.InnerError(inner);
                    }
                    e.LastException = ex;
                }
                // Rethrows only when Debugger.ThrowOnException is set; otherwise the caught error
                // is only logged and the object is still constructed.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && e != null) e.Information("Exiting with error");
            }
            finally
            {
                if (Debugger.DebuggingIsActive && e != null)
                {
                    e.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Builds on demand the minimum structure every keyed accessor needs: a document, a
        /// PrinterCapabilities element appended to it, and a TicketCapabilities element under that
        /// root. Only missing parts are created, so running it before each read or write keeps
        /// loaded nodes in place.
        /// </summary>
        private void CheckConfiguration()
        {
            if ((this.m_xmlConfiguration == null))
            {
                this.m_xmlConfiguration = new XmlDocument();
            }

            if ((this.m_rootCapabilityNode == null))
            {
                this.m_rootCapabilityNode = this.m_xmlConfiguration.CreateElement("PrinterCapabilities");
                this.m_xmlConfiguration.AppendChild(this.m_rootCapabilityNode);
            }

            if ((this.m_capabilityContainerNode == null))
            {
                this.m_capabilityContainerNode = this.m_xmlConfiguration.CreateElement("TicketCapabilities");
                this.m_rootCapabilityNode.AppendChild(this.m_capabilityContainerNode);
            }
        }

        /// <summary>
        /// Capability names reach this code with "_DOT_" in place of "." and are turned back into
        /// the element name; for example "Page_DOT_Size" looks up the element "Page.Size". Returns
        /// the first child's value, which is the CDATA text SetValue writes, or null when no such
        /// element exists.
        /// </summary>
        private string GetString(XmlNode container, string inName)
        {
            inName = inName.Replace("_DOT_", ".");
            XmlNode item = XmlHelper.FindNode(inName, container.ChildNodes);
            if ((item != null))
            {
                return item.FirstChild.Value;
            }

            return null;
        }
        /// <summary>
        /// Same lookup as GetString, but returns the Type attribute, which SetValue adds only when
        /// a data type is given as the element is created.
        /// </summary>
        private string GetAttribute(XmlNode container, string inName)
        {
            inName = inName.Replace("_DOT_", ".");
            XmlNode item = XmlHelper.FindNode(inName, container.ChildNodes);
            if ((item != null))
            {
                return item.Attributes["Type"].Value;
            }

            return null;
        }

        /// <summary>
        /// Creates the element, with a CDATA section and, if a type is given, a Type attribute,
        /// only when it is new; an existing element keeps its original Type and only has its text
        /// replaced. CDATA lets values contain characters such as &lt; and &amp; without escaping.
        /// </summary>
        private void SetValue(XmlNode container, string inName, string inValue, string inType)
        {
            inName = inName.Replace("_DOT_", ".");
            XmlNode item = XmlHelper.FindNode(inName, container.ChildNodes);
            if ((item == null))
            {
                item = this.m_xmlConfiguration.CreateElement(inName);
                XmlNode txt = this.m_xmlConfiguration.CreateCDataSection(inValue);
                item.AppendChild(txt);
                container.AppendChild(item);
                if (!string.IsNullOrEmpty(inType))
                {
                    XmlAttribute itemAtt = this.m_xmlConfiguration.CreateAttribute("Type");
                    itemAtt.Value = inType;
                    item.Attributes.Append(itemAtt);
                }
            }

            // Runs for both new and existing elements; for a new element it rewrites the value
            // just placed in the CDATA section.
            item.FirstChild.Value = inValue;
        }

        /// <summary>
        /// Writes the token URL-encoded straight into the PassWord node, skipping the decode step
        /// of the PassWord setter. ToPrintNodePrinter and ToUniversalPrinter later URL-decode this
        /// node and pass the result to their APIs.
        /// </summary>
        public void UpdateToken(string newToken)
        {
            InsertConfigurationNodeValue("PassWord", WebUtility.UrlEncode(newToken));
        }

        /// <summary>
        /// Each helper here calls CheckConfiguration first, so a read on a fresh configuration
        /// creates the empty structure and returns null instead of failing.
        /// </summary>
        private string GetConfigurationNodeValue(string inName)
        {
            this.CheckConfiguration();
            return this.GetString(this.m_rootCapabilityNode, inName);
        }
        private void InsertConfigurationNodeValue(string inName, string inValue)
        {
            this.CheckConfiguration();
            this.SetValue(this.m_rootCapabilityNode, inName, inValue, null);
        }
        /// <summary>
        /// The capability helpers work on the TicketCapabilities container; the two above work on
        /// the root.
        /// </summary>
        private string GetConfigurationCapabilityNodeValue(string inName)
        {
            this.CheckConfiguration();
            return this.GetString(this.m_capabilityContainerNode, inName);
        }
        private void InsertConfigurationCapabilityNodeValue(string inName, string inValue, string inDataType)
        {
            this.CheckConfiguration();
            this.SetValue(this.m_capabilityContainerNode, inName, inValue, inDataType);
        }
        private string GetConfigurationCapabilityNodeDataType(string inName)
        {
            this.CheckConfiguration();
            return this.GetAttribute(this.m_capabilityContainerNode, inName);
        }

        /// <summary>
        /// Removes every stored capability value and any attributes of the container. It does not
        /// run CheckConfiguration, so the container must already exist, either loaded or created by
        /// an earlier capability read or write.
        /// </summary>
        public void ClearCapabilites()
        {
            this.m_capabilityContainerNode.RemoveAll();
        }

        public string ALVORIAPrinterName
        {
            get
            {
                // Reads the XML only while the cache is null and a document exists, then keeps the
                // value. A missing or empty name throws rather than returning null; ToPDFPrint and
                // ToAsposePrint catch that and return null.
                if ((this.m_printerName == null) && (this.m_xmlConfiguration != null))
                {
                    this.m_printerName = this.GetConfigurationNodeValue("ALVORIAPrinterName");
                }

                if (string.IsNullOrEmpty(this.m_printerName))
                    throw new Exception("ALVORIA Printer Name has not been set");

                return this.m_printerName;
            }
            set
            {
                // Writes only the XML node; a name already cached by the getter or the string
                // constructor is still what the getter returns afterwards.
                this.InsertConfigurationNodeValue("ALVORIAPrinterName", value);
            }
        }
        public string ALVORIAPrinterId
        {
            get
            {
                // Same caching and throwing rules as ALVORIAPrinterName. The Printer getter and
                // every conversion method read this id, so an unset id makes them throw or, where
                // they catch, return null.
                if ((this.m_printerId == null) && (this.m_xmlConfiguration != null))
                {
                    this.m_printerId = this.GetConfigurationNodeValue("ALVORIAPrinterId");
                }

                if (string.IsNullOrEmpty(this.m_printerId))
                    throw new Exception("ALVORIA Printer ID has not been set");

                return this.m_printerId;
            }
            set
            {
                this.InsertConfigurationNodeValue("ALVORIAPrinterId", value);
            }
        }
        internal Dictionary<string, string> GetCapabilityValues()
        {
            // Snapshot of the stored capability values keyed by element name with "." turned into
            // "_DOT_", the form GetString turns back. An absent container gives an empty
            // dictionary; a loaded document with two elements of the same name makes Add throw.
            var retValues = new Dictionary<string, string>();
            if (this.m_capabilityContainerNode != null)
            {
                foreach (XmlNode s in this.m_capabilityContainerNode)
                {
                    // s.FirstChild.Value is the CDATA text written by SetValue.
                    retValues.Add(s.Name.Replace(".", "_DOT_"), s.FirstChild.Value);
                }
            }

            return retValues;
        }

        [ScriptIgnore]
        public IPTMPrinter Printer
        {
            get
            {
                // The resolved printer is cached; while resolution yields null, each access tries
                // again.
                if ((this.m_printer == null))
                {
                    if ((this.PrinterType == ePrinterType.googleCloud))
                    {
                        // Uses the manager's cached printer when the id is known, otherwise loads
                        // it for the configured user.
                        var manager = GoogleCloudPrintManager.Instance;
                        if (manager.KnownPrinters.ContainsKey(this.ALVORIAPrinterId))
                        {
                            this.m_printer = manager.KnownPrinters[this.ALVORIAPrinterId];
                        }
                        else
                        {
                            this.m_printer = manager.LoadUserPrinter(this.UserName, this.ALVORIAPrinterId);
                        }
                    }
                    else if ((this.PrinterType == ePrinterType.localPDF))
                    {
                        var manager = PDFPrintManager.Instance;
                        if (manager.KnownPrinters.ContainsKey(this.ALVORIAPrinterId))
                        {
                            this.m_printer = manager.KnownPrinters[this.ALVORIAPrinterId];
                        }
                        else
                        {
                            // On a cache miss the manager's printer cache is reset and searched
                            // once more; if the id is still unknown, m_printer stays null.
                            manager.ResetPrinterCache();
                            if (manager.KnownPrinters.ContainsKey(this.ALVORIAPrinterId))
                            {
                                this.m_printer = manager.KnownPrinters[this.ALVORIAPrinterId];
                            }
                        }
                    }
                    else if (this.PrinterType == ePrinterType.printix)
                    {
                        // The three service types build a new printer object from the stored
                        // credentials and capability values whenever the cache is empty.
                        m_printer = ToPrintIxPrinter();
                    }
                    else if (this.PrinterType == ePrinterType.universalPrint)
                    {
                        m_printer = ToUniversalPrinter();
                    }
                    else if (this.PrinterType == ePrinterType.printnode)
                    {
                        m_printer = ToPrintNodePrinter();
                    }
                }

                return this.m_printer;
            }
        }

        public CapabilityAccessor Capabilites
        {
            // Accessor created in the private constructor with this configuration.
            get { return m_capAccessor; }
        }

        private void SetCapabilitiesAccessor(CapabilityAccessor inValue)
        {
            m_capAccessor = inValue;
        }

        public string UserName
        {
            get
            {
                // Stored as Base64 of the UTF-16LE bytes: "ab" becomes bytes 61 00 62 00 and is
                // saved as "YQBiAA==". Null or empty values are stored and returned unchanged.
                string s = GetConfigurationNodeValue("UserName");
                if (!string.IsNullOrEmpty(s))
                {
                    return System.Text.Encoding.Unicode.GetString(Convert.FromBase64String(s));
                }
                return s;
            }
            set
            {
                string s = value;
                if (!string.IsNullOrEmpty(value))
                {
                    s = Convert.ToBase64String(Encoding.Unicode.GetBytes(value));
                }
                InsertConfigurationNodeValue("UserName", s);
            }
        }
        public string Description
        {
            get
            {
                return GetConfigurationNodeValue("Description");
            }
            set
            {
                InsertConfigurationNodeValue("Description", value);
            }
        }
        public string ConfigurationName
        {
            get
            {
                return GetConfigurationNodeValue("ConfigurationName");
            }
            set
            {
                InsertConfigurationNodeValue("ConfigurationName", value);
            }
        }
        public string PassWord
        {
            get
            {
                // Returns the stored, URL-encoded form; callers that need the plain text decode it
                // themselves.
                return GetConfigurationNodeValue("PassWord");
            }
            set
            {
                // Decodes, then encodes, so the node holds one level of URL encoding whether the
                // caller passed plain or encoded text: "a b" and "a+b" both end as "a+b". Plain
                // text that already contains "+" or "%xx" sequences is therefore read as encoded.
                // An empty decode result keeps the original text, and null or empty input is
                // stored as given.
                string outValue = null;
                string modValue = value;
                try
                {
                    outValue = WebUtility.UrlDecode(value);
                    if (!string.IsNullOrEmpty(outValue))
                    {
                        modValue = outValue;
                    }
                    else
                    {
                        modValue = value;
                    }
                }
                catch { }

                if (!string.IsNullOrEmpty(modValue))
                {
                    modValue = WebUtility.UrlEncode(modValue);
                }

                InsertConfigurationNodeValue("PassWord", modValue);
            }
        }
        public ePrinterType PrinterType
        {
            get
            {
                // Stored as the enum member name, for example "printix", and parsed back by name;
                // reading before any type is stored makes Enum.Parse throw on the null value.
                return (ePrinterType)Enum.Parse(typeof(ePrinterType), this.GetConfigurationNodeValue("ALVORIAPrinterType"));
            }
            set
            {
                InsertConfigurationNodeValue("ALVORIAPrinterType", value.ToString());
            }
        }

        #region Internal methods to retrieve values from the configuration
        internal bool SetCapabilityValue(string capName, string capValue)
        {
            // Looks up the capability on the live Printer and writes the value only when that
            // capability exists and Supports it. The capability's DisplayProperty is stored as the
            // element's Type attribute, but only when the element is first created.
            PrinterCapability cap = Printer.GetCapabilityByName(capName);
            if (cap != null)
            {
                if (cap.Supports(capValue))
                {
                    // Write it
                    this.InsertConfigurationCapabilityNodeValue(capName, capValue, cap.DisplayProperty);
                }
            }
            return false;
        }

        internal string GetCapabilityValue(string capabilityName)
        {
            // Returns the raw stored text; the name may use "_DOT_" for ".".
            return this.GetConfigurationCapabilityNodeValue(capabilityName);
        }

        #endregion
        /// <summary>
        /// Print the printer configuration
        /// </summary>
        public string ToString()
        {
            // Returns the document's XML text, the input the string constructor accepts; null when
            // no document has been created yet.
            if (this.m_xmlConfiguration != null)
            {
                return this.m_xmlConfiguration.OuterXml;
            }

            return null;
        }
        /// <summary>
        /// Creates a print job ready to print
        /// </summary>
        public PrintJob CreatePrintJob()
        {
            return new PrintJob(this);
        }
        /// <summary>
        /// The account cloud print jobs are sent for: the configured user.
        /// </summary>
        public string GetCloudPrintUser()
        {
            return this.UserName;
        }
        /// <summary>
        /// Constructs the ticket from the configured data
        /// </summary>
        public string ToTicket(int inJobCopies = -1, string inFileName = null)
        {
            string capText = null;
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("ToTicket", null);
            }
            // The template has a {0} slot inside psf:PrintTicket where the capability fragments
            // go.
            var jobTemplateStart = "<psf:JobDefinition xmlns:psf='http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework' xmlns:psk='http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><psf:PrintTicket><psk:JobName>";
            // Without a file name the job name is "Printing_" plus the current tick count, so
            // repeated jobs get different names.
            string jobName = inFileName != null ? inFileName : "Printing_" + DateTime.Now.Ticks;
            // HTML-encoding keeps the name valid inside the XML, and doubling braces stops
            // string.Format from reading them as placeholders: "a{b}" becomes "a{{b}}" and comes
            // out as "a{b}".
            jobName = WebUtility.HtmlEncode(jobName).Replace("{", "{{").Replace("}", "}}");
            string outValue = jobTemplateStart + jobName + "</psk:JobName>{0}</psf:PrintTicket></psf:JobDefinition>";
            try
            {
                capText = string.Empty;
                //Loop through our printers capabilities
                foreach (PrinterCapability cap in this.Printer.Capabilities)
                {
                    // A failing capability is logged and skipped, so one bad value does not lose
                    // the whole ticket.
                    try
                    {
                        if (Debugger.DebuggingIsActive && e != null) e.Information("Working on capability: " + cap.Name);
                        // The configured value is read by capability name through the accessor;
                        // the capability turns it into ticket XML, and an empty result adds
                        // nothing.
                        string cfgCapValue = this.Capabilites[cap.Name];
                        if (Debugger.DebuggingIsActive && e != null) e.Information("CFG Value: " + cfgCapValue);

                        string capValue = cap.ToTicket(cfgCapValue);
                        if (Debugger.DebuggingIsActive && e != null) e.Information("Result: " + capValue);
                        if (!string.IsNullOrEmpty(capValue))
                        {
                            capText = capText + "\r\n" + capValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && e != null) e.Error("Error ToTicket: " + cap.Name, ex);
                    }
                }
                // Each fragment is added with a leading CRLF, so trimming removes the outer line
                // breaks; with no fragments the slot is filled with an empty string and the ticket
                // holds only the job name.
                capText = capText.Trim("\r\n".ToCharArray());
                if (!string.IsNullOrEmpty(capText))
                {
                    outValue = string.Format(outValue, "\r\n" + capText);
                }
                else
                {
                    outValue = string.Format(outValue, capText);
                }

                if (Debugger.DebuggingIsActive && e != null) e.Information("Printer Configration.ToTieket() Result:\r\n" + outValue);

            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && e != null) e.Error("PrinterConfiguration.ToTicket error", ex);

            }
            finally
            {
                if (Debugger.DebuggingIsActive && e != null)
                {
                    e.StopMemberDebugging("ToTicket.End");
                }
            }
            return outValue;
        }
        public string ToJson(int inJobCopies = -1)
        {
            // Joins each capability's ToJson fragment with CRLF and wraps the result in braces;
            // with no fragments it returns an empty string rather than "{}". Unlike ToTicket,
            // nothing here catches exceptions.
            string outValue = string.Empty;
            string capText = null;
            capText = string.Empty;
            string capValue;

            string cfgCapValue;
            foreach (PrinterCapability cap in this.Printer.Capabilities)
            {
                cfgCapValue = this.Capabilites[cap.Name];
                capValue = cap.ToJson(cfgCapValue);
                if (!string.IsNullOrEmpty(capValue))
                {
                    capText = capText + "\r\n" + capValue;
                }
            }
            capText = capText.Trim("\r\n".ToCharArray());
            if (!string.IsNullOrEmpty(capText))
            {
                outValue = "{" + capText + "}";
            }

            return outValue;
        }
        internal string GetPrinterConfigurationAccessToken()
        {
            // The token lookup is keyed by the decoded UserName.
            return TokenManager.Instance.GetAccessToken(this.UserName);
        }

        // *** setting property
        private object GetPropertyValue(Type inType, object obj)
        {
            // Converts text to a value of the target type. Three enum types become a bool: the
            // name is parsed ignoring case, and a member whose number is non-zero gives true, zero
            // gives false. Other enums are parsed by exact name, other value types through their
            // static TryParse(string, out T), and all remaining types yield null.
            var t = inType;
            if ((inType == null))
            {
                t = obj.GetType();
            }

            if ((t == typeof(PDFPrinter.BoolParameter)) || (t == typeof(PDFPrinter.eColorMode)) || (t == typeof(PDFPrinter.eOrientation)))
            {
                return (int)System.Enum.Parse(inType, obj.ToString(), true) != 0;
            }
            else if (inType.IsEnum)
            {
                return System.Enum.Parse(inType, obj.ToString());
            }
            else if (inType.IsValueType)
            {
                // TryParse leaves its out argument at the type's default on failure, so "abc" for
                // an int gives 0 rather than an error.
                MethodInfo mt = inType.GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string), inType.MakeByRefType() }, null);
                object[] parms = new object[] { obj.ToString(), null };
                mt.Invoke(null, parms);
                return parms[1];
            }

            return null;
        }

        [MethodName("ApplyConfigurationValue")]
        public bool ApplyConfigurationValue(object inContainer, string inPropertyName, PrinterCapability inSourceCap, string inDataValueName)
        {
            // Sets one public instance property on inContainer from a capability value by
            // reflection, with the property name defaulting to the capability name. Returns true
            // once the property is found and set, and false when it is missing or setting fails,
            // unless Debugger.ThrowOnException rethrows.
            object setVal;
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("ApplyConfigurationValue", null);
            }
            string dbgExit = string.Empty;
            bool ret = false;
            try
            {
                if (string.IsNullOrEmpty(inPropertyName))
                    inPropertyName = inSourceCap.Name;

                if (Debugger.DebuggingIsActive && e != null) e.Information("Looking for the property: " + inPropertyName);
                PropertyInfo prop = inContainer.GetType().GetProperty(inPropertyName, BindingFlags.Public | BindingFlags.Instance);
                if ((prop != null))
                {
                    if (Debugger.DebuggingIsActive && e != null) e.Information("Property found");
                    setVal = null;
                    // xsd:string capabilities convert the text to the property's own type.
                    if ((inSourceCap.DataType == "xsd:string"))
                    {
                        if (Debugger.DebuggingIsActive && e != null) e.Information("The data type is a string: ");

                        setVal = GetPropertyValue(prop.PropertyType, inDataValueName);
                    }
                    else if ((inSourceCap.DataType == "psf:Value"))
                    {
                        if (Debugger.DebuggingIsActive && e != null) e.Information("The data type is a psf:Value: ");
                        // psf:Value capabilities assign the text as-is, with null becoming an
                        // empty string.
                        if (inDataValueName != null)
                        {
                            setVal = inDataValueName.ToString();
                        }
                        else
                        {
                            setVal = string.Empty;
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && e != null) e.Information("The data type is a " + inDataValueName);
                        // Other capabilities are lists of choices: the stored text is matched to
                        // an item's data value. An item's Tag object is assigned directly,
                        // otherwise its data value is converted to the capability's ReflectedType,
                        // and no match assigns null.
                        CapabilityItem itm = inSourceCap.GetCapabilityItemByValue(inDataValueName);
                        if (itm != null)
                        {
                            if (Debugger.DebuggingIsActive && e != null) e.Information("Item Found: " + itm.DisplayValue + " = " + itm.DataValue);
                            if (itm.Tag == null)
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("Getting enum value");
                                setVal = this.GetPropertyValue(inSourceCap.ReflectedType, itm.DataValue);
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("Data object Type: " + itm.Tag.GetType().FullName);
                                setVal = itm.Tag;
                            }
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && e != null) e.Information("Item null");
                            setVal = null;
                        }
                    }

                    if (Debugger.DebuggingIsActive && e != null) e.Information("Setting " + inDataValueName + " <" + setVal + ">");

                    // SetValue throws if setVal does not fit the property type; the catch below
                    // turns that into false.
                    prop.SetValue(inContainer, setVal, null);
                    ret = true;
                }
                else
                {
                    if (Debugger.DebuggingIsActive && e != null) e.Information("Property NOT found on object: " + inContainer.GetType().Name);
                }

                if (Debugger.DebuggingIsActive && e != null) dbgExit = "Return: " + ret.ToString();
                return ret;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && e != null)
                {

                    e.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        e.InnerError(inner);
                    }
                    e.LastException = ex;
                }
                // As in the string constructor, rethrows only when Debugger.ThrowOnException is
                // set; otherwise the caller just sees false.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && e != null) dbgExit = "Return: FALSE";
                return false;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && e != null)
                {
                    e.StopMemberDebugging(dbgExit);
                }
            }
        }

        #region PDF Configuration support
        [MethodName("ToPDFPrint")]
        public PdfPrint ToPDFPrint(bool VerifySettingsWithPrinter = false)
        {
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("ToPDFPrint", null);
            }
            string strCapabilityText = string.Empty;
            PdfPrint p = null;
            try
            {
                if (Debugger.DebuggingIsActive && e != null) e.Information("Creating configuration");
                p = new PdfPrint("<pdfprint-license-key>", PDFPrintPassCode);
                if (Debugger.DebuggingIsActive && e != null) e.Information("Configuration Created");

                // Used to support verify settings
                List<PrinterCapability> caps = null;
                if (!VerifySettingsWithPrinter)
                {
                    // caps is only filled when not verifying, and each later use of it sits behind
                    // the same flag.
                    caps = PDFPrinter.PDFCapabilities(null, e);
                }

                // Build our settings
                foreach (var nv in this.GetCapabilityValues())
                {
                    // cfgCapValue, read through the accessor, is what is parsed and checked;
                    // nv.Value, the raw stored text, is what ApplyConfigurationValue later
                    // receives.
                    string cfgCapValue = this.Capabilites[nv.Key];

                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Capability: " + nv.Key + " = " + nv.Value);


                    // Special processing for pdf properties
                    if ((nv.Key.ToLower() == "PrinterResolution".ToLower()
                        || nv.Key.ToLower() == nameof(PaperSource).ToLower()
                        || nv.Key.ToLower() == nameof(PaperSize).ToLower()))
                    {
                        // Three structured settings, matched ignoring case, are parsed by hand
                        // from "~"-separated text. They run outside the per-key try, so a
                        // malformed value throws into the outer catch and the whole method returns
                        // null.
                        if (nv.Key.ToLower() == "PrinterResolution".ToLower())
                        {
                            PrinterResolution pr = new PrinterResolution();
                            // Format Kind~X~Y: "High~600~600" sets Kind High, X 600 and Y 600; an
                            // unknown kind name leaves Kind at its default while X and Y are still
                            // set.
                            string[] prx = cfgCapValue.Split("~".ToCharArray());
                            System.Drawing.Printing.PrinterResolutionKind pkind;
                            if (Enum.TryParse(prx[0], out pkind)) pr.Kind = pkind;
                            pr.X = int.Parse(prx[1]);
                            pr.Y = int.Parse(prx[2]);
                            p.PrinterResolution = pr;
                        }
                        else if (nv.Key.ToLower() == nameof(PaperSource).ToLower())
                        {
                            PaperSource ps = new PaperSource();
                            // Format ?~RawKind~SourceName; the first field is not read, so
                            // "x~7~Tray 2" gives RawKind 7 and the name "Tray 2".
                            string[] prx = cfgCapValue.Split("~".ToCharArray());
                            ps.RawKind = int.Parse(prx[1]);
                            ps.SourceName = prx[2];
                            p.PaperSource = ps;
                        }
                        else if (nv.Key.ToLower() == nameof(PaperSize).ToLower())
                        {
                            PaperSize ps = new PaperSize();
                            // Format ?~RawKind~Height~Width~PaperName, with height before width:
                            // "A4~9~1169~827~A4" gives RawKind 9, Height 1169, Width 827 and the
                            // name "A4".
                            string[] prx = cfgCapValue.Split("~".ToCharArray());
                            ps.RawKind = int.Parse(prx[1]);
                            ps.Height = int.Parse(prx[2]);
                            ps.Width = int.Parse(prx[3]);
                            ps.PaperName = prx[4];
                            p.PaperSize = ps;
                        }
                    }
                    else
                    {
                        // PrintSetting must have the property
                        // or it'll throw an exception

                        try
                        {
                            // The key is tried first as a PdfPrint property name, then through the
                            // matching capability's TargetPropertyName. If no capability matches,
                            // GetProperty(null) throws and the catch below skips the key.
                            PropertyInfo prop = typeof(PdfPrint).GetProperty(nv.Key, BindingFlags.Public | BindingFlags.Instance);
                            if (prop == null)
                            {
                                string sTargetProp = null;

                                if (!VerifySettingsWithPrinter)
                                {
                                    foreach (PrinterCapability pcap in caps)
                                    {
                                        if (pcap.Name == nv.Key)
                                        {
                                            sTargetProp = pcap.TargetPropertyName;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // In verify mode the target name comes from the live printer's
                                    // capability of that name.
                                    sTargetProp = this.Printer.GetCapabilityByName(nv.Key).TargetPropertyName;
                                }

                                prop = typeof(PdfPrint).GetProperty(sTargetProp, BindingFlags.Public | BindingFlags.Instance);
                            }
                            // prop only decides whether the key is handled; the value is applied
                            // to tCaps.TargetPropertyName, which ApplyConfigurationValue replaces
                            // with the capability name when empty.
                            if (prop != null)
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("Cap Value: " + cfgCapValue);
                                PrinterCapability tCaps = null;


                                if (!VerifySettingsWithPrinter)
                                {
                                    foreach (PrinterCapability pcap in caps)
                                    {
                                        if (pcap.Name == nv.Key)
                                        {
                                            tCaps = pcap;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (this.Printer == null)
                                    {
                                        if (Debugger.DebuggingIsActive && e != null) e.Information("Printer == null");
                                        // Returning null here ends the whole conversion, not just
                                        // this key.
                                        return null;
                                    }
                                    tCaps = this.Printer.GetCapabilityByName(nv.Key);
                                }

                                if (tCaps != null)
                                {
                                    // Values the capability does not support are logged and left
                                    // out, so the PdfPrint keeps its default for that setting.
                                    if (tCaps.Supports(cfgCapValue))
                                    {
                                        if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Passed");
                                        this.ApplyConfigurationValue(p, tCaps.TargetPropertyName, tCaps, nv.Value);
                                    }
                                    else
                                    {
                                        if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Failed");
                                    }
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && e != null) e.Information("PDF Tickets null");
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("Unknown property [" + nv.Key + "], skipping");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (Debugger.DebuggingIsActive && e != null) e.Error("Error processing " + nv.Key + " <<Skipping>>", ex);

                        }
                    }
                }


                // Set last; an unset printer name throws here, and the catch returns null.
                p.PrinterName = this.ALVORIAPrinterName;
                if (Debugger.DebuggingIsActive && e != null)
                {
                    if (p != null)
                    {
                        strCapabilityText = "Returning:\r\n" + p.ToString();
                    }
                    else
                    {
                        strCapabilityText = "PDFConfig.ToJson() Returning NULL";
                    }
                }

                return p;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && e != null)
                {

                    e.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        e.InnerError(inner);
                    }
                    e.LastException = ex;
                }
                // Rethrows only when Debugger.ThrowOnException is set; otherwise null is returned
                // and the partly filled object is dropped.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && e != null)
                {
                    if (p != null)
                    {
                        strCapabilityText = "Return: FALSE";
                    }
                    else
                    {
                        strCapabilityText = "PDFConfig.ToJson() Returning NULL<< Exit with error>>";
                    }
                }

                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && e != null)
                {
                    e.StopMemberDebugging(strCapabilityText);
                }
            }
        }

        #endregion
        #region PrintIx - Printer Configuration Conversion
        public PrintIxPrinter ToPrintIxPrinter()
        {
            // Fetches the printer by id from a PrintIxService opened with the stored user name and
            // password, then copies supported capability values into its ALVORIAConfig, parsing
            // only PaperSize by hand. No catch surrounds the method, so errors outside the per-key
            // try, including a malformed PaperSize value, reach the caller.
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("ToPrintIxConfiguration", null);
            }
            PrintIxPrinter p = null;

            // PassWord is passed in its stored, URL-encoded form here, while the PrintNode and
            // Universal Print paths decode it first.
            p = new PrintIxService(this.UserName, this.PassWord)[this.ALVORIAPrinterId];
            if (Debugger.DebuggingIsActive)
            {
                if (e != null) e.Information("Creating configuration");
            }

            // This fixed capability list both names the target properties and decides which values
            // are supported.
            List<PrinterCapability> caps = PrintIxPrinter.PrintIxCapabilities(e);

            // Build our settings
            foreach (var nv in this.GetCapabilityValues())
            {
                string cfgCapValue = this.Capabilites[nv.Key];

                if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Capability: " + nv.Key + " = " + nv.Value);


                // Special processing for pdf properties
                if ((nv.Key.ToLower() == nameof(PaperSize).ToLower()))
                {
                    if (nv.Key.ToLower() == nameof(PaperSize).ToLower())
                    {
                        PaperSize ps = new PaperSize();
                        // Same ?~RawKind~Height~Width~PaperName format as in ToPDFPrint; the
                        // result is handed to SetPaperSize on the PrintIx config.
                        string[] prx = cfgCapValue.Split("~".ToCharArray());
                        ps.RawKind = int.Parse(prx[1]);
                        ps.Height = int.Parse(prx[2]);
                        ps.Width = int.Parse(prx[3]);
                        ps.PaperName = prx[4];
                        p.ALVORIAConfig.SetPaperSize(ps);
                    }
                }
                else
                {
                    // PrintSetting must have the property
                    // or it'll throw an exception

                    try
                    {
                        // A key must still match a PdfPrint property, directly or through the
                        // capability's TargetPropertyName, before its value is applied to the
                        // PrintIx config.
                        PropertyInfo prop = typeof(PdfPrint).GetProperty(nv.Key, BindingFlags.Public | BindingFlags.Instance);
                        if (prop == null)
                        {
                            string sTargetProp = null;
                            foreach (PrinterCapability pcap in caps)
                            {
                                if (pcap.Name == nv.Key)
                                {
                                    sTargetProp = pcap.TargetPropertyName;
                                    break;
                                }
                            }
                            prop = typeof(PdfPrint).GetProperty(sTargetProp, BindingFlags.Public | BindingFlags.Instance);
                        }
                        if (prop != null)
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                if (e != null) e.Information("Cap Value: " + cfgCapValue);
                            }
                            PrinterCapability targetCapability = null;
                            foreach (PrinterCapability pcap in caps)
                            {
                                if (pcap.Name == nv.Key)
                                {
                                    targetCapability = pcap;
                                    break;
                                }
                            }
                            if (targetCapability != null)
                            {
                                if (targetCapability.Supports(cfgCapValue))
                                {
                                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Passed");
                                    // Values are written to p.ALVORIAConfig, not to the printer
                                    // object itself.
                                    this.ApplyConfigurationValue(p.ALVORIAConfig, targetCapability.TargetPropertyName, targetCapability, nv.Value);
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Failed");
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("PDF Tickets null");
                            }
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && e != null) e.Information("Unknown property [" + nv.Key + "], skipping");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && e != null) e.Error("Error processing " + nv.Key + " <<Skipping>>", ex);

                    }
                }
            }
            return p;
        }

        #endregion
        #region PrintNode support
        internal PrintNodePrinter ToPrintNodePrinter()
        {
            // Finds the printer whose Id equals the stored id among those listed for the decoded
            // password, and copies supported capability values into its Options. No key is parsed
            // by hand here, and any exception outside the per-key try makes the method return
            // null.
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("ToPrintNodePrinter", null);
            }
            try
            {
                // UrlDecode undoes the single encoding stored by the PassWord setter or
                // UpdateToken; if decoding throws, the encoded text is used.
                var pw = PassWord;
                try
                {
                    pw = WebUtility.UrlDecode(PassWord);
                }
                catch { }

                // FirstOrDefault yields null when no listed printer has that id.
                PrintNodePrinter p = PrintNodeManager.Instance.GetPrinters(pw).FirstOrDefault((prt) => { return prt.Id == this.ALVORIAPrinterId; });
                if (Debugger.DebuggingIsActive)
                {
                    if (e != null) e.Information("Creating configuration");
                }

                // Used to support verify settings
                List<PrinterCapability> caps = PrintNodePrinter.PrintNodeCapabilities(e, p);

                // Build our settings
                foreach (var nv in this.GetCapabilityValues())
                {
                    string cfgCapValue = this.Capabilites[nv.Key];

                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Capability: " + nv.Key + " = " + nv.Value);

                    // PrintSetting must have the property
                    // or it'll throw an exception

                    try
                    {
                        // Same gating as ToPDFPrint: the key must map to a PdfPrint property,
                        // directly or through the capability's target name.
                        PropertyInfo prop = typeof(PdfPrint).GetProperty(nv.Key, BindingFlags.Public | BindingFlags.Instance);
                        if (prop == null)
                        {
                            string sTargetProp = null;

                            foreach (PrinterCapability pcap in caps)
                            {
                                if (pcap.Name == nv.Key)
                                {
                                    sTargetProp = pcap.TargetPropertyName;
                                    break;
                                }
                            }

                            prop = typeof(PdfPrint).GetProperty(sTargetProp, BindingFlags.Public | BindingFlags.Instance);
                        }
                        if (prop != null)
                        {
                            if (Debugger.DebuggingIsActive && e != null) e.Information("Cap Value: " + cfgCapValue);
                            PrinterCapability tCaps = null;

                            foreach (PrinterCapability pcap in caps)
                            {
                                if (pcap.Name == nv.Key)
                                {
                                    tCaps = pcap;
                                    break;
                                }
                            }

                            if (tCaps != null)
                            {
                                if (tCaps.Supports(cfgCapValue))
                                {
                                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Passed");
                                    // Values are written to p.Options.
                                    this.ApplyConfigurationValue(p.Options, tCaps.TargetPropertyName, tCaps, nv.Value);
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Failed");
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("PDF Tickets null");
                            }
                        }
                        else
                        {
                            if (Debugger.DebuggingIsActive && e != null) e.Information("Unknown property [" + nv.Key + "], skipping");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.DebuggingIsActive && e != null) e.Error("Error processing " + nv.Key + " <<Skipping>>", ex);

                    }
                }
                return p;
            }
            catch
            {
                // Any failure outside the per-key handling gives null instead of an exception.
                return null;
            }
        }
        #endregion

        #region Universal Print Printer Config

        public ALVORIA.MSGraphAPI.UniversalPrint.ALVORIAUniversalPrinter ToUniversalPrinter()
        {
            // Looks up, through MsGraphAPI, the printer whose PrinterId matches and wraps it in an
            // ALVORIAUniversalPrinter. It then applies capability values to the wrapper's
            // ALVORIAConfig, parsing PaperSize by hand, and returns null when an exception escapes
            // the per-key handling.
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("ToUniversalPrinterConfig", null);
            }
            try
            {
                var pw = PassWord;
                try
                {
                    pw = WebUtility.UrlDecode(PassWord);
                }
                catch { }

                // The decoded PassWord node, the same node UpdateToken writes, is what MsGraphAPI
                // receives.
                var api = new MsGraphAPI(pw);
                // When no printer matches, prt is null and is still passed to the wrapper.
                var prt = (from pms in api.Printers where pms.PrinterId == this.ALVORIAPrinterId select pms).FirstOrDefault();
                ALVORIAUniversalPrinter p = new ALVORIAUniversalPrinter(prt);

                if (Debugger.DebuggingIsActive)
                {
                    if (e != null) e.Information("Creating configuration");
                }

                // Used to support verify settings
                List<PrinterCapability> caps = ALVORIA.MSGraphAPI.UniversalPrint.ALVORIAUniversalPrinter.UnviersalPrintPDFCapabilities(e);

                // Build our settings
                foreach (var nv in this.GetCapabilityValues())
                {
                    string cfgCapValue = this.Capabilites[nv.Key];

                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Capability: " + nv.Key + " = " + nv.Value);


                    // Special processing for pdf properties
                    if ((nv.Key.ToLower() == nameof(PaperSize).ToLower()))
                    {
                        if (nv.Key.ToLower() == nameof(PaperSize).ToLower())
                        {
                            PaperSize ps = new PaperSize();
                            // Same ?~RawKind~Height~Width~PaperName format as above; it runs
                            // outside the per-key try, so a malformed value ends in the outer
                            // catch and a null result.
                            string[] prx = cfgCapValue.Split("~".ToCharArray());
                            ps.RawKind = int.Parse(prx[1]);
                            ps.Height = int.Parse(prx[2]);
                            ps.Width = int.Parse(prx[3]);
                            ps.PaperName = prx[4];
                            p.ALVORIAConfig.SetPaperSize(ps);
                        }
                    }
                    else
                    {
                        // PrintSetting must have the property
                        // or it'll throw an exception

                        try
                        {
                            // The key must map to a PdfPrint property, directly or through the
                            // capability's target name, before its value is applied to the
                            // Universal Print config.
                            PropertyInfo prop = typeof(PdfPrint).GetProperty(nv.Key, BindingFlags.Public | BindingFlags.Instance);
                            if (prop == null)
                            {
                                string sTargetProp = null;

                                foreach (PrinterCapability pcap in caps)
                                {
                                    if (pcap.Name == nv.Key)
                                    {
                                        sTargetProp = pcap.TargetPropertyName;
                                        break;
                                    }
                                }

                                prop = typeof(PdfPrint).GetProperty(sTargetProp, BindingFlags.Public | BindingFlags.Instance);
                            }
                            if (prop != null)
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("Cap Value: " + cfgCapValue);
                                PrinterCapability tCaps = null;

                                foreach (PrinterCapability pcap in caps)
                                {
                                    if (pcap.Name == nv.Key)
                                    {
                                        tCaps = pcap;
                                        break;
                                    }
                                }

                                if (tCaps != null)
                                {
                                    if (tCaps.Supports(cfgCapValue))
                                    {
                                        if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Passed");
                                        // Values are written to p.ALVORIAConfig of the wrapper.
                                        this.ApplyConfigurationValue(p.ALVORIAConfig, tCaps.TargetPropertyName, tCaps, nv.Value);
                                    }
                                    else
                                    {
                                        if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Failed");
                                    }
                                }
                                else
                                {
                                    if (Debugger.DebuggingIsActive && e != null) e.Information("PDF Tickets null");
                                }
                            }
                            else
                            {
                                if (Debugger.DebuggingIsActive && e != null) e.Information("Unknown property [" + nv.Key + "], skipping");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (Debugger.DebuggingIsActive && e != null) e.Error("Error processing " + nv.Key + " <<Skipping>>", ex);

                        }
                    }
                }
                return p;
            }
            catch
            {

            }
            // Reached only through the empty catch above.
            return null;
        }
        #endregion
        #region Aspose printer support

        [MethodName("ToAsposePrint")]
        public System.Drawing.Printing.PrinterSettings ToAsposePrint(bool VerifySettingsWithPrinter = false)
        {
            IDebugger e = null;
            if (Debugger.DebuggingIsActive)
            {
                e = Debugger.UserDebugger.StartMemberDebugging("ToPDFPrint", null);
            }
            string strCapabilityText = string.Empty;
            System.Drawing.Printing.PrinterSettings p = null;
            try
            {
                if (Debugger.DebuggingIsActive && e != null) e.Information("Creating configuration");
                p = new System.Drawing.Printing.PrinterSettings();
                if (Debugger.DebuggingIsActive && e != null) e.Information("Configuration Created");

                // Used to support verify settings
                if (!VerifySettingsWithPrinter)
                {
                    // The returned list is discarded; the verification flag has no other effect in
                    // this method.
                    PDFPrinter.PDFCapabilities(null, e);
                }

                // Build our settings
                foreach (var nv in this.GetCapabilityValues())
                {
                    string cfgCapValue = this.Capabilites[nv.Key];

                    if (Debugger.DebuggingIsActive && e != null) e.Information("Ticket Capability: " + nv.Key + " = " + nv.Value);


                    // Special processing for pdf properties
                    if ((nv.Key.ToLower() == "PrinterResolution".ToLower()
                        || nv.Key.ToLower() == nameof(PaperSource).ToLower()
                        || nv.Key.ToLower() == nameof(PaperSize).ToLower()
                        || nv.Key.ToLower() == "Color".ToLower()
                        || nv.Key.ToLower() == "Copies".ToLower()
                        || nv.Key.ToLower() == "Orientation".ToLower()))
                    {
                        // Same Kind~X~Y format as ToPDFPrint; page-level settings go into
                        // DefaultPageSettings.
                        if (nv.Key.ToLower() == "PrinterResolution".ToLower())
                        {
                            PrinterResolution pr = new PrinterResolution();
                            string[] prx = cfgCapValue.Split("~".ToCharArray());
                            System.Drawing.Printing.PrinterResolutionKind pkind;
                            if (Enum.TryParse(prx[0], out pkind)) pr.Kind = pkind;
                            pr.X = int.Parse(prx[1]);
                            pr.Y = int.Parse(prx[2]);
                            p.DefaultPageSettings.PrinterResolution = pr;
                        }
                        else if (nv.Key.ToLower() == nameof(PaperSource).ToLower())
                        {
                            PaperSource ps = new PaperSource();
                            string[] prx = cfgCapValue.Split("~".ToCharArray());
                            ps.RawKind = int.Parse(prx[1]);
                            ps.SourceName = prx[2];
                            p.DefaultPageSettings.PaperSource = ps;
                        }
                        else if (nv.Key.ToLower() == nameof(PaperSize).ToLower())
                        {
                            PaperSize ps = new PaperSize();
                            string[] prx = cfgCapValue.Split("~".ToCharArray());
                            ps.RawKind = int.Parse(prx[1]);
                            ps.Height = int.Parse(prx[2]);
                            ps.Width = int.Parse(prx[3]);
                            ps.PaperName = prx[4];
                            p.DefaultPageSettings.PaperSize = ps;
                        }
                        else if (nv.Key.ToLower() == "Color".ToLower())
                        {
                            // Color turns colour on, BlackAndWhite and Grayscale both turn it off,
                            // and any other value leaves the default.
                            if (nv.Value.ToLower() == "Color".ToLower())
                            {
                                p.DefaultPageSettings.Color = true;
                            }
                            if (nv.Value.ToLower() == "BlackAndWhite".ToLower())
                            {
                                p.DefaultPageSettings.Color = false;
                            }
                            if (nv.Value.ToLower() == "Grayscale".ToLower())
                            {
                                p.DefaultPageSettings.Color = false;
                            }
                        }
                        else if (nv.Key.ToLower() == "Copies".ToLower())
                        {
                            // Convert.ToInt16 parses the stored text, "3" giving 3; non-numeric
                            // text throws into the outer catch, which returns null.
                            p.Copies = Convert.ToInt16(nv.Value);
                        }
                        else if (nv.Key.ToLower() == "Orientation".ToLower())
                        {
                            // Landscape and Portrait set the flag; other values leave it
                            // unchanged.
                            if (nv.Value.ToLower() == "Landscape".ToLower())
                            {
                                p.DefaultPageSettings.Landscape = true;
                            }
                            if (nv.Value.ToLower() == "Portrait".ToLower())
                            {
                                p.DefaultPageSettings.Landscape = false;
                            }
                        }
                    }
                }

                // Set last, as in ToPDFPrint; an unset name throws and leads to a null result.
                p.PrinterName = this.ALVORIAPrinterName;
                if (Debugger.DebuggingIsActive && e != null)
                {
                    if (p != null)
                    {
                        strCapabilityText = "Returning:\r\n" + p.ToString();
                    }
                    else
                    {
                        strCapabilityText = "PDFConfig.ToJson() Returning NULL";
                    }
                }

                return p;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && e != null)
                {

                    e.Error(ex);
                    for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    {
                        e.InnerError(inner);
                    }
                    e.LastException = ex;
                }
                // Rethrows only when Debugger.ThrowOnException is set; otherwise the settings
                // built so far are dropped and null is returned.
                if (Debugger.ThrowOnException)
                {
                    throw ex;
                }
                if (Debugger.DebuggingIsActive && e != null)
                {
                    if (p != null)
                    {
                        strCapabilityText = "Return: FALSE";
                    }
                    else
                    {
                        strCapabilityText = "PDFConfig.ToJson() Returning NULL<< Exit with error>>";
                    }
                }

                return null;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && e != null)
                {
                    e.StopMemberDebugging(strCapabilityText);
                }
            }
        }
        #endregion
    }
}

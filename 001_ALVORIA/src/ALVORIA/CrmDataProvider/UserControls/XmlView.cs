/*
 * Renders an XmlDocument into this RichTextBox as coloured, indented markup. Setting Xml or
 * XmlText, calling LoadXml, or changing IndentCharacter or Indenting stores the new value and then
 * calls Render. Render clears the box and sends each top-level node of the document to a private
 * renderer chosen by node type. The renderers set SelectionColor and SelectionFont and then assign
 * SelectedText, so the order of those assignments is the order of the output. RenderElement
 * recurses into child elements one indent level deeper, and each level is written as
 * _indentString, which SetIndenting builds. Validate works the other way, parsing the box's
 * current Text back into the document.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace ALVORIA.CrmDataProvider.UserControls
{
    public class XmlView : RichTextBox
    {
        #region Private Properties

        /// <summary>
        /// The document being shown. While it is null, Render leaves the control empty.
        /// </summary>
        private XmlDocument _xml = null;
        /// <summary>
        /// _indentString is a cached value derived from _indent and _indenting, and SetIndenting
        /// must rebuild it whenever either one changes. The defaults agree with each other: one Tab
        /// gives one "\t".
        /// </summary>
        private IndentFormatting _indent = IndentFormatting.Tab;
        private string _indentString = "\t";
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private Container _compCont;
        private bool _showXmlValue = false;
        /// <summary>
        /// Written before and after every attribute value. It only changes how values look, not how
        /// the document is parsed.
        /// </summary>
        private char _quote = '\'';
        /// <summary>
        /// The number of indent characters written for each nesting level.
        /// </summary>
        private int _indenting = 1;
        #endregion

        #region Constructors

        public XmlView()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties

        [Description("The character to use when indenting child nodes.")]
        [Category("Formatting")]
        public IndentFormatting IndentCharacter
        {
            get { return _indent; }
            set
            {

                _indent = value;

                // The indent string is rebuilt before Render so that the new render already uses
                // it.
                SetIndenting();

                Render();
            }
        }

        [Category("Formatting")]
        [Description("The number of characters to use when indenting child nodes.")]
        public int Indenting
        {
            get { return _indenting; }
            set
            {
                _indenting = value;

                // A value of zero or less gives an empty indent string, so nested content is not
                // indented at all.
                SetIndenting();

                Render();
            }
        }

        [Browsable(false)]
        public XmlDocument Xml
        {
            get { return _xml; }
            set
            {
                _xml = value;
                Render();
            }
        }

        [DefaultValue(false)]
        public bool ShowXmlValue
        {
            get { return _showXmlValue; }
            set
            {
                // Nothing is re-rendered here, so the change shows up only at the next Render.
                _showXmlValue = value;
            }
        }
        [DefaultValue('\'')]
        public char XmlQuote
        {
            get { return _quote; }
            set
            {
                // As with ShowXmlValue, the new quote appears only after the next Render.
                _quote = value;
            }
        }

        [Description("The text of the XML document to be rendered.")]
        [Category("Data")]
        public string XmlText
        {
            get
            {
                // A missing document reads back as an empty string, never as null.
                if (_xml == null) return string.Empty;

                return _xml.OuterXml;
            }
            set
            {
                // Invalid XML is swallowed. The text is parsed into a new document, which replaces
                // _xml only once it has loaded, so Xml and XmlText keep the previous document and
                // the control is not re-rendered.
                try
                {
                    // Null or empty text clears the document, and the Render below then empties
                    // the control.
                    if (!string.IsNullOrEmpty(value))
                    {
                        XmlDocument xml = new XmlDocument();

                        xml.LoadXml(value);

                        _xml = xml;
                    }
                    else
                        _xml = null;

                    Render();
                }
                catch { }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _compCont != null)
            {
                // The container is disposed only on explicit disposal, not when called from a
                // finalizer.
                _compCont.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _compCont = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Loads an Xml Document from the specific filename, and then renders the XML in the control.
        /// </summary>
        /// <param name="filename">Filename to Xml file to load.</param>
        public void LoadXml(string filename)
        {
            // _xml is replaced before Load runs. If Load throws, the exception reaches the caller
            // and Render is not called.
            _xml = new XmlDocument();

            _xml.Load(filename);

            Render();
        }

        /// <summary>
        /// Loads an Xml Document from the specific stream, and then renders the XML in the control.
        /// </summary>
        /// <param name="stream">Xml stream to render.</param>
        public virtual void LoadXml(System.IO.Stream stream)
        {
            // Works the same way as the filename overload, and it is virtual so subclasses can
            // change how streams are loaded.
            _xml = new XmlDocument();

            _xml.Load(stream);

            Render();
        }

        /// <summary>
        /// Validates the contents of the control to ensure that it is valid XML. Rendering is not done, unless
        /// specified by the optional parameter.
        /// </summary>
        /// <param name="doRender">Optional true/false value to determine whether the the valid XML should be rendered or not.</param>
        /// <returns></returns>
        public bool Validate(bool doRender = false)
        {
            // An empty box returns false and leaves _xml untouched.
            if (string.IsNullOrEmpty(Text)) return false;

            try
            {
                // An existing document is reused, and LoadXml replaces its whole content with the
                // parsed Text.
                if (_xml == null) _xml = new XmlDocument();

                _xml.LoadXml(Text);

                // Rendering is optional, so a successful validation does not reformat what the
                // user typed unless asked to.
                if (doRender) Render();

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renders the current Xml Document in the control.
        /// </summary>
        public void Render()
        {
            // Clear leaves the caret at the start. Each SelectedText assignment inserts text at
            // the caret and moves the caret past it, so the pieces add up in the order they are
            // written.
            Clear();

            if (_xml != null)
            {
                // Only the document's direct children are handled here, and element subtrees are
                // walked by RenderElement.
                foreach (XmlNode node in _xml.ChildNodes)
                {
                    switch (node.NodeType)
                    {
                            
                        case XmlNodeType.ProcessingInstruction:
                            // Written by the two-argument RenderText as "<name>value</name>" on
                            // its own line.
                            RenderText(node, 0);
                            break;
                            
                        case XmlNodeType.Element:
                            RenderElement(node, 0);
                            break;

                        case XmlNodeType.XmlDeclaration:
                            // RenderDeclaration shows the value between <? and ?>, followed by a
                            // line break.
                            RenderDeclaration(node, 0);
                            break;

                        case XmlNodeType.Comment:
                            RenderNode(node, 0);
                            break;

                        case XmlNodeType.DocumentType:
                            // The one-argument overload writes the node's OuterXml padded with
                            // spaces, with no indent and no line break.
                            RenderNode(node);
                            break;

                        default:
                            // Node types not handled above are written in green with their type
                            // and value, and no line break follows.
                            SelectionColor = Color.Green;

                            SelectedText = string.Format("Unsupported NodeType: {0}, value - {1}", node.NodeType, node.Value);
                            break;
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        private void RenderDeclaration(XmlNode node, int indentLevel)
        {
            for (int i = 0; i < indentLevel; i++)
            {
                SelectedText = _indentString;
            }

            SelectionColor = Color.Blue;
            SelectedText = "<?";

            // The current family is kept so that, once the value has been written in Courier New,
            // the closing marker goes back to the earlier font.
            FontFamily fam = SelectionFont.FontFamily;

            SelectionFont = new Font("Courier New", SelectionFont.Size);

            SelectionColor = Color.Black;
            SelectedText = string.Format(" {0} ", node.Value);

            // The indent string is written a second time here, after the value and before "?>".
            for (int i = 0; i < indentLevel; i++)
            {
                SelectedText = _indentString;
            }

            SelectionFont = new Font(fam, SelectionFont.Size);
            SelectionColor = Color.Blue;
            SelectedText = "?>\r\n";
        }

        private void RenderNode(XmlNode node, int indentLevel)
        {
            for (int i = 0; i < indentLevel; i++)
            {
                SelectedText = _indentString;
            }

            SelectionColor = Color.Blue;
            SelectedText = "<!--";

            // As in RenderDeclaration, the family is saved so the font can be restored after the
            // monospaced body.
            FontFamily fam = SelectionFont.FontFamily;

            SelectionFont = new Font("Courier New", SelectionFont.Size);

            SelectionColor = Color.Gray;
            // The comment body is written in gray Courier New between the blue markers.
            SelectedText = node.Value;

            SelectionFont = new Font(fam, SelectionFont.Size);
            SelectionColor = Color.Blue;
            SelectedText = "-->\r\n";
        }

        private void RenderElement(XmlNode element, int indentLevel)
        {
            // An element whose only child is a text node is written on one line. For example,
            // <name>Bob</name> gets no line break after ">" and no indent before "</".
            bool valueOnly = (element.ChildNodes.Count == 1 && element.ChildNodes[0].NodeType == XmlNodeType.Text);

            for (int i = 0; i < indentLevel; i++)
            {
                SelectedText = _indentString;
            }

            SelectionColor = Color.Blue;
            SelectedText = "<";

            SelectionColor = Color.Firebrick;
            SelectedText = element.Name;

            //Style the element 
            if (element.Attributes.Count > 0)
            {
                // The first pass only finds out whether the element has any attribute named id,
                // compared case-insensitively.
                bool fndId = false;

                foreach (XmlAttribute attr in element.Attributes)
                {
                    if (attr.Name.ToLower() != "id") continue;

                    fndId = true;

                    break;
                }

                foreach (XmlAttribute attr in element.Attributes)
                {
                    // Because || binds tighter than ?:, this reads as (named id, or name contains
                    // "path", case-sensitively) ? fndId : false. With <x id='1' xpath='a'> both
                    // attributes are red, while with <x xpath='a'> neither is.
                    bool accentAttribute = attr.Name.ToLower() == "id" ||
                                            attr.Name.IndexOf("path") >= 0 ? fndId : false;

                    if (!accentAttribute)
                        SelectionColor = Color.Firebrick;
                    else
                        SelectionColor = Color.Red;

                    SelectedText = string.Format(" {0}", attr.Name); SelectionColor = Color.Blue;
                    SelectedText = "=" + XmlQuote.ToString();

                    if (!accentAttribute)
                        SelectionColor = Color.Black;
                    else
                        SelectionColor = Color.Red;

                    // The attribute value is written in bold, and the font goes back to regular at
                    // the reset below.
                    SelectionFont = new Font(SelectionFont.FontFamily, SelectionFont.Size, FontStyle.Bold);

                    // When ShowXmlValue is set, the value is written HTML-attribute-encoded (for
                    // example & becomes &amp;). Otherwise the raw value is written.
                    if (ShowXmlValue)
                        SelectedText = System.Web.HttpUtility.HtmlAttributeEncode(attr.Value);
                    else
                        SelectedText = attr.Value;

                    SelectionFont = new Font(SelectionFont.FontFamily, SelectionFont.Size, FontStyle.Regular);

                    SelectionColor = Color.Blue; SelectedText = XmlQuote.ToString();
                }
            }
            SelectionColor = Color.Blue;

            // Elements with children get an open tag here and a close tag after their children,
            // while empty elements get "/>".
            if (element.HasChildNodes)
            {
                SelectedText = ">";

                if (!valueOnly)
                {
                    SelectedText = "\r\n";
                }
            }
            else
            {
                SelectedText = "/>";

                // A self-closing element is followed by a line break only when it is nested, so an
                // empty root element ends without one.
                if (indentLevel > 0)
                {
                    SelectedText = "\r\n";
                }
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Element:
                        RenderElement(node, indentLevel + 1);
                        break;

                    case XmlNodeType.Text:
                        // The second argument is true only when the text is the element's single
                        // child, which is the valueOnly case. Text mixed with other nodes gets its
                        // own indented line.
                        RenderText(node, element.ChildNodes.Count == 1, indentLevel + 1);
                        break;

                    case XmlNodeType.CDATA:
                        // The one-argument RenderText prints the section between <![CDATA[ and ]]>.
                        RenderText(node);
                        break;

                    case XmlNodeType.ProcessingInstruction:
                        RenderText(node, indentLevel + 1);
                        break;

                    case XmlNodeType.Comment:
                        RenderNode(node, indentLevel + 1);
                        break;

                    default:
                        SelectionColor = Color.Green;

                        SelectedText = string.Format("Unsupported NodeType: {0}, value - {1}", node.NodeType, node.Value);
                        break;
                }
            }

            if (element.HasChildNodes)
            {
                // Only multi-line elements get an indented close tag, and inline ones close
                // straight after their value.
                if (!valueOnly)
                {
                    for (int i = 0; i < indentLevel; i++)
                    {
                        SelectedText = _indentString;
                    }
                }

                SelectionColor = Color.Blue;
                SelectedText = "</";
                SelectionColor = Color.Firebrick;
                SelectedText = element.Name;
                SelectionColor = Color.Blue;
                SelectedText = ">";

                // As with self-closing elements, the close tag of a top-level element has no
                // trailing line break.
                if (indentLevel > 0)
                {
                    SelectedText = "\r\n";
                }
            }
        }

        private void RenderText(XmlNode element, int indentLevel)
        {
            for (int i = 0; i < indentLevel; i++)
            {
                SelectedText = _indentString;
            }

            SelectionColor = Color.Blue;
            // Writes the node's Name and Value wrapped as an open and close tag pair, followed by
            // a line break.
            SelectedText = string.Format("<{0}>{1}</{0}>\r\n", element.Name, element.Value);

        }

        private void RenderText(XmlNode element, bool valueOnly, int indentLevel)
        {
            // Inline text sits between the open and close tags with no indent and no line break
            // around it.
            if (!valueOnly)
            {
                for (int i = 0; i < indentLevel; i++)
                {
                    SelectedText = _indentString;
                }
            }
            SelectionColor = Color.Black;
            SelectionFont = new Font(SelectionFont.FontFamily, SelectionFont.Size, FontStyle.Bold);

            // With ShowXmlValue set, the node's OuterXml is written, which is the escaped form of
            // the text. Otherwise the unescaped Value is written.
            if (ShowXmlValue)
                SelectedText = element.OuterXml;
            else
                SelectedText = element.Value;

            SelectionFont = new Font(SelectionFont.FontFamily, SelectionFont.Size, FontStyle.Regular);

            if (!valueOnly)
            {
                SelectedText = "\r\n";
            }
        }

        private void RenderText(XmlNode node)
        {
            SelectionColor = Color.Blue;

            // CDATA is written inline, with no indent and no line break.
            SelectedText = string.Format("<![CDATA[{0}]]>", node.Value);
        }

        private void RenderNode(XmlNode node)
        {
            SelectionColor = Color.Blue;

            SelectedText = string.Format(" {0} ", node.OuterXml);
        }

        private void SetIndenting()
        {
            // The string is rebuilt from empty each time, so repeated calls never stack
            // indentation.
            _indentString = string.Empty;
            for (int i = 0; i < _indenting; i++)
            {
                // Tab adds "\t", Off adds nothing and anything else adds a space. For example,
                // Space with Indenting 4 gives four spaces, and Off gives an empty string whatever
                // the count.
                _indentString += _indent == IndentFormatting.Tab ? "\t" : _indent == IndentFormatting.Off ? string.Empty : " ";
            }
        }
        #endregion

        #region Indent Formatting Enum

        /// <summary>
        /// Enumeration type used to set indenting preference.
        /// </summary>
        public enum IndentFormatting : int
        {
            /// <summary>The '\t' character.</summary>
            Tab = 0,

            /// <summary>The ' ' character.</summary>
            Space = 1,

            /// <summary>No indent character.</summary>
            Off = 2
        }
        #endregion
    }
}

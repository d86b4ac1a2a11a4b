/*
 * Prepares FetchXML for paged retrieval. The string overload parses the query with no external
 * resolver. The document overload adds page, count and an optional paging-cookie to the root
 * element and serializes it back to a string.
 */
namespace ALVORIA.LormeLix
{
    using System;
    using System.IO;
    using System.Text;
    using Microsoft.Xrm.Sdk;
    using System.Xml;

    public class Helper
    {
        public static string CreateXml(string xml, string cookie, int page, int count)
        {
            StringReader stringReader = new StringReader(xml);
            XmlTextReader reader = new XmlTextReader(stringReader);
            // A null resolver keeps external DTDs and entities from being loaded during parsing.
            reader.XmlResolver = null;

            // Load document
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);

            return CreateXml(doc, cookie, page, count);
        }

        public static string CreateXml(XmlDocument doc, string cookie, int page, int count)
        {
            XmlAttributeCollection attrs = doc.DocumentElement.Attributes;

            // Without a cookie, paging relies on the page attribute alone.
            if (cookie != null)
            {
                XmlAttribute pagingAttr = doc.CreateAttribute("paging-cookie");
                pagingAttr.Value = cookie;
                attrs.Append(pagingAttr);
            }

            XmlAttribute pageAttr = doc.CreateAttribute("page");
            pageAttr.Value = System.Convert.ToString(page);
            // XmlAttributeCollection.Append replaces an attribute of the same name, so
            // count="5000" in the query becomes count="1000" instead of a duplicate.
            attrs.Append(pageAttr);

            XmlAttribute countAttr = doc.CreateAttribute("count");
            countAttr.Value = System.Convert.ToString(count);
            attrs.Append(countAttr);

            StringBuilder sb = new StringBuilder(1024);
            StringWriter stringWriter = new StringWriter(sb);

            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            doc.WriteTo(writer);
            writer.Close();

            return sb.ToString();
        }
    }
}

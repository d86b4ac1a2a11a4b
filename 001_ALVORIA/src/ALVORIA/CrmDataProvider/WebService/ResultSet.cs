/*
 * Turns an entity collection into an XML document by appending one ResultSetHelper built from it.
 * The helper is given this document, and a chosen culture is kept for its use.
 */
using Microsoft.Xrm.Sdk;
using System.Globalization;
using System.Xml;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Represents the 'result' node of a fetchxml query
    /// </summary>
    public class ResultSet : XmlDocument
    {
        CultureInfo ci = CultureInfo.CurrentCulture;

        /// <summary>
        /// Passing an empty culture name yields the invariant culture.
        /// </summary>
        internal static readonly CultureInfo SpecificCulture = CultureInfo.CreateSpecificCulture("");

        public ResultSet(Microsoft.Xrm.Sdk.EntityCollection inEC, CultureInfo ci = null)
        {
            if (ci != null)
                this.ci = ci;            
            
            // The culture is assigned first so it is already set when the helper receives this
            // document.
            AppendChild(new ResultSetHelper(inEC, this));
        }

        internal CultureInfo Culture { get { return ci; } set { ci = value; } }

        public static explicit operator ResultSet(EntityCollection ec)
        {
            // Casting always uses the current culture, since no culture can be passed.
            return new ResultSet(ec);
        }

    }
}

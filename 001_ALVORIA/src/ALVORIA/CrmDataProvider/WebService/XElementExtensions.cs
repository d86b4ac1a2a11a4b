using System.Linq;
using System.Xml.Linq;

namespace ALVORIA.CrmDataProvider.WebService
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Both elements have the same name and the same attributes with the same values, in any
        /// order; their children are not compared.
        /// </summary>
        public static bool IsIdentical(this XElement inElement, XElement inOther)
        {
            if (inElement == null || inOther == null)
                return inElement == inOther;
            if (inElement.Name != inOther.Name || inElement.Attributes().Count() != inOther.Attributes().Count())
                return false;
            return inElement.Attributes().All(a => (string)inOther.Attribute(a.Name) == a.Value);
        }
    }
}

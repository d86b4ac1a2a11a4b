using System.Data;

namespace CrmDataProvider.Translation
{
    /// <summary>
    /// The texts of one language as Translation reads them from its language file (language.xml):
    /// one table of translation rows, each the name of a control (the key) and its text.
    /// </summary>
    public class DSLanguage : DataSet
    {
        public DSLanguage() : base("DSLanguage")
        {
            DataTable table = Tables.Add("translation");
            DataColumn name = table.Columns.Add("name", typeof(string));
            table.Columns.Add("transtext", typeof(string));
            table.PrimaryKey = new[] { name };
        }
    }
}

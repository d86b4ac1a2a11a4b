/*
 * Plain holder for a lookup reference: id, numeric type, display name and schema name.
 */
using System;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class LookupValue
    {
        #region Constructors

        public LookupValue(Guid id, int type, string name, string inSchemaName)
        {
            ID = id;
            Name = name;
            Type = type;
            SchemaName = inSchemaName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The constructor leaves this unset, so it stays 0 until assigned.
        /// </summary>
        public int Dsc { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string SchemaName { get; set; }
        public int Type { get; set; }

        #endregion
    }
}

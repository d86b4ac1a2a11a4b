/*
 * Holds one display group of grouped DataContainer items, together with its div name, group name
 * and a flag for showing the count in the header.
 */
using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.CrmDataProvider.Licensing
{
    public class LicenseGroup
    {
        /// <summary>
        /// The groupings are stored as passed, without being enumerated.
        /// </summary>
        public LicenseGroup(string inDivName, string inGrpName, IEnumerable<IGrouping<string, DataContainer>> inData, bool inIncludeCountInHeader = false)
        {
            this.DivName = inDivName;
            this.GroupName = inGrpName;
            this.Data = inData;
            this.IncludeCountInHeader = inIncludeCountInHeader;
        }

        public IEnumerable<IGrouping<string, DataContainer>> Data { get; set; }
        public string GroupName { get; set; }
        public string DivName { get; set; }
        public bool IncludeCountInHeader { get; set; }
    }
}

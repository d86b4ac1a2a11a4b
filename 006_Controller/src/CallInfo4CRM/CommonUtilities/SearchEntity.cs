using System.Collections.Generic;

namespace CallInfo4CRM.CommonUtilities
{
    /// <summary>
    /// One CRM entity of a search configuration: the attributes searched on it, and whether it is
    /// a search target of the default configuration.
    /// </summary>
    public class SearchEntity
    {
        public List<string> SearchAttributes { get; set; } = new List<string>();

        public bool IsSearchTarget { get; set; }
    }
}

/*
 * Request parameters use_cdd and printerid, each held as a list of strings.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class Params
    {
        public List<string> use_cdd { get; set; }
        public List<string> printerid { get; set; }
    }
}

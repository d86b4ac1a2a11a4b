/*
 * Plain data holder for a request: a time, a list of users, params and one user.
 */
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class Request
    {
        public string time { get; set; }
        public List<string> users { get; set; }
        public Params @params { get; set; }
        public string user { get; set; }
    }
}

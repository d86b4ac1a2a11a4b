/*
 * Property bag for one access entry; with Newtonsoft's default mapping the JSON keys are the
 * public property names. Three backing fields are named unlike their properties: email is stored
 * in ____username, name in ____project_name and type in ____user_type.
 */
using Newtonsoft.Json;

namespace ALVORIA.CrmDataProvider.Printing.GoogleCloud
{
    public class Access
    {
        private string ____scope;
        private string ____membership;
        private string ____username;
        private string ____project_name;
        private string ____role;
        private string ____user_type;

        public string scope { get => ____scope; set => ____scope = value; }
        public string membership { get => ____membership; set => ____membership = value; }
        public string email { get => ____username; set => ____username = value; }
        public string name { get => ____project_name; set => ____project_name = value; }
        public string role { get => ____role; set => ____role = value; }
        public string type { get => ____user_type; set => ____user_type = value; }
    }
}

/*
 * Builds CRM data provider connections in five ways: an interactive login dialog, a stored
 * registry profile, explicit credentials, an XML settings file, or a tooling connection string.
 * The explicit-credential path runs through BuildCustomInitParameters to fill an InitParameters
 * object. The ProvidedParameters and Tooling paths pass their parameters to GetManagedConnection
 * and then to ResetConnection with the same object. The XML overload only reads values and
 * delegates to one of the other entry points.
 */
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.IO;
using System.Runtime;
using System.Xml.Linq;
using static ALVORIA.CrmDataProvider.Helper.Definitions;
using System.Linq;


namespace TemplateImportExport
{
    public static class Connect
    {
        /// <summary>
        /// Numeric values are fixed, and the XML overload accepts either these names or their
        /// numbers; BuildCustomInitParameters maps each member to the library's eCrmConnectionType.
        /// </summary>
        public enum ConnectionType
        {
            crmStandard = 0,
            crmHosted = 1,
            Online = 2,
        }

        private static bool _isEstablished { get; set; }
        /// <summary>
        /// Each call gets a fresh random ActiveProfile GUID, and the discovery URL is built by
        /// plain concatenation. For example, server "srv" and org "Sales" give
        /// "srv/Sales/XRMServices/2011/OrganizationData.svc", and a trailing slash on server would
        /// double the slash.
        /// </summary>
        private static InitParameters BuildCustomInitParameters(string server, string user, string passwd, string org, ConnectionType connectionType)
        {
            bool isHttpsConnection = false;
            // This is a case-sensitive substring test, so any server string containing "https"
            // anywhere turns on both HTTPS discovery and HTTPS connection, while "HTTPS" does not.
            if (server.Contains("https"))
            {
                isHttpsConnection = true;
            }

            var ip = new InitParameters();

            ip.ActiveProfile = Guid.NewGuid().ToString();

            ip.ForceClientConnection = true;
            ip.DiscoveryWebServiceUrl = server + "/" + org + "/XRMServices/2011/OrganizationData.svc";
            ip.CrmDiscoveryName = server;

            if (isHttpsConnection)
            {
                ip.HttpsDiscovery = true;
                ip.HttpsConnection = true;
            }
            else
            {
                ip.HttpsDiscovery = false;
                ip.HttpsConnection = false;
            }

            ip.UserName = user;
            ip.OrganisationName = org;
            ip.UserPassword = passwd;
            ip.TimeOut = 600000;
            // Only Online sets IsMSO365 to true. A value outside the three members matches no case
            // and leaves both properties unassigned.
            switch (connectionType)
            {
                case ConnectionType.crmStandard:
                    ip.CrmConnectionType = eCrmConnectionType.crmStandard;
                    ip.IsMSO365 = false;
                    break;
                case ConnectionType.crmHosted:
                    ip.CrmConnectionType = eCrmConnectionType.crmHosted;
                    ip.IsMSO365 = false;
                    break;
                case ConnectionType.Online:
                    ip.CrmConnectionType = eCrmConnectionType.crmLive;
                    ip.IsMSO365 = true;
                    break;
            }

            return ip;
        }





        /// <summary>
        /// With no parameters, the static login form shows title, detailHeader and details. When ip
        /// is supplied, the connection's own dialog is prefilled from ip and the three texts are
        /// ignored. Either way, the dialog's result becomes InitParameters before ResetConnection
        /// runs.
        /// </summary>
        public static ManagedConnection ConnectionDialog(InitParameters ip = null, string title = null, string detailHeader = null, string details = null)
        {

            if (ip != null)
            {
                var myManagedConnection = ManagedConnection.GetIsolatedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.PLATIN, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.PRODUCTION, false);
                var argInitParameters = myManagedConnection.ShowConnectionDialog(false, ip, false);
                myManagedConnection.InitParameters = argInitParameters;
                myManagedConnection.ResetConnection();
                return myManagedConnection;
            }

            var con = ManagedConnection.GetIsolatedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.PLATIN, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.PRODUCTION, false);
            InitParameters tempip = ALVORIA.CrmDataProvider.Forms.LoginFormCRM5.ShowConnectionDialog(false, ip, false, false, title, detailHeader, details);
            con.InitParameters = tempip;
            con.ResetConnection();

            return con;
        }

        /// <summary>
        /// Loads a stored profile by name under a fixed registry key, and unlike the other entry
        /// points it does not call ResetConnection.
        /// </summary>
        public static ManagedConnection Registry(string registryProfile)
        {

            return ManagedConnection.GetManagedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.PLATIN, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.PRODUCTION,
                "SOFTWARE\\ALVORIA EDV-Systeme\\Profiles\\" + registryProfile);

        }

        public static ManagedConnection ProvidedParameters(string server, string user, string passwd, string org, ConnectionType type)
        {
            InitParameters ip = BuildCustomInitParameters(server, user, passwd, org, type);
            var conn = ALVORIA.CrmDataProvider.ManagedConnection.GetManagedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.PLATIN, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.PRODUCTION, false, ip);
            conn.ResetConnection(ip);
            return conn;
        }

        /// <summary>
        /// Picks a strategy in priority order. A ConnectionDialog value of true opens the login
        /// dialog and ignores everything else. Otherwise a non-empty Registry value selects that
        /// profile, and otherwise the Parameters children are used. Names match case-sensitively,
        /// and the first match anywhere in the document wins.
        /// </summary>
        public static ManagedConnection ProvidedParameters(string pathToXml)
        {
            try
            {
                var xmlNodes = XDocument.Parse(File.ReadAllText(pathToXml)).Descendants();
                bool tooling = false;

                string registry = "";
                string server = "";
                string user = "";
                string password = "";
                string org = "";
                ConnectionType cType = ConnectionType.crmHosted;

                // Each lookup is null-conditional, so a file lacking a Registry, ConnectionDialog
                // or Parameters element, or any of the five parameter children, keeps the default
                // for that value.
                if (xmlNodes.Where(d => d.Name == "Registry").FirstOrDefault()?.Value != null)
                {
                    registry = xmlNodes.Where(d => d.Name == "Registry").FirstOrDefault().Value;
                }

                if (xmlNodes.Where(d => d.Name == "ConnectionDialog").FirstOrDefault()?.Value != null)
                {
                    // Convert.ToBoolean accepts only "true" or "false", in any case and with
                    // surrounding whitespace; any other text throws into the catch below.
                    tooling = Convert.ToBoolean(xmlNodes.Where(d => d.Name == "ConnectionDialog").FirstOrDefault().Value);
                }

                if (xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault()?.Descendants().Where(d => d.Name == "Server").FirstOrDefault()?.Value != null)
                {
                    server = xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault().Descendants().Where(d => d.Name == "Server").FirstOrDefault().Value;
                }

                if (xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault()?.Descendants().Where(d => d.Name == "Username").FirstOrDefault()?.Value != null)
                {
                    user = xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault().Descendants().Where(d => d.Name == "Username").FirstOrDefault().Value;
                }

                if (xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault()?.Descendants().Where(d => d.Name == "Password").FirstOrDefault()?.Value != null)
                {
                    password = xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault().Descendants().Where(d => d.Name == "Password").FirstOrDefault().Value;
                }

                if (xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault()?.Descendants().Where(d => d.Name == "Organization").FirstOrDefault()?.Value != null)
                {
                    org = xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault().Descendants().Where(d => d.Name == "Organization").FirstOrDefault().Value;
                }

                if (xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault()?.Descendants().Where(d => d.Name == "ConnectionType").FirstOrDefault()?.Value != null)
                {
                    // If the text is neither a member name nor a number, TryParse sets cType to
                    // crmStandard, not the crmHosted set above. An unlisted number such as "7"
                    // parses and reaches the unmatched switch.
                    Enum.TryParse(xmlNodes.Where(d => d.Name == "Parameters").FirstOrDefault().Descendants().Where(d => d.Name == "ConnectionType").FirstOrDefault().Value, out cType);
                }

                ManagedConnection con = null;
                if (tooling)
                {
                    con = ConnectionDialog();
                }
                else if (!string.IsNullOrEmpty(registry))
                {
                    con = Registry(registry);
                }
                else if (server != null && user != null && password != null && org != null)
                {
                    con = ProvidedParameters(server, user, password, org, cType);
                }


                return con;

            }
            catch (Exception e)
            {
                // Callers get a plain Exception with the original message, whatever failed:
                // reading the file, parsing the XML, converting the boolean or opening the
                // connection.
                throw new Exception(e.Message);
            }

        }

        /// <summary>
        /// Skips BuildCustomInitParameters, so the caller's object is used as given both to create
        /// the connection and to reset it.
        /// </summary>
        public static ManagedConnection ProvidedParameters(InitParameters parameters)
        {
            var connection = ALVORIA.CrmDataProvider.ManagedConnection.GetManagedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.PLATIN, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.PRODUCTION, false, parameters);
            connection.ResetConnection(parameters);
            return connection;
        }

        public static ManagedConnection Tooling(string connectionString)
        {
            var initParameters = new InitParameters();
            initParameters.ToolingConnectionEnabled = true;
            initParameters.ToolingConnectionString = connectionString;
            // The discovery URL is set to an empty string rather than left at its default.
            initParameters.DiscoveryWebServiceUrl = "";
            var connection = ALVORIA.CrmDataProvider.ManagedConnection.GetManagedConnection(ALVORIA.CrmDataProvider.Titan.Settings.eProduct.PLATIN, ALVORIA.CrmDataProvider.Titan.Settings.eProductType.PRODUCTION, false, initParameters);
            connection.ResetConnection(initParameters);
            return connection;
        }

    }
}

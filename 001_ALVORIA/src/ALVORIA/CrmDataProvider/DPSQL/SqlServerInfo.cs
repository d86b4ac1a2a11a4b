using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ALVORIA.CrmDataProvider.DPSQL
{
    /// <summary>
    /// A SQL Server instance found through the SQL Server Browser service (UDP 1434), with the
    /// catalogs it holds.
    /// </summary>
    public class SqlServerInfo
    {
        private const int BrowserPort = 1434;
        private StringCollection catalogs;

        public string ServerName { get; private set; }
        public string InstanceName { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// Asks every SQL Server Browser of the local network (broadcast).
        /// </summary>
        public static SqlServerInfo[] EnumerateServers()
        {
            return Enumerate(new IPEndPoint(IPAddress.Broadcast, BrowserPort), 0x02);
        }

        /// <summary>
        /// Asks the SQL Server Browser of one host for its instances.
        /// </summary>
        public static SqlServerInfo[] EnumerateServers(string inAddress)
        {
            IPAddress address;
            if (!IPAddress.TryParse(inAddress, out address))
                address = Dns.GetHostAddresses(inAddress)[0];
            return Enumerate(new IPEndPoint(address, BrowserPort), 0x03);
        }

        private static SqlServerInfo[] Enumerate(IPEndPoint inTarget, byte inRequest)
        {
            var found = new List<SqlServerInfo>();
            using (var udp = new UdpClient())
            {
                udp.EnableBroadcast = true;
                udp.Client.ReceiveTimeout = 2000;
                try
                {
                    udp.Send(new[] { inRequest }, 1, inTarget);
                    while (true)
                    {
                        IPEndPoint from = null;
                        byte[] reply = udp.Receive(ref from);
                        // 0x05, two length bytes, then "ServerName;A;InstanceName;B;...;;" per instance
                        if (reply.Length > 3 && reply[0] == 0x05)
                            found.AddRange(Parse(Encoding.ASCII.GetString(reply, 3, reply.Length - 3)));
                    }
                }
                catch (SocketException)
                {
                    // the timeout after the last answer, or no network to ask
                }
            }
            return found.ToArray();
        }

        internal static List<SqlServerInfo> Parse(string inReply)
        {
            var servers = new List<SqlServerInfo>();
            foreach (string instance in inReply.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = instance.Split(';');
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i + 1 < parts.Length; i += 2)
                    values[parts[i]] = parts[i + 1];
                string name;
                if (!values.TryGetValue("ServerName", out name))
                    continue;
                string inst, version;
                values.TryGetValue("InstanceName", out inst);
                values.TryGetValue("Version", out version);
                servers.Add(new SqlServerInfo { ServerName = name, InstanceName = inst, Version = version });
            }
            return servers;
        }

        /// <summary>
        /// The databases of the instance, read with the current Windows account; empty when it
        /// cannot connect.
        /// </summary>
        public StringCollection Catalogs
        {
            get
            {
                if (catalogs == null)
                {
                    catalogs = new StringCollection();
                    try
                    {
                        using (var con = new SqlConnection("Data Source=" + this + ";Initial Catalog=master;Integrated Security=SSPI;Connect Timeout=5"))
                        using (var cmd = new SqlCommand("SELECT name FROM sys.databases ORDER BY name", con))
                        {
                            con.Open();
                            using (var reader = cmd.ExecuteReader())
                                while (reader.Read())
                                    catalogs.Add(reader.GetString(0));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return catalogs;
            }
        }

        /// <summary>
        /// SERVER for the default instance, SERVER\INSTANCE otherwise.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(InstanceName) || InstanceName.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
                return ServerName;
            return ServerName + "\\" + InstanceName;
        }
    }
}

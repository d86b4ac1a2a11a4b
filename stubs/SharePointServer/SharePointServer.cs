// Stand-in for a SharePoint server (the product is not served on NuGet): one web answering the REST
// (_api) calls that 008 SharepointRESTAPI sends, in the OData JSON it reads, on 127.0.0.1. Lists are
// the top-level folders of a folder on disk, files and folders are its files and folders; check-out
// state, versions, fields and role assignments are kept in memory.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace SharePointServer
{
    public sealed class SharePointServer : IDisposable
    {
        private sealed class Item
        {
            public bool CheckedOut;
            public int Major;
            public int Minor;
            public bool UniquePermissions;
            public Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public List<string> Roles = new List<string>();
        }

        private static readonly string[] writableFields = { "Title" };
        private static readonly string[] readOnlyFields = { "ID", "Created", "Modified", "Author", "Editor" };

        private readonly string root;
        private readonly string sitePath;
        private readonly NetworkCredential credential;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> users = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly object stateLock = new object();
        private string digest;

        /// <summary>
        /// Serves inRoot as the web at inSitePath. With a credential, requests must sign in with
        /// Basic authentication as that user.
        /// </summary>
        public SharePointServer(string inRoot, string inSitePath = "/sites/dev", int inPort = 0, NetworkCredential inCredential = null)
        {
            root = Path.GetFullPath(inRoot);
            sitePath = '/' + inSitePath.Trim('/');
            credential = inCredential;
            if (inPort == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                inPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            SiteUrl = new Uri($"http://127.0.0.1:{inPort}{sitePath}");
            listener.Prefixes.Add($"http://127.0.0.1:{inPort}/");
        }

        public Uri SiteUrl { get; }

        /// <summary>
        /// Storage quota of the site in bytes, for _api/site/usage.
        /// </summary>
        public long Quota { get; set; } = 100L * 1024 * 1024;

        /// <summary>
        /// When set, a request carrying "Authorization: Bearer" and this token is signed in too.
        /// </summary>
        public string BearerToken { get; set; }

        public void Start()
        {
            Directory.CreateDirectory(root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// SharePointServer.exe FOLDER [PORT] [SITEPATH]: serves until Enter is pressed.
        /// </summary>
        public static void Main(string[] args)
        {
            using (var server = new SharePointServer(args[0], args.Length > 2 ? args[2] : "/sites/dev", args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                server.Start();
                Console.WriteLine("SharePoint stand-in at " + server.SiteUrl);
                Console.ReadLine();
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext inContext)
        {
            HttpListenerResponse response = inContext.Response;
            try
            {
                object result;
                try
                {
                    lock (stateLock)
                    {
                        result = Route(inContext.Request, BasicUser(inContext.Request));
                    }
                }
                catch (ServerError error)
                {
                    response.StatusCode = error.Status;
                    if (error.Status == 401)
                    {
                        response.AddHeader("WWW-Authenticate", "Basic realm=\"SharePoint\"");
                    }
                    result = Error(error.Code, error.Message);
                }
                catch (Exception ex) when (ex is FormatException || ex is JsonException || ex is IOException || ex is InvalidCastException || ex is NullReferenceException)
                {
                    response.StatusCode = 400;
                    result = Error("-1, " + ex.GetType().FullName, ex.Message);
                }
                byte[] body = result as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                response.ContentType = result is byte[] ? "application/octet-stream" : "application/json;odata=minimalmetadata;charset=utf-8";
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is HttpListenerException)
            {
                // The listener answered this request itself (such as 411 Length Required) or the
                // client went away.
            }
        }

        private static JObject Error(string inCode, string inMessage)
        {
            return new JObject { ["odata.error"] = new JObject { ["code"] = inCode, ["message"] = new JObject { ["lang"] = "en-US", ["value"] = inMessage } } };
        }

        private sealed class ServerError : Exception
        {
            public ServerError(int inStatus, string inCode, string inMessage) : base(inMessage)
            {
                Status = inStatus;
                Code = inCode;
            }
            public int Status { get; }
            public string Code { get; }
        }

        private static ServerError NotFound(string inWhat) => new ServerError(404, "-2147024894, System.IO.FileNotFoundException", "File Not Found: " + inWhat);

        /// <summary>
        /// The user and password of a Basic Authorization header, or null.
        /// </summary>
        private static HttpListenerBasicIdentity BasicUser(HttpListenerRequest inRequest)
        {
            string header = inRequest.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            return new HttpListenerBasicIdentity(pair.Substring(0, Math.Max(0, pair.IndexOf(':'))), pair.Substring(pair.IndexOf(':') + 1));
        }

        private object Route(HttpListenerRequest inRequest, HttpListenerBasicIdentity inUser)
        {
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                inRequest.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            bool basic = credential != null && inUser != null && inUser.Password == credential.Password
                && (inUser.Name == credential.UserName || inUser.Name.EndsWith("\\" + credential.UserName, StringComparison.OrdinalIgnoreCase));
            bool bearer = BearerToken != null && inRequest.Headers["Authorization"] == "Bearer " + BearerToken;
            if ((credential != null || BearerToken != null) && !basic && !bearer)
            {
                throw new ServerError(401, "-2147024891, System.UnauthorizedAccessException", "Access denied.");
            }
            string raw = inRequest.RawUrl;
            string query = raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : string.Empty;
            string path = raw.Contains("?") ? raw.Substring(0, raw.IndexOf('?')) : raw;
            int apiAt = path.IndexOf("/_api/", StringComparison.OrdinalIgnoreCase);
            if (apiAt < 0 || !string.Equals(Uri.UnescapeDataString(path.Substring(0, apiAt)), sitePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ServerError(404, "-2147024894, System.IO.FileNotFoundException", "No web at " + path);
            }
            string api = Uri.UnescapeDataString(path.Substring(apiAt + 6));
            string method = inRequest.HttpMethod;
            if (method == "POST" && !string.IsNullOrEmpty(inRequest.Headers["X-HTTP-Method"]))
            {
                method = inRequest.Headers["X-HTTP-Method"].ToUpperInvariant();
            }

            if (api.Equals("contextinfo", StringComparison.OrdinalIgnoreCase) && method == "POST")
            {
                digest = "0x" + Guid.NewGuid().ToString("N").ToUpperInvariant() + "," + DateTime.UtcNow.ToString("dd MMM yyyy HH:mm:ss -0000");
                return new JObject
                {
                    ["odata.metadata"] = Base + "/_api/$metadata#SP.ContextWebInformation",
                    ["FormDigestTimeoutSeconds"] = 1800,
                    ["FormDigestValue"] = digest,
                    ["LibraryVersion"] = "16.0.0.0",
                    ["SiteFullUrl"] = Base,
                    ["WebFullUrl"] = Base,
                    ["SupportedSchemaVersions"] = new JArray("14.0.0.0", "15.0.0.0")
                };
            }
            if (method != "GET" && inRequest.Headers["X-RequestDigest"] != digest)
            {
                throw new ServerError(403, "-2130575251, Microsoft.SharePoint.SPException", "The security validation for this page is invalid and might be corrupted.");
            }

            Match target = Regex.Match(api, @"^web/(GetFolderByServerRelativeUrl|GetFileByServerRelativeUrl|folders/add)\('(.*?)'\)(.*)$", RegexOptions.IgnoreCase);
            if (target.Success)
            {
                string serverRelative = target.Groups[2].Value.Replace("''", "'");
                string rest = target.Groups[3].Value;
                switch (target.Groups[1].Value.ToLowerInvariant())
                {
                    case "folders/add": return AddFolder(serverRelative);
                    case "getfolderbyserverrelativeurl": return FolderCall(serverRelative, rest, method, body);
                    default: return FileCall(serverRelative, rest, method, body, inUser?.Name ?? "anonymous");
                }
            }
            switch (api.ToLowerInvariant())
            {
                case "web/lists":
                    return method == "POST" ? CreateList(JObject.Parse(Encoding.UTF8.GetString(body))) : Lists(query);
                case "web/ensureuser":
                    string login = (string)JObject.Parse(Encoding.UTF8.GetString(body))["logonName"];
                    if (!users.ContainsKey(login)) { users[login] = users.Count + 10; }
                    return new JObject { ["odata.type"] = "SP.User", ["Id"] = users[login], ["LoginName"] = login, ["Title"] = login, ["PrincipalType"] = 1 };
                case "web/roledefinitions":
                    return new JObject
                    {
                        ["value"] = new JArray(
                            new JObject { ["Id"] = 1073741826, ["Name"] = "Read", ["RoleTypeKind"] = 2 },
                            new JObject { ["Id"] = 1073741827, ["Name"] = "Contribute", ["RoleTypeKind"] = 3 })
                    };
                case "site/usage":
                    long used = Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
                    return new JObject { ["Storage"] = used.ToString(), ["StoragePercentageUsed"] = (double)used / Quota, ["Hits"] = "0", ["Visits"] = "0", ["Bandwidth"] = "0", ["DiscussionStorage"] = "0" };
            }
            throw new ServerError(400, "-1, Microsoft.SharePoint.Client.InvalidClientQueryException", "Unsupported call: " + method + " " + api);
        }

        private string Base => SiteUrl.ToString().TrimEnd('/');

        /// <summary>
        /// The disk path of a server relative path of this web; paths outside it are not found.
        /// </summary>
        private string Disk(string inServerRelative)
        {
            string relative = '/' + inServerRelative.Trim('/');
            if (!relative.StartsWith(sitePath + "/", StringComparison.OrdinalIgnoreCase) && !relative.Equals(sitePath, StringComparison.OrdinalIgnoreCase))
            {
                throw NotFound(inServerRelative);
            }
            string[] segments = relative.Substring(sitePath.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Any(s => s == ".." || s == "."))
            {
                throw NotFound(inServerRelative);
            }
            return Path.Combine(new[] { root }.Concat(segments).ToArray());
        }

        private Item State(string inServerRelative)
        {
            string key = '/' + inServerRelative.Trim('/');
            if (!items.TryGetValue(key, out Item item))
            {
                items[key] = item = new Item();
            }
            return item;
        }

        private JObject FolderJson(string inServerRelative, string inDisk)
        {
            bool exists = Directory.Exists(inDisk);
            return new JObject
            {
                ["odata.type"] = "SP.Folder",
                ["odata.id"] = Base + $"/_api/Web/GetFolderByServerRelativeUrl('{inServerRelative}')",
                ["Exists"] = exists,
                ["ItemCount"] = exists ? Directory.EnumerateFileSystemEntries(inDisk).Count() : 0,
                ["Name"] = Path.GetFileName(inDisk),
                ["ServerRelativeUrl"] = '/' + inServerRelative.Trim('/'),
                ["TimeCreated"] = exists ? Directory.GetCreationTimeUtc(inDisk).ToString("s") + "Z" : null,
                ["TimeLastModified"] = exists ? Directory.GetLastWriteTimeUtc(inDisk).ToString("s") + "Z" : null,
                ["UniqueId"] = Id(inServerRelative)
            };
        }

        private JObject FileJson(string inServerRelative, string inDisk)
        {
            Item item = State(inServerRelative);
            return new JObject
            {
                ["odata.type"] = "SP.File",
                ["odata.id"] = Base + $"/_api/Web/GetFileByServerRelativeUrl('{inServerRelative}')",
                ["CheckOutType"] = item.CheckedOut ? 0 : 2,
                ["Exists"] = true,
                ["Length"] = new FileInfo(inDisk).Length.ToString(),
                ["MajorVersion"] = item.Major,
                ["MinorVersion"] = item.Minor,
                ["UIVersionLabel"] = item.Major + "." + item.Minor,
                ["Name"] = Path.GetFileName(inDisk),
                ["ServerRelativeUrl"] = '/' + inServerRelative.Trim('/'),
                ["TimeCreated"] = File.GetCreationTimeUtc(inDisk).ToString("s") + "Z",
                ["TimeLastModified"] = File.GetLastWriteTimeUtc(inDisk).ToString("s") + "Z",
                ["UniqueId"] = Id(inServerRelative)
            };
        }

        private static string Id(string inKey)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(inKey.ToLowerInvariant()))).ToString("D");
            }
        }

        private object AddFolder(string inServerRelative)
        {
            string disk = Disk(inServerRelative);
            if (!Directory.Exists(Path.GetDirectoryName(disk)) || File.Exists(disk))
            {
                throw NotFound(inServerRelative);
            }
            Directory.CreateDirectory(disk);
            return FolderJson(inServerRelative, disk);
        }

        private object FolderCall(string inServerRelative, string inRest, string inMethod, byte[] inBody)
        {
            string disk = Disk(inServerRelative);
            if (!Directory.Exists(disk))
            {
                throw NotFound(inServerRelative);
            }
            string prefix = '/' + inServerRelative.Trim('/') + '/';
            Match add = Regex.Match(inRest, @"^/Files/add\(url='(.*?)',overwrite=(true|false)\)$", RegexOptions.IgnoreCase);
            if (add.Success && inMethod == "POST")
            {
                string name = add.Groups[1].Value.Replace("''", "'");
                string file = Path.Combine(disk, name);
                if (name.IndexOfAny(new[] { '/', '\\' }) >= 0) { throw NotFound(name); }
                if (File.Exists(file) && !bool.Parse(add.Groups[2].Value))
                {
                    throw new ServerError(400, "-2130575257, Microsoft.SharePoint.SPException", $"A file with the name {prefix}{name} already exists.");
                }
                File.WriteAllBytes(file, inBody);
                Item item = State(prefix + name);
                item.CheckedOut = true;
                item.Minor++;
                return FileJson(prefix + name, file);
            }
            switch (inRest.ToLowerInvariant())
            {
                case "":
                    return FolderJson(inServerRelative, disk);
                case "/folders":
                    return new JObject { ["value"] = new JArray(Directory.GetDirectories(disk).OrderBy(d => d).Select(d => FolderJson(prefix + Path.GetFileName(d), d))) };
                case "/files":
                    return new JObject { ["value"] = new JArray(Directory.GetFiles(disk).OrderBy(f => f).Select(f => FileJson(prefix + Path.GetFileName(f), f))) };
                case "/listitemallfields/validateupdatelistitem()":
                    return UpdateFields(inServerRelative, inBody);
            }
            throw new ServerError(400, "-1, Microsoft.SharePoint.Client.InvalidClientQueryException", "Unsupported folder call: " + inRest);
        }

        private object FileCall(string inServerRelative, string inRest, string inMethod, byte[] inBody, string inUser)
        {
            string disk = Disk(inServerRelative);
            if (!File.Exists(disk))
            {
                throw NotFound(inServerRelative);
            }
            Item item = State(inServerRelative);
            string rest = inRest.ToLowerInvariant();
            if (rest == "" && inMethod == "DELETE")
            {
                File.Delete(disk);
                items.Remove('/' + inServerRelative.Trim('/'));
                return new JObject { ["odata.null"] = true };
            }
            Match checkIn = Regex.Match(inRest, @"^/CheckIn\(comment='(.*?)',checkintype=([0-2])\)$", RegexOptions.IgnoreCase);
            if (checkIn.Success && inMethod == "POST")
            {
                if (!item.CheckedOut)
                {
                    throw new ServerError(400, "-2130575306, Microsoft.SharePoint.SPFileCheckOutException", $"The file \"{inServerRelative}\" is not checked out.");
                }
                item.CheckedOut = false;
                if (checkIn.Groups[2].Value == "1") { item.Major++; item.Minor = 0; }
                else if (checkIn.Groups[2].Value == "0") { item.Minor++; }
                return new JObject { ["odata.null"] = true };
            }
            Match assign = Regex.Match(rest, @"^/listitemallfields/roleassignments/addroleassignment\(principalid=(\d+),roledefid=(\d+)\)$");
            if (assign.Success && inMethod == "POST")
            {
                item.Roles.Add(assign.Groups[1].Value + ":" + assign.Groups[2].Value);
                return new JObject { ["odata.null"] = true };
            }
            switch (rest)
            {
                case "":
                    return FileJson(inServerRelative, disk);
                case "/$value":
                    return File.ReadAllBytes(disk);
                case "/lockedbyuser":
                    return new JObject { ["d"] = item.CheckedOut ? new JObject { ["LoginName"] = inUser, ["Email"] = null, ["UserPrincipalName"] = null } : null };
                case "/checkout()":
                    if (item.CheckedOut)
                    {
                        throw new ServerError(400, "-2130575306, Microsoft.SharePoint.SPFileCheckOutException", $"The file \"{inServerRelative}\" is checked out.");
                    }
                    item.CheckedOut = true;
                    return new JObject { ["odata.null"] = true };
                case "/listitemallfields":
                    JObject fields = new JObject { ["odata.type"] = "SP.Data.ListItem", ["ID"] = 1, ["GUID"] = Id(inServerRelative), ["HasUniqueRoleAssignments"] = item.UniquePermissions };
                    foreach (var field in item.Fields) { fields[field.Key] = field.Value; }
                    return fields;
                case "/listitemallfields/validateupdatelistitem()":
                    return UpdateFields(inServerRelative, inBody);
                case "/listitemallfields/breakroleinheritance(copyroleassignments=true,clearsubscopes=true)":
                    item.UniquePermissions = true;
                    return new JObject { ["odata.null"] = true };
            }
            throw new ServerError(400, "-1, Microsoft.SharePoint.Client.InvalidClientQueryException", "Unsupported file call: " + inRest);
        }

        /// <summary>
        /// Stores the writable fields and answers each field with its own result, as
        /// ValidateUpdateListItem does.
        /// </summary>
        private object UpdateFields(string inServerRelative, byte[] inBody)
        {
            Item item = State(inServerRelative);
            JArray results = new JArray();
            foreach (JToken value in (JArray)JObject.Parse(Encoding.UTF8.GetString(inBody))["formValues"])
            {
                string name = (string)value["FieldName"];
                string error = readOnlyFields.Contains(name, StringComparer.OrdinalIgnoreCase) ? $"The field \"{name}\" is read only."
                    : !writableFields.Contains(name, StringComparer.OrdinalIgnoreCase) ? $"Column '{name}' does not exist. It may have been deleted by another user." : null;
                if (error == null)
                {
                    item.Fields[name] = (string)value["FieldValue"];
                }
                results.Add(new JObject { ["ErrorMessage"] = error, ["FieldName"] = name, ["FieldValue"] = value["FieldValue"], ["HasException"] = error != null, ["ItemId"] = 1 });
            }
            return new JObject { ["value"] = results };
        }

        private JObject ListJson(string inDisk)
        {
            string title = Path.GetFileName(inDisk);
            return new JObject
            {
                ["odata.type"] = "SP.List",
                ["odata.id"] = Base + $"/_api/Web/Lists(guid'{Id(title)}')",
                ["BaseTemplate"] = 101,
                ["EntityTypeName"] = XmlConvert.EncodeName(title),
                ["Hidden"] = false,
                ["Id"] = Id(title),
                ["ItemCount"] = Directory.EnumerateFileSystemEntries(inDisk, "*", SearchOption.AllDirectories).Count(),
                ["ParentWebUrl"] = sitePath,
                ["Title"] = title
            };
        }

        /// <summary>
        /// Lists with an optional $filter of "Column eq value" terms joined by "and" or "or".
        /// </summary>
        private object Lists(string inQuery)
        {
            IEnumerable<JObject> lists = Directory.GetDirectories(root).OrderBy(d => d).Select(ListJson);
            string filter = inQuery.Split('&').Select(Uri.UnescapeDataString).FirstOrDefault(p => p.StartsWith("$filter=", StringComparison.Ordinal))?.Substring(8);
            if (!string.IsNullOrEmpty(filter))
            {
                bool all = Regex.IsMatch(filter, @"\sand\s");
                var terms = Regex.Split(filter, @"\s(?:and|or)\s").Select(t => Regex.Match(t.Trim(), @"^(\w+) eq '?(.*?)'?$")).ToList();
                if (terms.Any(t => !t.Success))
                {
                    throw new ServerError(400, "-1, Microsoft.SharePoint.Client.InvalidClientQueryException", "The expression \"" + filter + "\" is not valid.");
                }
                Func<JObject, Match, bool> hit = (l, t) => new[] { t.Groups[2].Value, XmlConvert.DecodeName(t.Groups[2].Value) }.Contains((string)l[t.Groups[1].Value], StringComparer.OrdinalIgnoreCase);
                lists = lists.Where(l => all ? terms.All(t => hit(l, t)) : terms.Any(t => hit(l, t)));
            }
            return new JObject { ["value"] = new JArray(lists) };
        }

        private object CreateList(JObject inBody)
        {
            string title = (string)inBody["Title"];
            string disk = Disk(sitePath + "/" + title);
            if (Directory.Exists(disk))
            {
                throw new ServerError(500, "-2130575342, Microsoft.SharePoint.SPException", $"A list, survey, discussion board, or document library with the specified title already exists in this Web site.  Please choose another title.");
            }
            Directory.CreateDirectory(disk);
            return ListJson(disk);
        }
    }
}

using Newtonsoft.Json;
using SharepointRESTAPI.ADAL;
using SharepointRESTAPI.Authentication;
using SharepointRESTAPI.DataObjects;
using SharepointRESTAPI.Debugging;
using SharepointRESTAPI.Helper;
using SharepointRESTAPI.JSON.Sharepoint;
using SharepointRESTAPI.Sharepoint.EndPoints;
using SharepointRESTAPI.Sharepoint.EndPoints.Requests;
using SharepointRESTAPI.WebClient;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace SharepointRESTAPI
{
    /// <summary>
    /// A connection to one SharePoint web through its REST interface. Every call goes through a
    /// fresh SPWebClientBase that carries the authenticator's sign-in and the web's form digest.
    /// Failures are kept in LastError; broken name or path rules throw ArgumentException.
    /// </summary>
    public abstract class SharepointBase
    {
        public delegate bool RESTFileExistsHandler(string inFileName);

        /// <summary>
        /// Asked when an upload meets an existing file and overwrite is off: true keeps the
        /// existing file and returns its address.
        /// </summary>
        public event RESTFileExistsHandler OnUploadFileExistsReturnExisting;

        protected Authenticator _authenticator;
        protected JSONContextInfo _contextInfo;

        private const string folderApi = "GetFolderByServerRelativeUrl('{0}')";
        private const string fileApi = "GetFileByServerRelativeUrl('{0}')";

        protected SharepointBase()
        {
        }

        protected SharepointBase(Uri inSharepointSite)
        {
            Initialize(inSharepointSite);
        }

        #region Connect

        /// <summary>
        /// Sites under *.sharepoint.com get an online connection, all others an on-premise one.
        /// </summary>
        public static SharepointBase Connect(Uri inSharepointSite, string inUserName, string inPassword, bool inFormsAuth, string inADFS, string inHomeRealm)
        {
            SharepointBase connection = inSharepointSite.Host.Like("*.sharepoint.com")
                ? (SharepointBase)new SharepointOnline(inSharepointSite, inUserName, inPassword)
                : new SharepointOnPremise(inSharepointSite, inUserName, inPassword, inFormsAuth, inADFS, inHomeRealm);
            return Connected(connection, inSharepointSite);
        }

        public static SharepointBase Connect(Uri inSharepointSite, Guid inTenantId)
        {
            return Connected(new SharepointOnline(inSharepointSite, inTenantId), inSharepointSite);
        }

        /// <summary>
        /// A stored server-to-server connection, optionally followed by ';' and the site address
        /// to open; without one the connection's own resource is opened.
        /// </summary>
        public static SharepointBase Connect(string inConnection)
        {
            string[] parts = inConnection.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            SharepointOnline connection = new SharepointOnline(parts[0]);
            Uri site = connection.InitialSharepointUri;
            if (parts.Length > 1 && Uri.TryCreate(parts[1].Trim(), UriKind.Absolute, out Uri given))
            {
                site = given;
            }
            return Connected(connection, site);
        }

        private static SharepointBase Connected(SharepointBase inConnection, Uri inSite)
        {
            if (!inConnection.GetContextInfo(inSite, true))
            {
                throw new InvalidOperationException($"Connection to {inSite} failed: {inConnection.LastError}");
            }
            return inConnection;
        }

        protected void Initialize(Uri inSharepointSite)
        {
            InitialSharepointUri = inSharepointSite;
            SharepointRoot = new Uri(inSharepointSite.GetLeftPart(UriPartial.Authority));
        }

        public object Save() => SaveInternal();

        #endregion

        #region Properties

        public Uri SharepointRoot { get; private set; }
        public Uri InitialSharepointUri { get; private set; }
        /// <summary>
        /// Longest server relative path the server takes; online sites allow more.
        /// </summary>
        public virtual int MaxPathLength => 260;
        public int MinFileNameLength { get; set; } = 10;
        public int MaxFileNameLength { get; set; } = 128;
        public string LastError { get; protected set; }

        /// <summary>
        /// Scheme, host and port, without a trailing slash.
        /// </summary>
        public string Server => SharepointRoot?.ToString().TrimEnd('/');

        /// <summary>
        /// The web the context info was read for; null before it was read.
        /// </summary>
        public string ContextUri => _contextInfo?.WebFullUrl?.TrimEnd('/');

        public string AdressWebbase => ContextUri ?? InitialSharepointUri?.ToString().TrimEnd('/');

        #endregion

        public abstract string FormatLoginName(string inUserLogin);
        protected abstract object SaveInternal();

        #region Context

        /// <summary>
        /// Reads the context info (web address and form digest) of the web holding inUri, going up
        /// one path segment at a time until a web answers. A digest that has not expired is kept
        /// unless inForce is set.
        /// </summary>
        public bool GetContextInfo(Uri inUri, bool inForce)
        {
            SPDebug hDbg = SPDebug.StartMemberDebugging(nameof(GetContextInfo));
            try
            {
                if (!inForce && _contextInfo != null && _contextInfo.CreatedOn.AddSeconds(_contextInfo.FormDigestTimeoutSeconds) > DateTime.UtcNow)
                {
                    return true;
                }
                string candidate = inUri.GetLeftPart(UriPartial.Path).TrimEnd('/');
                string root = inUri.GetLeftPart(UriPartial.Authority);
                while (true)
                {
                    string reply = Execute(Tools.ConcatinateUri(candidate, Constants.ENDPOINT_CONTEXTINFO), Constants.BASE_WEB_METHOD_POST, new byte[0]);
                    if (reply != null)
                    {
                        _contextInfo = (JSONContextInfo)reply;
                        hDbg?.Notify("Context: " + _contextInfo.WebFullUrl);
                        return true;
                    }
                    if (candidate.Length <= root.Length)
                    {
                        return false;
                    }
                    candidate = candidate.Substring(0, candidate.LastIndexOf('/'));
                }
            }
            finally
            {
                hDbg?.Stop();
            }
        }

        public void UpdateServiceUri(Uri inNewUri)
        {
            Initialize(inNewUri);
            _contextInfo = null;
            GetContextInfo(inNewUri, true);
        }

        #endregion

        #region Lists

        public List<SharepointList> Lists(IEnumerable<FilterItemBase> inFilters = null, FilterItemBase.eFilterConcatinator inConcat = FilterItemBase.eFilterConcatinator.or)
        {
            string reply = Execute(new ListsEndpoint(this).Query(inFilters, inConcat));
            if (reply == null)
            {
                return new List<SharepointList>();
            }
            return (((JSONListCollection)reply).Items ?? new List<JSONList>()).Select(l => new SharepointList(l, Server)).ToList();
        }

        /// <summary>
        /// Creates a list named after the last segment of inListUrl; inTemplateType is any enum
        /// whose value is the list template number (101 for a document library).
        /// </summary>
        public bool CreateList(string inListUrl, string inDescription, Enum inTemplateType)
        {
            string title = inListUrl.TrimEnd('/').Split('/').Last();
            var body = new { BaseTemplate = Convert.ToInt32(inTemplateType), Title = title, Description = inDescription ?? string.Empty };
            return Execute(Tools.ConcatinateUri(AdressWebbase, Constants.ENDPOINT_LISTS), Constants.BASE_WEB_METHOD_POST, Json(body), true) != null;
        }

        #endregion

        #region Folders

        public IEnumerable<JSONFolder> EnumerateSubFolder(string inUri)
        {
            string reply = Execute(Api(folderApi, ToServerRelative(inUri)) + "/Folders");
            return reply == null ? new List<JSONFolder>() : (((JSONFolderCollection)reply).Items ?? new List<JSONFolder>());
        }

        /// <summary>
        /// Makes sure the folder exists, creating every missing folder below the web. The path is
        /// checked against the name rules first. Returns the path in the form it was given (full
        /// or server relative), or null when a folder could not be created.
        /// </summary>
        public string VerifyPathExists(string inPath)
        {
            bool absolute = Uri.TryCreate(inPath, UriKind.Absolute, out Uri _);
            string serverRelative = '/' + Tools.EnsureItemNameIsValid(ToServerRelative(inPath)).Trim('/');
            CheckPathLength(serverRelative);
            if (!FolderExists(serverRelative))
            {
                string webPath = new Uri(AdressWebbase).AbsolutePath.TrimEnd('/');
                string current = webPath;
                foreach (string segment in Tools.CutUriStart(serverRelative, webPath).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    current += '/' + segment;
                    if (!FolderExists(current) && Execute(Tools.ConcatinateUri(AdressWebbase, string.Format(Constants.ENDPOINT_APIDIRECTCALL, $"folders/add('{Quote(current)}')")), Constants.BASE_WEB_METHOD_POST, new byte[0]) == null)
                    {
                        return null;
                    }
                }
            }
            return absolute ? Server + serverRelative : serverRelative;
        }

        private bool FolderExists(string inServerRelative)
        {
            string reply = Probe(Api(folderApi, inServerRelative));
            return reply != null && ((JSONFolder)reply).Exists;
        }

        #endregion

        #region Files

        /// <summary>
        /// Uploads inContent to inCompleteUrl and returns the address of the stored file, or null
        /// on failure (see LastError). The file name is made valid and cut to MaxFileNameLength,
        /// then down to MinFileNameLength while the path is longer than MaxPathLength; a path that
        /// still does not fit, or a reserved folder name, throws ArgumentException.
        /// </summary>
        public string UploadFile(string inCompleteUrl, MemoryStream inContent, bool inOverwrite = false, Dictionary<string, object> inAttributes = null, string inAssignToUser = null,
            bool inEnableForceCheckin = false, bool inCreateDocumentLocation = true, bool inIterateDublicatesByTimeStamp = false, string inUpnPrefix = null)
        {
            SPDebug hDbg = SPDebug.StartMemberDebugging(nameof(UploadFile));
            try
            {
                LastError = null;
                string serverRelative = '/' + Tools.EnsureItemNameIsValid(ToServerRelative(inCompleteUrl)).Trim('/');
                string folder = serverRelative.Substring(0, serverRelative.LastIndexOf('/'));
                string fileName = FitFileName(folder, serverRelative.Substring(folder.Length + 1), 0);

                if (inCreateDocumentLocation && VerifyPathExists(folder) == null)
                {
                    return null;
                }

                string reply = Probe(Api(fileApi, folder + '/' + fileName));
                if (reply != null && ((JSONFile)reply).Exists && !inOverwrite)
                {
                    if (OnUploadFileExistsReturnExisting?.Invoke(fileName) == true)
                    {
                        return Server + folder + '/' + fileName;
                    }
                    if (!inIterateDublicatesByTimeStamp)
                    {
                        LastError = $"File \"{folder}/{fileName}\" already exists.";
                        return null;
                    }
                    string stamp = "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
                    fileName = FitFileName(folder, fileName, stamp.Length);
                    fileName = Path.GetFileNameWithoutExtension(fileName) + stamp + Path.GetExtension(fileName);
                }

                hDbg?.Notify($"Upload {fileName} to {folder}");
                string url = new ApiDirectCallEndpoint(this).FilteredQuery(ApiDirectCallEndpoint.eActions.UploadFile, new[] { Quote(folder), Quote(fileName), inOverwrite ? "true" : "false" });
                reply = Execute(url, Constants.BASE_WEB_METHOD_POST, inContent.ToArray(), false);
                if (reply == null)
                {
                    return null;
                }
                string stored = Server + ((JSONFile)reply).ServerRelativeUrl;

                if ((inAttributes?.Count ?? 0) > 0)
                {
                    AddAttributes(stored, inAttributes);
                }
                if (!string.IsNullOrEmpty(inAssignToUser))
                {
                    AssignRWUserAccess(stored, inAssignToUser, inUpnPrefix);
                }
                if (inEnableForceCheckin)
                {
                    Execute(Api(fileApi, ToServerRelative(stored)) + "/CheckIn(comment='Auto checkin',checkintype=1)", Constants.BASE_WEB_METHOD_POST, new byte[0]);
                }
                return stored;
            }
            finally
            {
                hDbg?.Stop();
            }
        }

        /// <summary>
        /// Writes the file's bytes to inTarget. With inThrowIfLocked a file that someone holds
        /// locked throws instead.
        /// </summary>
        public bool DownloadFile(string inUrl, Stream inTarget, bool inThrowIfLocked = false)
        {
            string fileCall = Api(fileApi, ToServerRelative(inUrl));
            if (inThrowIfLocked)
            {
                string locked = Execute(fileCall + "/LockedByUser", accept: "application/json;odata=verbose");
                JSONLockingUserDetails user = locked == null ? null : ((JSONLockingUser)locked).Details;
                if (!string.IsNullOrEmpty(user?.LoginName))
                {
                    throw new IOException($"File \"{inUrl}\" is locked by {user.LoginName}.");
                }
            }
            byte[] content = ExecuteBytes(fileCall + "/$value", null, null, false, null);
            if (content == null)
            {
                return false;
            }
            inTarget.Write(content, 0, content.Length);
            return true;
        }

        public bool DeleteFile(string inUrl)
        {
            LastError = null;
            return Execute(Api(fileApi, ToServerRelative(inUrl)), Constants.WEB_METHOD_DELETE, new byte[0]) != null;
        }

        #endregion

        #region Attributes and access

        /// <summary>
        /// Sets fields of the list item behind a file (a path with a file extension) or folder.
        /// False when a field was refused; the refusals are in LastError.
        /// </summary>
        public bool AddAttributes(string inPath, Dictionary<string, object> inAttributes)
        {
            string serverRelative = ToServerRelative(inPath);
            string item = Api(Tools.GetFileName(serverRelative) != serverRelative ? fileApi : folderApi, serverRelative) + "/ListItemAllFields/ValidateUpdateListItem()";
            var body = new
            {
                formValues = inAttributes.Select(a => new { FieldName = a.Key, FieldValue = Convert.ToString(a.Value is DateTime d ? d.ToString("s") : a.Value, CultureInfo.InvariantCulture) }).ToList(),
                bNewDocumentUpdate = true
            };
            string reply = Execute(item, Constants.BASE_WEB_METHOD_POST, Json(body), true);
            if (reply == null)
            {
                return false;
            }
            JSONUpdateListItemResponseCollection result = (JSONUpdateListItemResponseCollection)reply;
            if (result.ErrorOccured)
            {
                LastError = string.Join(Environment.NewLine, result.Errors);
            }
            return !result.ErrorOccured;
        }

        /// <summary>
        /// The XML holds attribute elements, each with a key and a value child.
        /// </summary>
        public bool AddAttributes(string inPath, string inXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(inXml);
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            foreach (XmlNode attribute in doc.GetElementsByTagName("attribute"))
            {
                XmlNode key = attribute.SelectSingleNode("key");
                XmlNode value = attribute.SelectSingleNode("value");
                if (key != null && value != null)
                {
                    attributes.Add(key.InnerText.Trim(), value.InnerText);
                }
            }
            return attributes.Count == 0 || AddAttributes(inPath, attributes);
        }

        /// <summary>
        /// Gives the user contribute rights on the item behind inFullUrl alone: the item stops
        /// inheriting its permissions and gets one more role assignment.
        /// </summary>
        public bool AssignRWUserAccess(string inFullUrl, string inAssignToUser, string inUpnPrefix = null)
        {
            string login = FormatLoginName((inUpnPrefix ?? string.Empty) + inAssignToUser);
            if (login == null)
            {
                LastError = $"Login \"{inAssignToUser}\" cannot be formatted.";
                return false;
            }
            string user = Execute(Tools.ConcatinateUri(AdressWebbase, string.Format(Constants.ENDPOINT_APIDIRECTCALL, "ensureuser")), Constants.BASE_WEB_METHOD_POST, Json(new { logonName = login }), true);
            string roles = Execute(Tools.ConcatinateUri(AdressWebbase, string.Format(Constants.ENDPOINT_APIDIRECTCALL, "roledefinitions")));
            JSONRoleDefinition contribute = roles == null ? null : ((JSONRoleDefinitionCollection)roles).Items?.FirstOrDefault(r => r.RoleTypeKind == 3);
            if (user == null || contribute == null)
            {
                return false;
            }
            string item = Api(fileApi, ToServerRelative(inFullUrl)) + "/ListItemAllFields";
            return Execute(item + "/breakroleinheritance(copyRoleAssignments=true,clearSubscopes=true)", Constants.BASE_WEB_METHOD_POST, new byte[0]) != null
                && Execute(item + $"/roleassignments/addroleassignment(principalid={((JSONSiteUser)user).Id},roledefid={contribute.Id})", Constants.BASE_WEB_METHOD_POST, new byte[0]) != null;
        }

        /// <summary>
        /// Item1: the site's storage use has reached inLimit (0.95 for 95 %); Item2 the storage
        /// used, readable; Item3 the storage used in bytes.
        /// </summary>
        public Tuple<bool, string, long> EvaluateQuotaLimit(double inLimit)
        {
            string reply = Execute(Tools.ConcatinateUri(AdressWebbase, "_api/site/usage"));
            if (reply == null)
            {
                return new Tuple<bool, string, long>(false, string.Empty, 0);
            }
            JSONUsageInfo usage = (JSONUsageInfo)reply;
            long.TryParse(usage.Storage, out long storage);
            return new Tuple<bool, string, long>(usage.StoragePercentageUsed >= inLimit, Tools.FormatBytes(storage), storage);
        }

        #endregion

        #region Helpers

        private string FitFileName(string inFolder, string inFileName, int inReserved)
        {
            string extension = Path.GetExtension(inFileName);
            string name = Path.GetFileNameWithoutExtension(inFileName);
            int allowed = Math.Min(MaxFileNameLength - inReserved, MaxPathLength - inFolder.Length - 1 - extension.Length - inReserved);
            if (name.Length > allowed)
            {
                if (allowed < MinFileNameLength)
                {
                    throw new ArgumentException($"Path \"{inFolder}/{inFileName}\" is longer than {MaxPathLength} characters.");
                }
                name = name.Substring(0, allowed);
            }
            return name + extension;
        }

        private void CheckPathLength(string inServerRelative)
        {
            if (inServerRelative.Length > MaxPathLength)
            {
                throw new ArgumentException($"Path \"{inServerRelative}\" is longer than {MaxPathLength} characters.");
            }
        }

        /// <summary>
        /// Unescaped path of a full address, with a '?' or '#' in a name kept as part of it;
        /// relative input gets a leading '/'.
        /// </summary>
        protected static string ToServerRelative(string inUrl)
        {
            if (Uri.TryCreate(inUrl, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return Uri.UnescapeDataString(uri.AbsolutePath + uri.Query + uri.Fragment).TrimEnd('/');
            }
            return '/' + inUrl.Trim('/');
        }

        private static string Quote(string inValue) => Uri.EscapeDataString(inValue.Replace("'", "''")).Replace("%2F", "/");

        private string Api(string inTemplate, string inServerRelative)
        {
            return Tools.ConcatinateUri(AdressWebbase, string.Format(Constants.ENDPOINT_APIDIRECTCALL, string.Format(inTemplate, Quote(inServerRelative))));
        }

        /// <summary>
        /// A GET whose failure (such as "not found") is an answer, not an error: LastError stays.
        /// </summary>
        private string Probe(string inUrl)
        {
            string lastError = LastError;
            string reply = Execute(inUrl);
            LastError = lastError;
            return reply;
        }

        private static byte[] Json(object inBody) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(inBody));

        /// <summary>
        /// Sends one request and returns the reply text, or null after storing the server's error
        /// message in LastError.
        /// </summary>
        protected string Execute(string inUrl, string inMethod = null, byte[] inBody = null, bool inJsonBody = false, string accept = null)
        {
            byte[] reply = ExecuteBytes(inUrl, inMethod, inBody, inJsonBody, accept);
            return reply == null ? null : Encoding.UTF8.GetString(reply);
        }

        private byte[] ExecuteBytes(string inUrl, string inMethod, byte[] inBody, bool inJsonBody, string accept)
        {
            var contentType = inJsonBody ? SPWebClientBase.eDataFlavour.JSON : SPWebClientBase.eDataFlavour.Application;
            using (SPWebClientBase client = _authenticator == null
                ? (SPWebClientBase)new SPAnonymousWebClient(contentType, SPWebClientBase.eDataFlavour.JSON)
                : new SPAuthenticatedWebClient(contentType, SPWebClientBase.eDataFlavour.JSON))
            {
                _authenticator?.AddAuthentication(client);
                client.XRequestDigest = _contextInfo?.FormDigestValue;
                if (accept != null)
                {
                    client.Accept = accept;
                }
                try
                {
                    return inMethod == null ? client.DownloadData(inUrl) : client.UploadData(inUrl, inMethod, inBody ?? new byte[0]);
                }
                catch (Exception ex) when (!(ex is Exceptions.MissingConsentException))
                {
                    JSONError error = client.ErrorResult == null ? null : (JSONError)client.ErrorResult;
                    LastError = error?.odata_error?.message?.value ?? client.ErrorMessage ?? ex.Message;
                    return null;
                }
            }
        }

        #endregion
    }
}

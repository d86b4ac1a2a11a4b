// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client, not served on NuGet):
// the types and members 001 names, with no client object server behind them. ExecuteQuery refuses,
// so callers that have a REST connection (SharepointSwitch) take the REST path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net;

namespace Microsoft.SharePoint.Client
{
    public enum ClientAuthenticationMode
    {
        Default,
        FormsAuthentication,
        Anonymous
    }

    public enum ListTemplateType
    {
        DocumentLibrary = 101
    }

    public enum CheckinType
    {
        MinorCheckIn = 0,
        MajorCheckIn = 1,
        OverwriteCheckIn = 2
    }

    public class WebRequestExecutor
    {
        internal WebRequestExecutor(string inUrl)
        {
            WebRequest = (HttpWebRequest)System.Net.WebRequest.Create(inUrl);
        }

        public HttpWebRequest WebRequest { get; }
        public WebHeaderCollection RequestHeaders => WebRequest.Headers;
    }

    public class WebRequestEventArgs : EventArgs
    {
        public WebRequestEventArgs(WebRequestExecutor inExecutor)
        {
            WebRequestExecutor = inExecutor;
        }

        public WebRequestExecutor WebRequestExecutor { get; }
    }

    public class ClientObject
    {
        protected ClientObject(ClientRuntimeContext inContext)
        {
            Context = inContext;
        }

        public ClientRuntimeContext Context { get; }
        public bool? ServerObjectIsNull { get; internal set; }

        public void RefreshLoad() { }
    }

    public class ClientRuntimeContext : IDisposable
    {
        public ClientRuntimeContext(string inWebFullUrl)
        {
            Url = inWebFullUrl;
        }

        public string Url { get; }
        public string ApplicationName { get; set; }
        public Version ServerLibraryVersion { get; internal set; }
        public ClientAuthenticationMode AuthenticationMode { get; set; }
        public bool FormDigestHandlingEnabled { get; set; } = true;
        public ICredentials Credentials { get; set; }
        public event EventHandler<WebRequestEventArgs> ExecutingWebRequest;

        public void Load<T>(T inClientObject, params Expression<Func<T, object>>[] inRetrievals) where T : ClientObject
        {
        }

        /// <summary>
        /// Raises ExecutingWebRequest for the request it would send, then refuses: this stand-in
        /// has no client object server.
        /// </summary>
        public void ExecuteQuery()
        {
            ExecutingWebRequest?.Invoke(this, new WebRequestEventArgs(new WebRequestExecutor(Url.TrimEnd('/') + "/_vti_bin/client.svc/ProcessQuery")));
            throw new NotSupportedException("The client object model is not available; use the REST connection.");
        }

        public void Dispose()
        {
        }
    }

    public class ClientContext : ClientRuntimeContext
    {
        public ClientContext(string inWebFullUrl) : base(inWebFullUrl)
        {
            Web = new Web(this);
            Site = new Site(this);
        }

        public ClientContext(Uri inWebFullUrl) : this(inWebFullUrl.ToString())
        {
        }

        public Web Web { get; }
        public Site Site { get; }
        public Version ServerVersion { get; internal set; }
    }

    public class Site : ClientObject
    {
        internal Site(ClientRuntimeContext inContext) : base(inContext)
        {
            RootWeb = new Web(inContext);
        }

        public Web RootWeb { get; }
        public UsageInfo Usage { get; } = new UsageInfo();
    }

    public class UsageInfo
    {
        public long Storage { get; internal set; }
        public double StoragePercentageUsed { get; internal set; }
    }

    public class Web : ClientObject
    {
        internal Web(ClientRuntimeContext inContext) : base(inContext)
        {
            Lists = new ListCollection(inContext);
            RoleDefinitions = new RoleDefinitionCollection(inContext);
        }

        public RoleDefinitionCollection RoleDefinitions { get; }
        public User EnsureUser(string inLogonName) => new User(Context) { LoginName = inLogonName };
        public GroupCollection SiteGroups => siteGroups ?? (siteGroups = new GroupCollection(Context));
        private GroupCollection siteGroups;

        public ListCollection Lists { get; }
        public string ServerRelativeUrl { get; internal set; }
        public string Title { get; internal set; }

        public Folder GetFolderByServerRelativeUrl(string inServerRelativeUrl) => new Folder(Context) { ServerRelativeUrl = inServerRelativeUrl };
        public File GetFileByServerRelativeUrl(string inServerRelativeUrl) => new File(Context) { ServerRelativeUrl = inServerRelativeUrl };
    }

    public class List : ClientObject
    {
        internal List(ClientRuntimeContext inContext) : base(inContext)
        {
        }

        public string Title { get; internal set; }
        public string DefaultViewUrl { get; internal set; }
        public Folder RootFolder => new Folder(Context);
        public FieldCollection Fields => fields ?? (fields = new FieldCollection(Context));
        private FieldCollection fields;
        public ContentTypeCollection ContentTypes => contentTypes ?? (contentTypes = new ContentTypeCollection(Context));
        private ContentTypeCollection contentTypes;

        public ListItemCollection GetItems(CamlQuery inQuery) => new ListItemCollection(Context);
    }

    public class ListCollection : ClientObject, IEnumerable<List>
    {
        private readonly List<List> lists = new List<List>();

        internal ListCollection(ClientRuntimeContext inContext) : base(inContext)
        {
        }

        public List GetByTitle(string inTitle) => new List(Context) { Title = inTitle };
        public int Count => lists.Count;

        public List Add(ListCreationInformation inInformation)
        {
            var list = new List(Context) { Title = inInformation.Title };
            lists.Add(list);
            return list;
        }
        public IEnumerator<List> GetEnumerator() => lists.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => lists.GetEnumerator();
    }
}

namespace Microsoft.SharePoint.Client.Utilities
{
    public static class HttpUtility
    {
        /// <summary>
        /// Decodes %XX escapes of a URL key or value; '+' stays as it is.
        /// </summary>
        public static string UrlKeyValueDecode(string inKeyOrValueToDecode)
        {
            return inKeyOrValueToDecode == null ? null : Uri.UnescapeDataString(inKeyOrValueToDecode);
        }

        /// <summary>
        /// Escapes a URL path: characters outside printable ASCII and those a path may not hold
        /// become %XX (UTF-8); '/' and ':' stay, '#' stays only when allowed, non-ASCII letters stay
        /// unless inEncodeUnicodeCharacters.
        /// </summary>
        public static string UrlPathEncode(string inUrl, bool inAllowHashParameter, bool inEncodeUnicodeCharacters)
        {
            if (inUrl == null) return null;
            var result = new System.Text.StringBuilder();
            foreach (char c in inUrl)
            {
                bool keep = c > 127 ? !inEncodeUnicodeCharacters : (c > 32 && c != 127 && "\"%<>\\^`{|}".IndexOf(c) < 0 && (c != '#' || inAllowHashParameter));
                if (keep) result.Append(c);
                else foreach (byte b in System.Text.Encoding.UTF8.GetBytes(c.ToString())) result.Append('%').Append(b.ToString("X2"));
            }
            return result.ToString();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SharepointRESTAPI;
using SPAbstraction;

namespace SPAbstraction
{
    /// <summary>A button of the SharePoint navigator: its drop-down holds the level below it.</summary>
    public interface ICtrlSharepointToolStripButton
    {
        /// <summary>The chosen entry of the drop-down, null while none is chosen.</summary>
        ToolStripItem AsCtrlSharepointToolStripItem();
        ToolStripItem FindItem(string inName);
        void ClickItemMenu(ToolStripItem inItem);
    }

    /// <summary>A named SharePoint location (site, library or folder).</summary>
    public interface ISharepointToolStripItem
    {
        string GetName();
        string GetUrl();
    }

    public interface ICtrlSharepointToolStripMenuItem
    {
        ISharepointToolStripItem AsSharepointToolStripItem();
    }

    /// <summary>A list entry of the navigator, read by its title and server relative URL.</summary>
    public interface ICtrlSharepointListViewItem
    {
        CtrlSharepointListViewItem AsCtrlSharepointListViewItem();
    }

    public sealed class CtrlSharepointListViewItem
    {
        public string Title { get; set; }
        public string ServerRelativeUrl { get; set; }
    }
}

namespace ALVORIA.CrmDataProvider.UserControls
{
    /// <summary>Marks a control of the navigator that belongs to one SharePoint scope (web or list).</summary>
    internal interface IScopeControl
    {
    }

    /// <summary>
    /// The connection behind ucSharepointNew: the client object connection or the REST connection,
    /// whichever was made, and the locations below a URL.
    /// </summary>
    public class CtrlSharepointAbstractor
    {
        private readonly NORVIRA.SharePointConnection csomConnection;
        private readonly SharepointBase restConnection;

        public CtrlSharepointAbstractor(NORVIRA.SharePointConnection inCsomConnection, SharepointBase inRestConnection)
        {
            csomConnection = inCsomConnection;
            restConnection = inRestConnection;
        }

        public NORVIRA.SharePointConnection CsomConnection() => csomConnection;
        public SharepointBase RestConnection() => restConnection;
        public NORVIRA.SharePointConnection TenantRootSite => csomConnection;
        public Microsoft.SharePoint.Client.Web Web => csomConnection?.clientContext?.Web;

        public string ClientContextUrl => restConnection?.ContextUri ?? csomConnection?.clientContext?.Url?.TrimEnd('/');

        public bool IsConnected => !string.IsNullOrEmpty(ClientContextUrl);

        /// <summary>
        /// The libraries of the site when inUrl is the site itself, else the folders of inUrl.
        /// </summary>
        public IEnumerable<CtrlSharepointToolStripMenuItem> Children(string inUrl)
        {
            if (restConnection == null)
            {
                return Enumerable.Empty<CtrlSharepointToolStripMenuItem>();
            }
            if (string.Equals(inUrl.TrimEnd('/'), ClientContextUrl, StringComparison.OrdinalIgnoreCase))
            {
                return restConnection.Lists().Where(l => l.BaseTemplate == 101)
                    .Select(l => new CtrlSharepointToolStripMenuItem(l.Title, l.FriendlyListUri));
            }
            Uri server = new Uri(inUrl);
            return restConnection.EnumerateSubFolder(inUrl).Where(f => f.Name != "Forms")
                .Select(f => new CtrlSharepointToolStripMenuItem(f.Name, server.GetLeftPart(UriPartial.Authority) + f.ServerRelativeUrl));
        }
    }

    /// <summary>One location in a navigator drop-down.</summary>
    public class CtrlSharepointToolStripMenuItem : ToolStripMenuItem, ICtrlSharepointToolStripMenuItem, ISharepointToolStripItem
    {
        private readonly string url;

        public CtrlSharepointToolStripMenuItem(string inName, string inUrl) : base(inName)
        {
            Name = inName;
            url = inUrl;
        }

        public ISharepointToolStripItem AsSharepointToolStripItem() => this;
        public string GetName() => Text;
        public string GetUrl() => Uri.UnescapeDataString(new Uri(url).AbsolutePath);
        public string GetFullUrl() => url;
    }

    /// <summary>
    /// A navigator button for one location. Its drop-down menu (GetDropDownMenu) lists the
    /// locations below; choosing one shows it on the menu and adds the menu of the level below,
    /// after dropping the deeper ones.
    /// </summary>
    public class CtrlSharepointToolStripDropDownButton : ToolStripDropDownButton, ICtrlSharepointToolStripButton
    {
        private readonly CtrlSharepointAbstractor abstractor;
        private readonly string url;
        private ucSharepointNew host;
        private ToolStripItem selected;
        private List<CtrlSharepointToolStripMenuItem> children = new List<CtrlSharepointToolStripMenuItem>();

        public CtrlSharepointToolStripDropDownButton(string inUrl, CtrlSharepointAbstractor inAbstractor) : base(inUrl)
        {
            url = inUrl;
            abstractor = inAbstractor;
            DropDownItemClicked += (sender, e) => ClickItemMenu(e.ClickedItem);
        }

        public CtrlSharepointAbstractor GetSharepointAbstractor() => abstractor;

        public ToolStripItem AsCtrlSharepointToolStripItem() => selected;

        public void LoadItems(ucSharepointNew inHost)
        {
            host = inHost;
            children = abstractor.Children(url).ToList();
        }

        /// <summary>The button listing the locations below this one.</summary>
        public ToolStripItem GetDropDownMenu()
        {
            var menu = new CtrlSharepointToolStripDropDownButton(url, abstractor) { host = host, Text = "..." };
            menu.DropDownItems.AddRange(children.ToArray());
            return menu;
        }

        public ToolStripItem FindItem(string inName)
        {
            return DropDownItems.Cast<ToolStripItem>().FirstOrDefault(i => string.Equals(i.Text, inName, StringComparison.OrdinalIgnoreCase));
        }

        public void ClickItemMenu(ToolStripItem inItem)
        {
            var location = inItem as CtrlSharepointToolStripMenuItem;
            if (location == null)
            {
                return;
            }
            selected = inItem;
            Text = inItem.Text;
            ToolStrip strip = Owner;
            if (strip != null)
            {
                for (int i = strip.Items.Count - 1; i > strip.Items.IndexOf(this); i--)
                {
                    strip.Items.RemoveAt(i);
                }
                var next = new CtrlSharepointToolStripDropDownButton(location.GetFullUrl(), abstractor);
                next.LoadItems(host);
                if (next.children.Count > 0)
                {
                    strip.Items.Add(next.GetDropDownMenu());
                }
            }
        }
    }

    /// <summary>A library entry of NavigationDropDown, from the client object model or from REST.</summary>
    internal sealed class ListToMenuOption : ToolStripMenuItem
    {
        private readonly ListReference list;

        public ListToMenuOption(Microsoft.SharePoint.Client.List inClientList, SharepointRESTAPI.DataObjects.SharepointList inRestList, NavigationDropDown inOwner)
        {
            list = new ListReference(inClientList, inRestList);
            Text = list.Title();
        }

        public ListReference SharepointList() => list;

        internal sealed class ListReference
        {
            private readonly Microsoft.SharePoint.Client.List clientList;
            private readonly SharepointRESTAPI.DataObjects.SharepointList restList;

            public ListReference(Microsoft.SharePoint.Client.List inClientList, SharepointRESTAPI.DataObjects.SharepointList inRestList)
            {
                clientList = inClientList;
                restList = inRestList;
            }

            public string Title() => clientList?.Title ?? restList?.Title;
            public string ServerRelativeUrl() => clientList?.DefaultViewUrl ?? (restList == null ? null : Uri.UnescapeDataString(new Uri(restList.FriendlyListUri).AbsolutePath));
        }
    }

    /// <summary>A web entry of NavigationDropDown.</summary>
    internal sealed class WebToMenuOption : ToolStripMenuItem
    {
        public WebToMenuOption(Microsoft.SharePoint.Client.Web inWeb)
        {
            CurrentWeb = inWeb;
            Text = inWeb.Title;
        }

        public Microsoft.SharePoint.Client.Web CurrentWeb { get; }
    }

    /// <summary>Forwards the REST connection's trace to the user debugger.</summary>
    internal sealed class GenericSPRESTAPIDebugHandler : SharepointRESTAPI.Debugging.IDebugHandler
    {
        public bool OnDebuggingEnabled() => PerfectCoding.Debugger.DebuggingIsActive;
        public Guid OnStartDebugging(string inMethodName) => Guid.NewGuid();
        public void OnInformation(Guid id, string inMethodName, string inMessage) => Trace(inMethodName, d => d.Information(inMessage));
        public void OnError(Guid id, string inMethodName, string inMessage, Exception ex) => Trace(inMethodName, d => d.Error(inMessage, ex));

        private static void Trace(string inMethodName, Action<PerfectCoding.IDebugger> inWrite)
        {
            PerfectCoding.IDebugger debugger = PerfectCoding.Debugger.UserDebugger.StartMemberDebugging(inMethodName, null);
            if (debugger != null)
            {
                inWrite(debugger);
                debugger.StopMemberDebugging();
            }
        }
        public void OnStopDebugging(Guid id, string inMethodName, string inMessage) { }
    }
}

namespace ALVORIA.CrmDataProvider.Resources
{
    /// <summary>
    /// The texts ucSharepointNew shows in its error box. Their resources are not in the
    /// repository: each is a placeholder made from its own name.
    /// </summary>
    internal static class Strings
    {
        internal const string GenericErrorTitle = "GenericErrorTitle";
        internal const string SerializedObjectErrorMessage = "SerializedObjectErrorMessage";
    }
}

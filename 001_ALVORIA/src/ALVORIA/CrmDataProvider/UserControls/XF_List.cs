/*
 * Wraps one SharePoint list that comes from either the client object model or a REST list object,
 * and reads its name and default view from whichever is present. Name prefers the client list's
 * title and falls back to the REST display name. GetDefaultView picks its source by whether the
 * owner has a tenant root site.
 */
using System.Collections.Generic;

using ALVORIA.CrmDataProvider.WebService;

namespace ALVORIA.CrmDataProvider.UserControls
{
    internal sealed class XF_List
    {
        private readonly SharepointRESTAPI.DataObjects.SharepointList _restApiList;
        private readonly Microsoft.SharePoint.Client.List _clientApiList;

        internal XF_List(
            CtrlSharepointAbstractor owner
            , Microsoft.SharePoint.Client.List clientApiList
            , SharepointRESTAPI.DataObjects.SharepointList restApiList
        )
        {
            _clientApiList = clientApiList;
            _restApiList = restApiList;
            this.Owner = owner;
        }

        private CtrlSharepointAbstractor Owner { get; }

        public string Name => _clientApiList?.Title ?? _restApiList?.DisplayName;

        public string GetDefaultView()
        {
            if (Owner.TenantRootSite != null)
            {
                // Load only queues the property for retrieval; ExecuteQuery makes the server round
                // trip, and DefaultViewUrl cannot be read before it.
                Owner.TenantRootSite.clientContext.Load(_clientApiList, l => l.DefaultViewUrl);
                Owner.TenantRootSite.clientContext.ExecuteQuery();
                return _clientApiList.DefaultViewUrl;
            }
            else
            {
                return _restApiList.FriendlyListUri;
            }
        }
    }
}

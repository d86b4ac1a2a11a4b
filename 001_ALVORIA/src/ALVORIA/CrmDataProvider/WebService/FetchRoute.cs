/*
 * Base for a named fetch route: subclasses supply Verb and ExecuteRoute, and the constructor
 * publishes ExecuteRoute through RouteHandler so FetchRouter can call the protected method.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using System;

namespace ALVORIA.CrmDataProvider.WebService
{
    public abstract class FetchRoute
    {
        public abstract string Verb { get; protected set; }

        protected abstract string ExecuteRoute(string inFetchXml, Func<OrganizationRequest, OrganizationResponse> defaultHandler);
        protected FetchRoute()
        {
            // The delegate binds to the subclass override, and the private setter keeps it fixed
            // afterwards.
            RouteHandler = ExecuteRoute;
        }

        private Func<string, Func<OrganizationRequest, OrganizationResponse>, string> _handler;
        public Func<string, Func<OrganizationRequest, OrganizationResponse>, string> RouteHandler
        {
            get
            {
                return this._handler;
            }
            private set
            {
                _handler = value;
            }
        }
    }
}

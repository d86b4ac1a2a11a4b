/*
 * Singleton that sends ExecuteFetchRequest messages to a registered FetchRoute. It finds a marker
 * in the FetchXml, reads the route name that follows, and wraps that route's string result in an
 * ExecuteFetchResponse. Any other request, or one with no marker or no matching route, goes to
 * defaultHandler.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using System;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class FetchRouter
    {
        /// <summary>
        /// Route names are compared case-insensitively, and one QueryExpressionRoute is registered
        /// from the start.
        /// </summary>
        private Dictionary<string, FetchRoute> _routes = new Dictionary<string, FetchRoute>(StringComparer.OrdinalIgnoreCase) { { dx.ars(-1282977663), new QueryExpressionRoute() } };

        #region Singleton Lifecycle Management

        private FetchRouter() { }
        private static readonly Lazy<FetchRouter> _lazy = new Lazy<FetchRouter>(() => new FetchRouter());
        public static FetchRouter Routing => _lazy.Value;

        #endregion

        /// <summary>
        /// Reading an unknown name gives null, and assigning null removes the name.
        /// </summary>
        public FetchRoute this[string inRouteName]
        {
            get
            {
                if (_routes.ContainsKey(inRouteName)) return _routes[inRouteName];

                return null;
            }
            set
            {
                if (value != null)
                {
                    if (!_routes.ContainsKey(inRouteName))
                        _routes.Add(inRouteName, null);
                    _routes[inRouteName] = value;
                    return;
                }

                if (this._routes.ContainsKey(inRouteName)) _routes.Remove(inRouteName);
            }
        }

        public OrganizationResponse Route(OrganizationRequest req, Func<OrganizationRequest, OrganizationResponse> defaultHandler)
        {
            if (req is ExecuteFetchRequest)
            {
                var xml = ((ExecuteFetchRequest)req).FetchXml;
                var startPos = xml.IndexOf(dx.ars(-1282977637));
                // A marker at position 0 is treated the same as no marker.
                if (startPos > 0)
                {
                    string selector = string.Empty;
                    // Reading starts 8 characters after the marker's start and stops at a quote or
                    // the end of the string, so a marker at 10 gives a name read from 18 onward.
                    for (int i = startPos + (7 + 1); i < xml.Length && xml[i] != '\'' && xml[i] != '"'; i++)
                        selector += xml[i].ToString();
                    var targetRoute = this[selector]?.RouteHandler;
                    if (targetRoute != null)
                        return new ExecuteFetchResponse() { [dx.ars(-1282979088)] = targetRoute(xml, defaultHandler) };
                }
            }

            // Reached for requests of other types and for names with no registered route.
            return defaultHandler(req);
        }
    }
}

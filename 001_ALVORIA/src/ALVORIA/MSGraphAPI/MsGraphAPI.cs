/*
 * Talks to Microsoft Graph for one tenant to list printers and printer shares, read users and
 * their licenses, read the tenant's subscribed SKUs, and sort users into license classes
 * (external, team member, per-app, CRM-licensed, orphaned) for counting. Every HTTP call goes
 * through the two ExternalDebugger overloads: a request factory is run again for each of up to
 * three attempts, the request is sent on one shared static HttpClient, and the result comes back
 * as a success flag plus the reply text, which callers convert into their result types. Each
 * request carries a bearer token from AccessToken, which either loads an ADAL connection or
 * fetches a client-credentials token and caches it under a lock. Lookups for many users go out as
 * batch POSTs of 20 entries, and list reads follow next links page by page up to an optional page
 * limit. License rules come from the LicenseSkuModel that LicenseSettings reads from
 * LicenseRegistry on each call.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.MSGraphAPI.UniversalPrint;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Web;

namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// Holds per-instance tenant, debugger, API version and token state, while the client id and
    /// the encoded secret are static fields shared by every instance in the process.
    /// </summary>
    public class MsGraphAPI : IGraphApi
    {
        /// <summary>
        /// Selects which client id and secret the first constructor installs; Licensing keeps the
        /// values the static field initialisers set.
        /// </summary>
        public enum Scope
        {
            Licensing,
            Printing
        }

        /// <summary>
        /// Printing overwrites the static __clientId and __appCallBack, so it changes the
        /// credentials of every instance in the process, including instances built later with
        /// Licensing, since no code path sets them back. The beta flag replaces apiVersion for this
        /// instance only.
        /// </summary>
        public MsGraphAPI(Guid inTenantId, Guid? inExternalDebuggerGuid = null, IDebugger inDebug = null, bool inUseGraphBetaEndpoint = false, Scope graphScope = Scope.Licensing)
        {
            TenantId = inTenantId;
            ExternalDebuggerGuid = inExternalDebuggerGuid ?? Guid.Empty;
            __debug = inDebug;
            if (graphScope == Scope.Printing)
            {
                __clientId = dx.ars(-1282940904);
                __appCallBack = dx.ars(-1282940729);
            }
            if (inUseGraphBetaEndpoint) this.apiVersion = dx.ars(-1282668417);
        }

        /// <summary>
        /// Builds an instance whose tokens come from the ADAL connection string instead of the
        /// client-credentials flow. TenantId stays Guid.Empty, so such an instance relies on a
        /// non-blank connection string; a blank one sends AccessToken to GetAccessToken with an
        /// empty tenant.
        /// </summary>
        public MsGraphAPI(string inAdalConnection, Guid? inExternalDebuggerGuid = null, IDebugger inDebug = null)
        {
            ExternalDebuggerGuid = inExternalDebuggerGuid ?? Guid.Empty;
            __debug = inDebug;
            _adalConnectionString = inAdalConnection;
        }

        /// <summary>
        /// One HttpClient shared by every instance and thread; ExternalDebugger sends on it
        /// synchronously by blocking on .Result.
        /// </summary>
        internal static HttpClient _staticHttpClient = new HttpClient();
        public const string apiEndPoint = "https://graph.microsoft.com";
        public const string logonUri = "https://login.microsoftonline.com/{0}/oauth2/token";
        public const string logonPayLoad = "resource={0}&client_id={1}&client_secret={2}&grant_type=client_credentials";
        public const string appCallBack = "https://graphapi.example";
        /// <summary>
        /// Compared case-insensitively with a SKU's capabilityStatus in SkuLicense to decide
        /// whether its consumed units are reported.
        /// </summary>
        public static readonly string SkuCapabilityEnabled = dx.ars(-1282730808);

        /// <summary>
        /// Static, so GetAccessToken and GetConsentUri both read whichever value the most recent
        /// Printing-scope constructor left here.
        /// </summary>
        static string __clientId = dx.ars(-1282940738);
        /// <summary>
        /// Holds Base64 text that GetAccessToken decodes as ASCII and URL-encodes into the token
        /// request body; text that is not valid Base64 makes that step throw FormatException.
        /// </summary>
        static string __appCallBack = dx.ars(-1282939035);
        /// <summary>
        /// Optional debugger handed in by the caller; when set, methods log to it instead of
        /// starting a new debugging session of their own.
        /// </summary>
        IDebugger __debug;
        Guid __externalDebuggerGuid;
        /// <summary>
        /// Optionally, we might get an external debugger Guid
        /// </summary>
        public Guid ExternalDebuggerGuid
        {
            get { return __externalDebuggerGuid; }
            private set { __externalDebuggerGuid = value; }
        }
        Guid __tenantId;
        /// <summary>
        /// Indicates which tenant will be used to connect to the Graph API endpoint
        /// </summary>
        public Guid TenantId
        {
            get { return __tenantId; }
            private set { __tenantId = value; }
        }
        /// <summary>
        /// The API version that will be used to communicate with MSGraph
        /// See: https://developer.microsoft.com/en-us/graph/docs/api-reference/v1.0/resources/resources-index
        /// </summary>
        private string __apiVersion = dx.ars(-1282940915);
        /// <summary>
        /// Inserted into every request URL after the endpoint prefix; changing it affects all later
        /// requests of this instance, including requests rebuilt on retry.
        /// </summary>
        public string apiVersion
        {
            get { return __apiVersion; }
            set { __apiVersion = value; }
        }

        /// <summary>
        /// Second name for apiVersion; both properties read and write the same backing field.
        /// </summary>
        public string ApiVersion
        {
            get { return apiVersion; }
            set { apiVersion = value; }
        }
        private AdalGraph _AdalConnection;
        /// <summary>
        /// Loads the ADAL connection on first use and keeps it for the life of the instance; the
        /// cast throws InvalidCastException if LoadConnection returns something other than
        /// AdalGraph.
        /// </summary>
        private AdalGraph AdalConnection()
        {
            if (_AdalConnection == null) _AdalConnection = (AdalGraph)AdalCore.LoadConnection(_adalConnectionString, null);
            return _AdalConnection;
        }
        private string _adalConnectionString = null;
        /// <summary>
        /// Guards creation of _accessToken so concurrent callers on one instance send at most one
        /// token request at a time.
        /// </summary>
        object _lockObj = new object();
        /// <summary>
        /// Called many times during one classification run; each call goes back to
        /// LicenseRegistry.Current() for the SKU model.
        /// </summary>
        internal LicenseSkuModel LicenseSettings()
        {
            return LicenseRegistry.Current().SkuModel();
        }
        /// <summary>
        /// A non-blank ADAL connection string selects the ADAL token, otherwise the cached
        /// client-credentials token is used. Request factories call this on every attempt, so a
        /// retried request picks up a token renewed in between.
        /// </summary>
        internal string AccessToken()
        {
            if (!string.IsNullOrWhiteSpace(_adalConnectionString))
            {
                return AdalConnection().AuthenticationResult.AccessToken;
            }
            else
            {
                return GetAccessToken().access_token;
            }
        }
        /// <summary>
        /// Per-instance token cache; set back to null when it has aged out or when a fetch fails,
        /// which forces the next call to request a new token.
        /// </summary>
        AuthenticationResult _accessToken = null;
        /// <summary>
        /// Checks the cached token's age outside the lock and repeats the null check inside it, so
        /// two threads that both find the cache empty still fetch only one token. On failure the
        /// cache is cleared and the error is rethrown wrapped in a new Exception whose inner
        /// exception is the original.
        /// </summary>
        internal AuthenticationResult GetAccessToken()
        {
            if (_accessToken != null)
            {
                int expiresInSecs = 3600;
                int.TryParse(_accessToken.expires_in, out expiresInSecs);
                if (_accessToken.CreatedOn.AddSeconds(expiresInSecs + 120) < DateTime.UtcNow)
                {
                    _accessToken = null;
                }
            }
            lock (_lockObj)
            {
                if (_accessToken == null)
                {
                    // An injected __debug wins; otherwise a plugin debugging session starts when
                    // an external debugger Guid was given, or a user session when debugging is
                    // active. With neither, debug stays null and every debug?. call below does
                    // nothing. Most methods in this class open with the same pattern.
                    IDebugger debug = null;
                    if (ExternalDebuggerGuid != Guid.Empty)
                    {
                        debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282854472));
                    }
                    else if (Debugger.DebuggingIsActive)
                    {
                        debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282854472));
                    }
                    try
                    {
                        // ExternalDebugger runs this factory once per attempt, so each retry gets
                        // a new request message with new content, because an HttpRequestMessage
                        // that has been sent cannot be sent again.
                        Func<HttpRequestMessage> requestMethod = () =>
                        {
                            string tenant = TenantId.ToString(dx.ars(-1282629597));
                            HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Post, string.Format(dx.ars(-1282940493), tenant));
                            if (Debugger.DebuggingIsActive)
                            {
                                debug?.Information(dx.ars(-1282940824));
                            }
                            // Each form value is URL-encoded. Because the secret is decoded here,
                            // inside the factory, a decoding failure is caught by ExternalDebugger
                            // and counted as a failed attempt instead of escaping at once.
                            var content = string.Format(dx.ars(-1282940804), HttpUtility.UrlEncode(dx.ars(-1282614913)), HttpUtility.UrlEncode(__clientId), HttpUtility.UrlEncode(Encoding.ASCII.GetString(Convert.FromBase64String(__appCallBack))));
                            hrm.Content = new StringContent(content);
                            hrm.Content.Headers.ContentType = new MediaTypeHeaderValue(dx.ars(-1282659990));
                            return hrm;
                        };
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282933130));
                        }
                        // tp.Item1 is the success flag; tp.Item2 is the reply text on success, or
                        // the last error text after three failed attempts.
                        var tp = ExternalDebugger(requestMethod, ExternalDebuggerGuid, null, false, __debug, null);
                        if (tp.Item1)
                        {
                            // The cast relies on an explicit conversion from the reply string that
                            // AuthenticationResult must define; without one this line would not
                            // compile.
                            _accessToken = (AuthenticationResult)tp.Item2;
                        }
                        else
                        {
                            // Thrown inside the try, so the catch below wraps it a second time;
                            // callers see both messages, with this exception as the inner one.
                            throw new Exception(dx.ars(-1282933169) + string.Format(dx.ars(-1282940493), TenantId.ToString(dx.ars(-1282629597))) + dx.ars(-1282463435) + tp.Item2);
                        }
                    }
                    catch (Exception ex)
                    {
                        _accessToken = null;
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Error(dx.ars(-1282933204), ex);
                        }
                        throw new Exception(dx.ars(-1282933229) + ex.Message, ex);
                    }
                    finally
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.StopMemberDebugging();
                        }
                    }
                }
            }
            return _accessToken;
        }
        /// <summary>
        /// Reads the first page, then keeps requesting while a next link is present. AADPageLimit
        /// counts pages including the first: 1 reads only the first page, 1000 reads at most 1000
        /// pages, and -1 removes the limit. Union drops items that are equal under
        /// JSONUniversalPrinter's default equality.
        /// </summary>
        private JSONPrinterCollection requestJSONPrinterCollection(string method, int AADPageLimit, string apiVersion)
        {
            // A null second argument selects the string overload, since null cannot convert to
            // int.
            var jsonUpr = requestJSONPrinterCollection(method, null, apiVersion);
            var odatanextLink = jsonUpr.NextLink;
            int i = 1;
            while (!string.IsNullOrEmpty(odatanextLink))
            {
                if (AADPageLimit > -1 && i >= AADPageLimit) break;
                var joinUpr = requestJSONPrinterCollection(method, odatanextLink, apiVersion);
                jsonUpr.Printers = new List<JSONUniversalPrinter>(Enumerable.Union(jsonUpr.Printers, joinUpr.Printers));
                odatanextLink = joinUpr.NextLink;
                i++;
            }
            return jsonUpr;
        }
        /// <summary>
        /// Wraps one requestApiJSONResultStructure call in a debugging session and rethrows any
        /// failure inside a new Exception that keeps the original as inner exception.
        /// </summary>
        private JSONPrinterCollection requestJSONPrinterCollection(string method, string nextLink, string apiVersion)
        {
            JSONPrinterCollection uprs = default(JSONPrinterCollection);

            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282939096));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282939096));
            }

            try
            {
                uprs = requestApiJSONResultStructure<JSONPrinterCollection>(dx.ars(-1282939110) + method, apiVersion, null, null);
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282938908), ex);
                }
                throw new Exception(dx.ars(-1282938940) + ex.Message, ex);
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
            return uprs;
        }
        /// <summary>
        /// Each read of the property runs the whole paged request again. The Select is lazy, so
        /// UniversalPrinter objects are created while the caller enumerates and created anew on
        /// each enumeration; a null collection yields an empty list.
        /// </summary>
        public IEnumerable<UniversalPrinterBase> Printers
        {
            get
            {
                var jsonUpr = requestJSONPrinterCollection(dx.ars(-1282939003), 1000, dx.ars(-1282938988));
                IEnumerable<UniversalPrinter> prs = jsonUpr?.Printers.Select(CreateUniversalPrinterFromJson);
                if (prs == null)
                {
                    prs = new List<UniversalPrinter>();
                }
                return prs;
            }
        }
        /// <summary>
        /// Same flow as Printers, over the printer share list, wrapping each item as
        /// UniversalPrinterShare.
        /// </summary>
        public IEnumerable<UniversalPrinterBase> PrinterShares
        {
            get
            {
                var jsonUpr = requestJSONPrinterCollection(dx.ars(-1282939292), 1000, dx.ars(-1282938988));
                IEnumerable<UniversalPrinterShare> ups = jsonUpr?.Printers.Select(CreateUniversalPrinterShareFromJson);
                if (ups == null)
                {
                    ups = new List<UniversalPrinterShare>();
                }
                return ups;
            }
        }
        /// <summary>
        /// Static, so it uses the process-wide __clientId current at the time of the call, which a
        /// Printing-scope constructor may already have replaced.
        /// </summary>
        public static string GetConsentUri(string inTenantId)
        {
            return string.Format(dx.ars(-1282939272), inTenantId, __clientId, dx.ars(-1282939364));
        }
        /// <summary>
        /// Returns the verified domain names of a certain tenant, without specifying credentials
        /// </summary>
        /// <param name="inTenantId"></param>
        /// <returns></returns>
        public static IEnumerable<string> AADDomainPreview(Guid inTenantId, IOrganizationService inMC, Guid? inPluginDebuggerGuid = null, IDebugger inDebug = null)
        {
            // Builds a Licensing-scope instance with the default apiVersion, so tokens come from
            // the client-credentials flow for the given tenant.
            MsGraphAPI api = new MsGraphAPI(
                inTenantId,
                inPluginDebuggerGuid,
                inDebug
            );
            return api.AADDomainPreview(inMC);
        }
        /// <summary>
        /// Reads the CRM domain records matching the two conditions, looks those names up in Graph
        /// limited to the first batch of 20, and returns the lower-cased, distinct domain parts of
        /// the UPNs found, leaving out any domain containing the fixed text checked below. Failures
        /// are logged and rethrown unchanged.
        /// </summary>
        public IEnumerable<string> AADDomainPreview(IOrganizationService inMC)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282939196));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282939196));
            }
            try
            {
                QueryExpression verifiedQuery = new QueryExpression(dx.ars(-1282568251));
                verifiedQuery.ColumnSet = new ColumnSet(dx.ars(-1282568586));
                verifiedQuery.Criteria.AddCondition(dx.ars(-1282453370), ConditionOperator.Equal, false);
                verifiedQuery.Criteria.AddCondition(dx.ars(-1282568230), ConditionOperator.Equal, 0);
                // Every returned record must carry the name attribute, or the indexer throws
                // KeyNotFoundException and the method fails.
                List<string> verifiedDomains = new List<string>(inMC.RetrieveMultiple(verifiedQuery).Entities.Select(e => e.Attributes[dx.ars(-1282568586)].ToString()));
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282939222) + verifiedDomains.Count);
                }
                List<string> domainNames = null;
                // A page limit of 1 means only the first 20 names are sent; with more domain
                // records the rest are not looked up.
                var users = GetUsers(verifiedDomains, 1);
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282939261) + users?.Users.Count);
                }
                domainNames = new List<string>(users.Users.Select(u => u.userPrincipalName.Split('@')[1]));
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282939236) + domainNames?.Count);
                }

                // Filtering and lower-casing run lazily when the caller enumerates; Distinct runs
                // after ToLower, so names that differ only in case collapse into one.
                return domainNames.Where(d => !d.Contains(dx.ars(-1282656115))).Select(d => d.ToLower()).Distinct();
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282939579), ex);
                }
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Builds a Licensing-scope instance for the tenant and runs the instance check with it.
        /// </summary>
        public static bool EnsureCrmUsersAreAAD(Guid inTenantId, IOrganizationService inMC, Guid? inPluginDebuggerGuid = null, IDebugger inDebug = null)
        {
            MsGraphAPI api = new MsGraphAPI(
                inTenantId,
                inPluginDebuggerGuid,
                inDebug
            );
            return api.EnsureCrmUsersAreAAD(inMC);
        }

        /// <summary>
        /// Returns true when every CRM domain record found has a matching domain part among the
        /// Graph UPNs; any unmatched record makes it throw ArgumentException, so it never returns
        /// false. Which users are read depends on CountUsersCrmBased: a filtered batch lookup by
        /// domain name when it is true, the whole directory otherwise.
        /// </summary>
        public bool EnsureCrmUsersAreAAD(IOrganizationService inMC)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282939594));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282939594));
            }
            try
            {
                // attelLicensingInstalled chooses between the filtered batch lookup and reading
                // every user page.
                var attelLicensingInstalled = CountUsersCrmBased(inMC);
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282939624) + attelLicensingInstalled.ToString());
                }
                QueryExpression verifiedQuery = new QueryExpression(dx.ars(-1282568251));
                verifiedQuery.ColumnSet = new ColumnSet(dx.ars(-1282568586));
                verifiedQuery.Criteria.AddCondition(dx.ars(-1282453370), ConditionOperator.Equal, false);
                verifiedQuery.Criteria.AddCondition(dx.ars(-1282568230), ConditionOperator.Equal, 0);

                EntityCollection domains = inMC.RetrieveMultiple(verifiedQuery);
                List<string> verifiedDomains = new List<string>(domains.Entities.Select(e => e.Attributes[dx.ars(-1282568586)].ToString()));

                if (debug != null)
                {
                    debug.Information(dx.ars(-1282939222) + verifiedDomains.Count);
                }
                List<string> userNames = null;
                // A null list sends GetUsers to the unfiltered overload with no page limit, so
                // every directory page is read.
                var users = GetUsers(attelLicensingInstalled ? verifiedDomains : null);
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282939261) + users?.Users.Count);
                }
                userNames = new List<string>(users.Users.Select(u => u.userPrincipalName.Split('@')[1]));
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282939236) + userNames?.Count);
                }

                // List.Contains compares exactly and case-sensitively, and the UPN domain parts
                // are not lower-cased here, so a record named "Example.org" does not match a UPN
                // ending in "@example.org".
                IEnumerable<Entity> domainsNotPresentInAAD = domains.Entities.Where(e => !userNames.Contains(e.Attributes[dx.ars(-1282568586)].ToString()));
                if (domainsNotPresentInAAD.Count() > 0)
                {
                    try
                    {
                        throw new ArgumentException(dx.ars(-1282939454) + domainsNotPresentInAAD.FirstOrDefault()?.Attributes[dx.ars(-1282568586)]);
                    }
                    catch
                    {
                        throw new ArgumentException(dx.ars(-1282939476));
                    }
                }
                // Follows the CRM paging cookie and page number through further domain pages and
                // applies the same check to each; userNames is built once from the single Graph
                // fetch above and reused for every page.
                while (domains.MoreRecords)
                {
                    verifiedQuery.PageInfo.PagingCookie = domains.PagingCookie;
                    verifiedQuery.PageInfo.PageNumber++;
                    domains = inMC.RetrieveMultiple(verifiedQuery);
                    domainsNotPresentInAAD = domains.Entities.Where(e => !userNames.Contains(e.Attributes[dx.ars(-1282568586)].ToString()));
                    if (domainsNotPresentInAAD.Count() > 0)
                    {
                        try
                        {
                            throw new ArgumentException(dx.ars(-1282939454) + domainsNotPresentInAAD.FirstOrDefault()?.Attributes[dx.ars(-1282568586)]);
                        }
                        catch
                        {
                            throw new ArgumentException(dx.ars(-1282939476));
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282939579), ex);
                }
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Fetches all users from graph where the UPN ends on inUserNames
        /// </summary>
        /// <param name="inUserNames"></param>
        /// <returns></returns>
        public UserCollection GetUsers(List<string> inUserNames)
        {
            // -1 means no batch limit: every name is sent, 20 per batch.
            return GetUsers(inUserNames, -1);
        }
        /// <summary>
        /// Fetches all users from graph where the UPN ends on inUserNames
        /// </summary>
        /// <param name="inUserNames"></param>
        /// <returns></returns>
        public UserCollection GetUsers(List<string> inUserNames, int AADPageLimit)
        {
            // A null list switches to the unfiltered directory read, where AADPageLimit counts
            // pages; a non-null list is looked up by name, where AADPageLimit counts batches of 20
            // names.
            if (inUserNames == null) return GetUsers(AADPageLimit);
            return getUsers(inUserNames, AADPageLimit);
        }

        /// <summary>
        /// Public entry to the classification; it returns null instead of throwing when anything
        /// inside fails.
        /// </summary>
        public List<User> GetTeamMembersInCrm(ManagedConnection inParsedConnection = null, bool inCreateUserOverview = false, IEnumerable<User> inTMCache = null)
        {
            return getTeamMembersInCrm(inParsedConnection, inCreateUserOverview, inTMCache);
        }

        /// <summary>
        /// Runs one CRM query with a single equality condition and returns true when at least one
        /// returned record carries both attributes checked below. A null service, an empty result
        /// or records lacking either attribute give false; only the records of the first returned
        /// page are examined.
        /// </summary>
        public bool CountUsersCrmBased(IOrganizationService inOrgServ)
        {
            if (inOrgServ != null)
            {
                QueryExpression countUserQuery = new QueryExpression(dx.ars(-1282548236));
                countUserQuery.ColumnSet = new ColumnSet(dx.ars(-1282548300));
                countUserQuery.Criteria.AddCondition(dx.ars(-1282548681), ConditionOperator.Equal, dx.ars(-1282853887));
                EntityCollection countUsers = inOrgServ.RetrieveMultiple(countUserQuery);
                if (countUsers.Entities.Count > 0)
                {
                    return 0 < countUsers.Entities.Where(e =>
                    e.Attributes.ContainsKey(dx.ars(-1282040554)) &&
                    e.Attributes.ContainsKey(dx.ars(-1282297035))
                    ).Count();
                }
            }
            return false;
        }

        /// <summary>
        /// With a parsed connection it reads the CRM domain names and role assignments, takes users
        /// from inTMCache or Graph, collects users holding CRM roles, keeps only users whose UPN
        /// domain is a CRM domain, and classifies them. Without a connection it classifies
        /// inTMCache or all Graph users with no role users. A non-empty cached result on the
        /// connection is returned before any work, and any exception makes the method return null.
        /// </summary>
        private List<User> getTeamMembersInCrm(ManagedConnection inParsedConnection, bool inCreateUserOverview, IEnumerable<User> inTMCache)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282939493));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282939493));
            }
            try
            {
                // An empty cached list is not reused, so the whole run repeats until it yields at
                // least one user.
                if (inParsedConnection?.EnableUserCountCache == true && inParsedConnection._tmCountCache != null && inParsedConnection._tmCountCache.Count > 0)
                {
                    return inParsedConnection._tmCountCache;
                }
                bool attelLicensingInstalled = false;
                if (inParsedConnection != null)
                {
                    IOrganizationService orgService = inParsedConnection.CrmCommunicator.GetBaseProvider();
                    attelLicensingInstalled = CountUsersCrmBased(orgService);
                }
                IEnumerable<User> src = null;
                List<User> pappRoleUsers = new List<User>();
                if (inParsedConnection != null)
                {
                    // Item1 holds the CRM domain names; Item2 pairs a key matched against
                    // lower-cased UPNs with the values that become the user's UserRole objects.
                    var crmDomainNames = inParsedConnection.GetCrmDomainNamesPAPAL(inParsedConnection);
                    List<string> domainNames = crmDomainNames.Item1.Select(n => n.ToLower()).ToList();
                    if (debug != null)
                    {
                        debug.Information(dx.ars(-1282939236) + domainNames?.Count);
                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282939778) + domainNames?.Count + dx.ars(-1282939831));
                    }
                    if (debug != null)
                    {
                        debug.Information(dx.ars(-1282939902) + attelLicensingInstalled.ToString());
                    }
                    // A non-empty inTMCache replaces the Graph read; an empty one is treated like
                    // null.
                    if (inTMCache != null && inTMCache.Count() > 0)
                    {
                        src = inTMCache;
                    }
                    else
                    {
                        src = GetUsers(attelLicensingInstalled ? domainNames : null).Users;
                    }
                    // Keyed by lower-cased UPN so role keys match regardless of case; two users
                    // whose UPNs differ only in case make ToDictionary throw, and the outer catch
                    // turns that into a null result.
                    Dictionary<string, User> users = src.ToDictionary(u => u.userPrincipalName.ToLower(), u => u);
                    if (debug != null)
                    {
                        debug.Information(dx.ars(-1282939665) + src.Count());
                    }
                    try
                    {
                        // A failure while assigning roles is only logged; users handled before the
                        // failure keep their roles and their place in pappRoleUsers.
                        foreach (var roleAssignment in crmDomainNames.Item2)
                        {
                            if (users.ContainsKey(roleAssignment.Key.ToLower()))
                            {
                                User user = users[roleAssignment.Key.ToLower()];
                                // UserRoles is replaced, not merged, on the same User instance
                                // that src holds, so the roles travel into the classification with
                                // it.
                                user.UserRoles = roleAssignment.Value.Select(roleName => new UserRole(roleName)).ToList();
                                // A user joins pappRoleUsers only when at least one created
                                // UserRole is non-null; an empty value list leaves the user out.
                                if (user.UserRoles.Where(role => role != null).FirstOrDefault() != null)
                                {
                                    pappRoleUsers.Add(user);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        debug?.Information(dx.ars(-1282939682) + ex.Message);
                    }
                    // Domain filtering comes after role matching, so a role user outside the CRM
                    // domains is still in pappRoleUsers but is no longer in src and is therefore
                    // never classified.
                    src = src.Where(u => domainNames.Contains(u.userPrincipalName.Split('@')[1].ToLower()));
                    if (Debugger.DebuggingIsActive && debug != null)
                    {
                        debug.Information(src?.Count() + dx.ars(-1282939724));
                    }
                }
                else
                {
                    // Without a connection pappRoleUsers stays empty, so no user can be classified
                    // as per-app.
                    src = inTMCache ?? GetUsers().Users;
                }
                // The classification returns every user of src with its flags set, not only team
                // members; the log line below splits the counts by IsTeamMember.
                List<User> teamMembers = GetTeamMemberListIsolatedViaUser(src, pappRoleUsers, debug, false);
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Information(string.Format(dx.ars(-1282939756), src.Count(), teamMembers.Where(u => u.IsTeamMember).Count(), teamMembers.Where(u => !u.IsTeamMember).Count()));
                }
                // The cache is written whenever the flag is set, even with an empty list, which
                // the check at the top then ignores on the next call.
                if (inParsedConnection?.EnableUserCountCache == true)
                {
                    inParsedConnection._tmCountCache = teamMembers;
                }
                return teamMembers;
            }
            catch
            {
                return null;
            }
        }

        public bool UserIsReadOnlyUsers(string inUpn)
        {
            return false;
        }

        /// <summary>
        /// True when the user holds at least one license matching a TeamMemberSkus() pattern. The UPN must
        /// contain '@' and must not contain the external marker, or ArgumentException is thrown.
        /// With fireAndForget, a failed license lookup returns false instead of throwing.
        /// </summary>
        public bool UserIsTeamMemberUser(string inUpn, bool fireAndForget = false)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282934676));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282934676));
            }
            try
            {
                // A null inUpn throws NullReferenceException here; either exception passes through
                // the catch below and is rethrown unchanged.
                if (inUpn.Contains(dx.ars(-1282656115)) || !inUpn.Contains(dx.ars(-1282656107))) throw new ArgumentException(dx.ars(-1282934703) + inUpn + dx.ars(-1282934746));
                List<AssignedLicense> als = GetLicenseDetail(inUpn, fireAndForget);
                if (fireAndForget && als == null) return false;
                // Each assigned license is tested against the TeamMemberSkus patterns; the lazy
                // Where runs once, when Count() enumerates it.
                var registeredLicenses = als.Where(l => skuIsRegistered(l));
                if (registeredLicenses.Count() == 0)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282934777) + inUpn + dx.ars(-1282934538));
                    }
                    return false;
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282934777) + inUpn + dx.ars(-1282934578));
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282934624), ex);
                }
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Returns the license list parsed from the reply. With fireAndForget, an HTTP error status
        /// yields no error text from the sender, so after three attempts the method returns null;
        /// without it, the last reply text is thrown and then wrapped with the UPN in the message.
        /// </summary>
        public List<AssignedLicense> GetLicenseDetail(string inUpn, bool fireAndForget = false)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282934524));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282934524));
            }
            try
            {
                Func<HttpRequestMessage> requestMethod = () =>
                {
                    HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Get, dx.ars(-1282940654) + apiVersion + dx.ars(-1282934906));
                    hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
                    return hrm;
                };

                var tp = ExternalDebugger(requestMethod, ExternalDebuggerGuid, null, fireAndForget, __debug, null);
                if (tp.Item1)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282934294));
                    }
                    // The cast relies on an explicit conversion from the reply text defined on
                    // AssignedLicenseCollection.
                    return ((AssignedLicenseCollection)tp.Item2).Licenses;
                }
                else
                {
                    if (fireAndForget) return null;
                    else throw new Exception(tp.Item2);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282934320), ex);
                }
                throw new Exception(dx.ars(-1282934343) + inUpn + dx.ars(-1282998151) + ex.Message, ex);
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        private UniversalPrinter CreateUniversalPrinterFromJson(JSONUniversalPrinter inJUP)
        {
            return new UniversalPrinter(inJUP, this);
        }
        private UniversalPrinterShare CreateUniversalPrinterShareFromJson(JSONUniversalPrinter inJUP)
        {
            return new UniversalPrinterShare(inJUP, this);
        }
        /// <summary>
        /// Used as the request factory in SubscribedSkus, so URL and token are built again for each
        /// attempt.
        /// </summary>
        private HttpRequestMessage RequestHrmSubscribedSkus()
        {
            HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Get, dx.ars(-1282940654) + apiVersion + dx.ars(-1282934896));
            hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
            return hrm;
        }
        /// <summary>
        /// Reads the tenant's subscribed SKUs. A failed reply is thrown as an Exception carrying
        /// the reply text so that the catch below can handle it like any other failure.
        /// </summary>
        internal List<SubscribedSku> SubscribedSkus()
        {

            Tuple<bool, string> t = null;
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282934644));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282934644));
            }
            try
            {
                try
                {
                    t = ExternalDebugger(RequestHrmSubscribedSkus, ExternalDebuggerGuid, null, false, __debug, null);
                    if (t.Item1)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282932875));
                        }
                        return ((SubscribedSkuCollection)t.Item2).Items;
                    }
                    else
                    {
                        throw new Exception(t.Item2);
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Error(dx.ars(-1282932920), ex);
                    }
                    // The cast uses an explicit conversion from string defined on
                    // JSONGenericError; a non-null result surfaces as InvalidDataException with
                    // its error_description, a null result selects the generic wrapper.
                    JSONGenericError jge = (JSONGenericError)ex.Message;
                    if (jge != null)
                    {
                        throw new InvalidDataException(jge.error_description);
                    }
                    else throw new Exception(dx.ars(-1282932936) + ex.Message, ex);
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Fetches all users from graph
        /// </summary>
        /// <returns></returns>
        public UserCollection GetUsers()
        {
            // -1 reads every page of the directory.
            return GetUsers(-1);
        }
        /// <summary>
        /// Fetches all users from graph
        /// </summary>
        /// <returns></returns>
        public UserCollection GetUsers(int AADPageLimit)
        {
            // Starts at the first page with a fixed query suffix; AADPageLimit counts pages
            // including the first.
            return GetUsers(dx.ars(-1282932758), AADPageLimit);
        }
        /// <summary>
        /// Fetches all users from graph with the given page info
        /// </summary>
        /// <returns></returns>
        public UserCollection GetUsers(string pageInfo)
        {
            return GetUsers(pageInfo, -1);
        }
        /// <summary>
        /// Fetches all users from graph with the given page info
        /// </summary>
        /// <returns></returns>
        public UserCollection GetUsers(string pageInfo, int AADPageLimit)
        {
            // With a null first argument the (string, string) overload is chosen and builds the
            // first-page URL from apiVersion and pageInfo. Later pages pass the next link as
            // inQuery, which that overload sends as the complete URL, so their second argument is
            // not used.
            UserCollection aadUsers = getUsers(null, pageInfo);
            string odatanextLink = aadUsers.NextLink;
            int i = 1;
            while (!string.IsNullOrEmpty(odatanextLink))
            {
                // Example: AADPageLimit 3 reads three pages, because i is 1 after the first page,
                // 2 after the second, 3 after the third, and the check then stops the loop. With
                // -1 the loop ends only when a page has no next link.
                if (AADPageLimit > -1 && i >= AADPageLimit) break;
                UserCollection joinUsers = getUsers(odatanextLink, dx.ars(-1282938988));
                aadUsers.Users = new List<User>(Enumerable.Union(aadUsers.Users, joinUsers.Users));
                odatanextLink = joinUsers.NextLink;
                i++;
            }
            // The result holds new User objects carrying only userPrincipalName, IsTeamMember, id
            // and assignedLicenses; other fields read from Graph are not carried over.
            UserCollection users = new UserCollection();
            users.Users = new List<User>();
            users.odatacontext = aadUsers.odatacontext;
            users.NextLink = aadUsers.NextLink;
            foreach (var aadUser in aadUsers.Users)
            {
                users.Users.Add(new User()
                {
                    userPrincipalName = aadUser.userPrincipalName,
                    IsTeamMember = aadUser.IsTeamMember,
                    id = aadUser.id,
                    assignedLicenses = aadUser.assignedLicenses
                });
            }
            return users;
        }

        /// <summary>
        /// Fetches a user with a certain userPrincipalName
        /// </summary>
        /// <param name="inUpn"></param>
        /// <returns></returns>
        public User GetUser(string inUpn)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282934463));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282934463));
            }
            try
            {
                // The URL is the fixed prefix, the UPN as given and a fixed suffix; the factory
                // runs again on each attempt.
                Func<HttpRequestMessage> requestMethod = () =>
                {
                    HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Get, dx.ars(-1282934434) + inUpn + dx.ars(-1282934363));
                    hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
                    return hrm;
                };
                try
                {
                    var tp = ExternalDebugger(requestMethod, ExternalDebuggerGuid, null, false, __debug, null);
                    if (tp.Item1)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282934149));
                        }
                        // Converted from the reply text through an explicit conversion defined on
                        // User.
                        return (User)tp.Item2;
                    }
                    else
                    {
                        throw new Exception(tp.Item2);
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Error(dx.ars(-1282938908), ex);
                    }
                    // Same error conversion as SubscribedSkus, except that the generic wrapper
                    // message names the UPN.
                    JSONGenericError jge = (JSONGenericError)ex.Message;
                    if (jge != null)
                    {
                        throw new InvalidDataException(jge.error_description);
                    }
                    else throw new Exception(dx.ars(-1282934434) + inUpn + dx.ars(-1282998151) + ex.Message, ex);
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Batch lookup by name with no batch limit.
        /// </summary>
        private UserCollection getUsers(List<string> inUserNames)
        {
            return getUsers(inUserNames, -1);
        }
        /// <summary>
        /// Looks users up by name in Graph batch requests of 20 entries, builds each batch body as
        /// text, and keeps the first record of every sub-reply. AADPageLimit caps the number of
        /// batches and -1 sends them all. Example: 45 names give batches of 20, 20 and 5; with a
        /// limit of 2 only the first 40 names are looked up. An empty list sends nothing and
        /// returns null, because the collection is created only inside the loop.
        /// </summary>
        private UserCollection getUsers(List<string> inUserNames, int AADPageLimit)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282933943));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282933943));
            }
            try
            {
                UserCollection users = null;
                int pt = 0;
                int pps = 20;
                // page is a lazy query over inUserNames; each round builds the next one from pt
                // after pt has been increased.
                IEnumerable<string> page = inUserNames.Skip(pt * pps).Take(pps);
                while (page.Count() > 0)
                {
                    // The limit is tested before pt is increased, so a limit of 1 sends exactly
                    // one batch.
                    if (AADPageLimit > -1 && pt >= AADPageLimit) break;
                    StringBuilder paramBuilder = new StringBuilder(4096);
                    paramBuilder.AppendLine(dx.ars(-1282933963));
                    // first turns true after the first entry, so the separator line is written
                    // before every entry except the first.
                    bool first = false;
                    pt++;
                    foreach (var userName in page)
                    {
                        if (first)
                        {
                            paramBuilder.AppendLine(dx.ars(-1282649187));
                        }
                        first = true;
                        paramBuilder.AppendLine(dx.ars(-1282622861));
                        paramBuilder.AppendLine(dx.ars(-1282934001) + userName + dx.ars(-1282933991));
                        paramBuilder.AppendLine(dx.ars(-1282933786));
                        // The name, after the replacement, is escaped with Uri.EscapeDataString so
                        // it can sit inside the URL of the batch sub-request.
                        paramBuilder.AppendLine(dx.ars(-1282933767) + Uri.EscapeDataString(userName.Replace(dx.ars(-1282657679), dx.ars(-1282933857))) + dx.ars(-1282934172));
                        paramBuilder.Append('}');
                    }
                    paramBuilder.AppendLine(dx.ars(-1282934163));
                    Func<HttpRequestMessage> requestMethod = RequestHrmUsers;
                    // The body is passed as a MemoryStream; ExternalDebugger copies it for each
                    // attempt, so every retry resends the whole batch.
                    byte[] rp = Encoding.UTF8.GetBytes(paramBuilder.ToString());
                    MemoryStream oms = new MemoryStream(rp);
                    var tp = ExternalDebugger(requestMethod, ExternalDebuggerGuid, oms, false, __debug, null);
                    if (users == null)
                    {
                        users = new UserCollection();
                        users.Users = new List<User>();
                    }
                    if (tp.Item1)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282934149));
                        }

                        BatchResponse<User> response = (BatchResponse<User>)tp.Item2;
                        // Any sub-reply with a body but no parsed content counts as an error: all
                        // such errors are serialised to JSON and thrown, so one failed entry fails
                        // the whole lookup and discards the batches already collected.
                        if (response.responses.Where(r => r != null && r.body != null && r.body.ResponseContent == null).FirstOrDefault() != null)
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                debug?.Information(dx.ars(-1282934184) + response.responses.Where(r => r != null && r.body != null && r.body.ResponseContent == null).Count());
                                debug?.Information(dx.ars(-1282934266) + paramBuilder.ToString());
                                debug?.Information(dx.ars(-1282934253) + tp.Item2.ToString());
                            }
                            // Distinct uses JSONBatchError's default equality when removing
                            // repeated errors.
                            JSONBatchError[] batchErrors = response.responses.Where(r => r != null && r.body != null && r.body.ResponseContent == null).Select(r => new JSONBatchError()
                            {
                                id = r.id,
                                error = (JSONGenericError)r.body.Content
                            }).Distinct().ToArray();
                            MemoryStream errorStream = new MemoryStream();

                            (new DataContractJsonSerializer(batchErrors.GetType())).WriteObject(errorStream, batchErrors);
                            errorStream.Seek(0, SeekOrigin.Begin);
                            using (StreamReader sr = new StreamReader(errorStream))
                            {
                                throw new Exception(sr.ReadToEnd());
                            }
                        }
                        else if (response != null)
                        {
                            foreach (var r in response.responses.Where(resp => resp != null))
                            {
                                // Only the first record of each sub-reply is kept; sub-replies
                                // without a body add nothing.
                                User u = r.body?.ResponseContent != null ? BatchReplyBody.FirstRecord<User>(r.body.ResponseContent) : null;
                                if (u != null)
                                {
                                    users.Users.Add(BatchReplyBody.FirstRecord<User>(r.body.ResponseContent));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282938908));
                        }
                        throw new Exception(tp.Item2);
                    }
                    page = inUserNames.Skip(pt * pps).Take(pps);
                }
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Information(dx.ars(-1282934241));
                }
                return users;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282934064), ex);
                }
                // Every failure, including the batch error JSON, reaches the caller wrapped once
                // more with the original as inner exception.
                throw new Exception(dx.ars(-1282934137) + ex.Message, ex);
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Sends one GET. A non-null inQuery is used as the complete URL, as for next links;
        /// otherwise the URL is built from the fixed prefix, apiVersion, a fixed path and
        /// inPageInfo.
        /// </summary>
        private UserCollection getUsers(string inQuery, string inPageInfo)
        {
            IDebugger debug = null;
            if (ExternalDebuggerGuid != Guid.Empty)
            {
                debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282932828));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282932828));
            }
            try
            {
                Func<HttpRequestMessage> requestMethod = () =>
                {
                    HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Get, inQuery ?? (dx.ars(-1282940654) + apiVersion + '/' + dx.ars(-1282932817) + inPageInfo));
                    hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
                    return hrm;
                };

                var tp = ExternalDebugger(requestMethod, ExternalDebuggerGuid, null, false, __debug, null);
                if (tp.Item1)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282934149));
                    }
                    // Converted from the reply text through an explicit conversion defined on
                    // UserCollection.
                    return (UserCollection)tp.Item2;
                }
                else
                {
                    throw new Exception(tp.Item2);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282938908), ex);
                }
                throw new Exception(dx.ars(-1282932862) + ex.Message, ex);
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Request factory for the batch POST; ExternalDebugger attaches the batch body, not this
        /// method.
        /// </summary>
        private HttpRequestMessage RequestHrmUsers()
        {
            HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Post, dx.ars(-1282940654) + apiVersion + dx.ars(-1282934906));
            hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
            hrm.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(dx.ars(-1282642654)));
            return hrm;
        }
        /// <summary>
        /// Returns users holding a license registered in TeamMemberSkus() (marked team members), users whose
        /// every SKU is in the SingleAssignmentIgnoreSkus() set, and, when inCreateUserOverview is set, every other user
        /// with license data, marked as not a team member. Duplicate user ids in src make the
        /// dictionary Add throw.
        /// </summary>
        internal List<User> GetTeamMemberListViaLicenseDetails(IEnumerable<User> src, IDebugger debug, bool inCreateUserOverview)
        {
            try
            {
                // A null src reads every user page from Graph before classifying.
                if (src == null)
                {
                    src = GetUsers().Users;
                }
                // Keyed by id only, so a user with a null id makes Add throw
                // ArgumentNullException, which the outer catch wraps.
                Dictionary<string, User> users = new Dictionary<string, User>();
                foreach (var u in src)
                {
                    users.Add(u.id, u);
                }
                List<User> ret = new List<User>();
                int pt = 0;
                int pps = 20;
                // Pages through src in groups of 20; each group becomes one batch POST, as in
                // getUsers but with no batch limit.
                IEnumerable<User> page = src.Skip(pt * pps).Take(pps);
                while (page.Count() > 0)
                {
                    StringBuilder paramBuilder = new StringBuilder(4096);
                    paramBuilder.AppendLine(dx.ars(-1282933963));
                    bool first = false;
                    pt++;
                    foreach (var user in page)
                    {
                        if (first)
                        {
                            paramBuilder.AppendLine(dx.ars(-1282649187));
                        }
                        first = true;
                        paramBuilder.AppendLine(dx.ars(-1282622861));
                        paramBuilder.AppendLine(dx.ars(-1282934001) + user.id + dx.ars(-1282933991));
                        paramBuilder.AppendLine(dx.ars(-1282933786));
                        paramBuilder.AppendLine(dx.ars(-1282932997) + user.userPrincipalName + dx.ars(-1282933043));
                        paramBuilder.Append('}');
                    }
                    paramBuilder.AppendLine(dx.ars(-1282934163));
                    Func<HttpRequestMessage> requestMethod = RequestHrmUser;
                    MemoryStream oms = new MemoryStream(Encoding.UTF8.GetBytes(paramBuilder.ToString()));
                    var tp = ExternalDebugger(requestMethod, ExternalDebuggerGuid, oms, false, __debug, null);
                    if (tp.Item1)
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282934149));
                        }
                        // A sub-reply whose body content is null adds nothing, so that user is
                        // missing from the result.
                        foreach (var response in ((BatchResponse<AssignedLicense>)tp.Item2).responses)
                        {
                            List<AssignedLicense> als = response?.body?.ResponseContent;
                            if (als != null)
                            {
                                // The first license matching a TeamMemberSkus pattern marks the
                                // user as a team member; its sku id is used only in the log line.
                                AssignedLicense licenseData = als.Where(skuIsRegisteredForOtherLicense).FirstOrDefault();
                                if (licenseData != null)
                                {
                                    // users[response.id] expects each sub-reply id to be the id of
                                    // a user from src; any other id throws KeyNotFoundException,
                                    // which the outer catch wraps.
                                    ret.Add(users[response.id]);
                                    users[response.id].IsTeamMember = true;
                                    if (debug != null)
                                    {
                                        debug.Information(dx.ars(-1282933084) + response?.body.odatacontext + dx.ars(-1282933068) + licenseData.skuId);
                                    }
                                }
                                else
                                {
                                    if (LicenseSettings().SingleAssignmentIgnoreSkus().Keys.Count > 0)
                                    {
                                        // Example: with the ignore set {A, B}, a user holding A
                                        // and B passes, a user holding A and C fails because C
                                        // survives Except, and a user with no licenses passes
                                        // because nothing survives.
                                        if (als.Select(l => l.skuId).Except(LicenseSettings().SingleAssignmentIgnoreSkus().Keys).Count() == 0)
                                        {
                                            ret.Add(users[response.id]);
                                            // continue is reached with and without a debugger; the
                                            // check only decides whether the log line is written.
                                            if (debug == null)
                                            {
                                                continue;
                                            }
                                            debug.Information(dx.ars(-1282933113) + response?.body.odatacontext + dx.ars(-1282933068) + string.Join(dx.ars(-1282725854), als.Select(l => l.skuId).ToList()) + dx.ars(-1282668594));
                                            continue;
                                        }
                                    }
                                    // Users matching neither rule are returned only when an
                                    // overview is requested, and then marked as not team members.
                                    if (inCreateUserOverview)
                                    {
                                        ret.Add(users[response.id]);
                                        users[response.id].IsTeamMember = false;
                                    }
                                    if (debug != null)
                                    {
                                        debug.Information(dx.ars(-1282933097) + response?.body.odatacontext + dx.ars(-1282933068) + string.Join(dx.ars(-1282725854), als.Select(l => l.skuId).ToList()) + dx.ars(-1282668594));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282938908));
                        }
                        throw new Exception(tp.Item2);
                    }
                    page = src.Skip(pt * pps).Take(pps);
                }
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Information(ret?.Count() + dx.ars(-1282933401));
                }
                return ret;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282938908), ex);
                }
                throw new Exception(dx.ars(-1282933425) + ex.Message, ex);
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Classifies each user of src from the license data already on the user objects, with no
        /// per-user Graph calls; only the tenant's subscribed SKUs are fetched. When the loop
        /// completes, every user of src is in the result exactly once, changed in place, with
        /// IsExternal, IsTeamMember, IsPerAppAssumed, IsCrmLicensed or IsOrphaned set and
        /// TeamMemberReason filled by some branches. pappRoleUser must not be null.
        /// </summary>
        public List<User> GetTeamMemberListIsolatedViaUser(IEnumerable<User> src, IEnumerable<User> pappRoleUser, IDebugger debug, bool inCreateUserOverview = false)
        {
            try
            {
                if (src == null)
                {
                    src = GetUsers().Users;
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933443) + (src != null ? src.Count() : 0) + dx.ars(-1282933261));
                }
                Dictionary<string, User> users = new Dictionary<string, User>();
                foreach (var u in src)
                {
                    // Keyed by id, falling back to UPN when id is null; the loop rebuilds the same
                    // key to find the user again.
                    users.Add(u.id ?? u.userPrincipalName, u);
                }
                HashSet<string> perAppRoleUpns = new HashSet<string>(pappRoleUser.Where(d => d != null).Select(d => d.userPrincipalName));
                // Tenant SKUs keyed by skuId as Graph returns it; a repeated skuId makes
                // ToDictionary throw, which the outer catch wraps.
                Dictionary<string, SubscribedSku> skus = SubscribedSkus().ToDictionary(s => s.skuId);
                int addedSku = 0;
                // Known common SKUs missing from the tenant are added as placeholders with
                // lower-cased ids, empty prepaid units and no service plans, so users holding them
                // are not counted as holding an unknown SKU.
                foreach (var rs in LicenseSettings().KnownCommonSkus())
                {
                    var skud = rs.Key.ToLower();
                    if (!skus.ContainsKey(skud))
                    {
                        skus.Add(skud, new SubscribedSku()
                        {
                            skuId = skud,
                            skuPartNumber = rs.Value,
                            prepaidUnits = new PrepaidUnits(),
                            servicePlans = new List<ServicePlan>() { }
                        });
                        addedSku++;
                    }
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933249) + addedSku);
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933328) + string.Join(dx.ars(-1282714731), skus.Select(kvp => kvp.Key)));
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933657) + string.Join(dx.ars(-1282714731), LicenseSettings().TeamMemberSkus().Select(kvp => kvp.Key)));
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933674) + string.Join(dx.ars(-1282714731), LicenseSettings().SingleAssignmentIgnoreSkus().Select(kvp => kvp.Key)));
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933741) + string.Join(dx.ars(-1282714731), LicenseSettings().KnownCrmSkus()));
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933509) + string.Join(dx.ars(-1282714731), LicenseSettings().CrmSkuNameFilter()));
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933593) + string.Join(dx.ars(-1282714731), LicenseSettings().AccumulativePowAppPerAppSkus()));
                }
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282933601) + pappRoleUser?.Count() + dx.ars(-1282935992) + src.Count() + dx.ars(-1282935977));
                }
                List<User> ret = new List<User>();
                int thcounter = 0;
                // sift keeps the SKUs whose dictionary key is listed in
                // AccumulativePowAppPerAppSkus, matched exactly.
                var sift = skus.Where(kvp => skuIsRegistered(kvp)).Select(kvp => kvp.Value);
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282936032) + string.Join(dx.ars(-1282714731), sift.Select(s => s.skuId)));
                }
                // ToArray only forces the running sum: thcounter ends as the total consumedUnits
                // of the sifted SKUs, so units of 5 and 7 give 12, and the comparison results are
                // discarded. The total is only written to the log.
                sift.Select(s => s.consumedUnits).Select(units => (thcounter += units) < 0).ToArray();
                if (debug != null)
                {
                    debug.Information(dx.ars(-1282936060) + thcounter + dx.ars(-1282935835));
                }
                // From here thcounter is the limit compared with per_papp_counter in the per-app
                // branch.
                thcounter = int.MaxValue;
                // Counts users assumed per-app so far in this run.
                int per_papp_counter = 0;
                // Each user gets exactly one classification, checked in this order. External UPN
                // comes first, then a team-member SKU, then "every assigned SKU is in the SingleAssignmentIgnoreSkus()
                // set", then any SKU not known to the tenant, then a per-app role user with no CRM
                // license. Everything else is CRM-licensed or orphaned. The first match wins, so
                // reordering the checks changes the license counts.
                foreach (User src_user in src)
                {
                    User tmUser;
                    // Same key as used when filling users, so the lookup returns the object added
                    // for this user.
                    string tuName = (src_user.id ?? src_user.userPrincipalName);
                    tmUser = users[tuName];
                    // A null license list counts as empty for the counts and checks that read als.
                    List<AssignedLicense> als = (src_user.assignedLicenses ?? new List<AssignedLicense>());
                    // Number of assigned SKU ids that appear in the KnownCrmSkus() list. Zero means no CRM
                    // license as this list defines it.
                    int crmLicenseCount = LicenseSettings().KnownCrmSkus().Intersect(als.Select(al => al.skuId)).Count();
                    // Collects this user's log text; the finally block writes it once whichever
                    // branch ends the iteration, because finally also runs on continue.
                    StringBuilder tmsb = new StringBuilder();
                    try
                    {
                        tmsb.Append(dx.ars(-1282657587) + src_user.userPrincipalName + dx.ars(-1282657632));
                        // External users stop here with every other flag cleared, before any
                        // license check.
                        if (src_user.userPrincipalName.Contains(dx.ars(-1282935900)))
                        {
                            tmsb.Append(dx.ars(-1282935887));
                            tmUser.IsExternal = true;
                            tmUser.IsOrphaned = false;
                            tmUser.IsCrmLicensed = false;
                            tmUser.IsPerAppAssumed = false;
                            tmUser.IsTeamMember = false;
                            ret.Add(tmUser);
                            continue;
                        }
                        // compliantLocalSkus holds the part numbers of tenant or placeholder SKUs
                        // whose key equals one of the user's sku ids; crmRelevantSkus keeps those
                        // part numbers matching a CrmSkuNameFilter pattern. Both are lazy and are
                        // evaluated again on each use.
                        var compliantLocalSkus = skus.Where(k => als.Select(al => al.skuId).Contains(k.Key)).Select(l => l.Value.skuPartNumber);
                        var crmRelevantSkus = compliantLocalSkus.Where(skuIsEnforcingPappRole);
                        // Two held SKUs sharing a part number make ToDictionary throw, which sends
                        // the user to the catch block and marks it CRM-licensed.
                        src_user.LicenseNamesCrmRelevant = compliantLocalSkus.ToDictionary(n => n, n => crmRelevantSkus.Contains(n));
                        bool hasUnknownSku = false;
                        // This loop reads tmUser.assignedLicenses directly rather than als, so a
                        // user with a null license list throws NullReferenceException here and the
                        // catch block classifies it as CRM-licensed.
                        foreach (AssignedLicense license in tmUser.assignedLicenses)
                        {
                            // A license found by lower-cased sku id gets the SKU's id and part
                            // number copied onto it; one not found gets its own id plus a fixed
                            // suffix as part number and sets hasUnknownSku.
                            if (skus.ContainsKey(license.skuId.ToLower()))
                            {
                                SubscribedSku sku = skus[license.skuId.ToLower()];
                                license.id = sku.id;
                                license.skuPartNumber = sku.skuPartNumber;
                            }
                            else
                            {
                                license.skuPartNumber = license.skuId + dx.ars(-1282936221);
                                hasUnknownSku = true;
                            }
                        }
                        // A license matching any TeamMemberSkus pattern decides the class ahead of
                        // every later rule, even when the user also holds CRM licenses.
                        AssignedLicense licenseData = als.Where(skuIsRegisteredForTeamMember).FirstOrDefault();
                        if (licenseData != null)
                        {
                            ret.Add(tmUser);
                            tmUser.IsTeamMember = true;
                            tmUser.TeamMemberReason = dx.ars(-1282936204);
                            tmsb.Append(dx.ars(-1282936242) + src_user?.id + dx.ars(-1282933068) + licenseData.skuId);
                            continue;
                        }
                        // Except yields the assigned SKU ids missing from the SingleAssignmentIgnoreSkus() set, so a
                        // count of zero means every assigned SKU is in that set. A user with no
                        // licenses at all also passes this test whenever the set is non-empty.
                        if (LicenseSettings().SingleAssignmentIgnoreSkus().Keys.Count > 0 && als.Select(l => l.skuId).Except(LicenseSettings().SingleAssignmentIgnoreSkus().Keys).Count() == 0)
                        {
                            ret.Add(tmUser);
                            tmUser.IsTeamMember = true;
                            tmUser.TeamMemberReason = dx.ars(-1282936229);
                            tmsb.Append(dx.ars(-1282936242) + src_user?.id + dx.ars(-1282936303));
                            continue;
                        }
                        // Any SKU unknown to both the tenant and the placeholder list makes the
                        // user count as CRM-licensed, ahead of the per-app and orphan checks.
                        if (hasUnknownSku)
                        {
                            tmUser.IsTeamMember = false;
                            tmUser.IsPerAppAssumed = false;
                            tmUser.IsCrmLicensed = true;
                            tmsb.Append(dx.ars(-1282936127) + src_user?.id + dx.ars(-1282936108));
                            ret.Add(tmUser);
                            continue;
                        }
                        // Assumes per-app only for users with a per-app role, no KnownCrmSkus() license and
                        // no SKU that enforces the per-app role. Users beyond the counter limit
                        // are marked orphaned instead.
                        if (perAppRoleUpns.Contains(src_user.userPrincipalName) && crmLicenseCount == 0 && string.IsNullOrWhiteSpace(crmRelevantSkus.FirstOrDefault()))
                        {
                            // The user is added before the limit check, so both outcomes of this
                            // branch end up in ret.
                            ret.Add(tmUser);
                            if (per_papp_counter < thcounter)
                            {
                                tmUser.IsTeamMember = true;
                                tmUser.IsPerAppAssumed = true;
                                tmUser.TeamMemberReason = dx.ars(-1282936142);
                                tmsb.Append(dx.ars(-1282936166) + src_user?.id + dx.ars(-1282936476));
                                per_papp_counter++;
                                continue;
                            }
                            tmUser.IsTeamMember = false;
                            tmUser.IsPerAppAssumed = false;
                            tmUser.IsOrphaned = true;
                            tmUser.TeamMemberReason = dx.ars(-1282936497);
                            tmsb.Append(dx.ars(-1282936541));
                            if (debug != null)
                            {
                                debug.Information(dx.ars(-1282936553) + src_user.id);
                            }
                            continue;
                        }
                        // Remaining users are CRM-licensed when they hold a KnownCrmSkus license
                        // or a SKU matching CrmSkuNameFilter, and orphaned otherwise. Example: a
                        // per-app role user holding a CRM-relevant SKU fails the per-app test
                        // above and lands here as CRM-licensed.
                        tmUser.IsTeamMember = false;
                        tmUser.IsPerAppAssumed = false;
                        if (crmLicenseCount > 0 || crmRelevantSkus.FirstOrDefault() != null)
                        {
                            tmUser.IsCrmLicensed = true;
                        }
                        else
                        {
                            tmUser.IsOrphaned = true;
                            if (perAppRoleUpns.Contains(src_user.userPrincipalName))
                            {
                                tmsb.Append(dx.ars(-1282936349));
                            }
                            else
                            {
                                tmsb.Append(dx.ars(-1282936332));
                            }
                        }
                        ret.Add(tmUser);
                        tmsb.Append(dx.ars(-1282933097) + src_user?.id + dx.ars(-1282933068) + string.Join(dx.ars(-1282725854), als.Select(l => l.skuId).ToList()) + dx.ars(-1282668594));
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the checks above classifies the user as CRM-licensed with
                        // the other flags cleared; the Contains test keeps a user added before the
                        // failure from being listed twice.
                        tmUser.IsTeamMember = false;
                        tmUser.IsPerAppAssumed = false;
                        tmUser.IsExternal = false;
                        tmUser.IsOrphaned = false;
                        tmUser.IsCrmLicensed = true;
                        if (!ret.Contains(tmUser))
                        {
                            ret.Add(tmUser);
                        }
                        tmsb.Append(dx.ars(-1282933097) + src_user?.id + dx.ars(-1282936370) + ex.Message);
                    }
                    finally
                    {
                        if (debug != null)
                        {
                            // The log label is chosen in the order per-app, team member, external,
                            // orphaned, otherwise CRM-licensed; errors while appending the license
                            // summary are swallowed.
                            User returnedTMUser = tmUser;
                            try
                            {
                                tmsb.Append(dx.ars(-1282936405) + als.Count + dx.ars(-1282936446));
                                if (src_user.LicenseNamesCrmRelevant != null)
                                {
                                    tmsb.Append(string.Join(dx.ars(-1282936437), src_user.LicenseNamesCrmRelevant.Select(kvpo => kvpo.Key)));
                                }
                            }
                            catch
                            {
                            }
                            if (returnedTMUser.IsPerAppAssumed)
                            {
                                debug.Information(dx.ars(-1282936432) + tmsb.ToString());
                            }
                            else if (returnedTMUser.IsTeamMember)
                            {
                                debug.Information(dx.ars(-1282936731) + tmsb.ToString());
                            }
                            else if (returnedTMUser.IsExternal)
                            {
                                debug.Information(dx.ars(-1282936712) + tmsb.ToString());
                            }
                            else if (returnedTMUser.IsOrphaned)
                            {
                                debug.Information(dx.ars(-1282936759) + tmsb.ToString());
                            }
                            else
                            {
                                debug.Information(dx.ars(-1282936738) + tmsb.ToString());
                            }
                        }
                    }
                }
                if (Debugger.DebuggingIsActive && debug != null)
                {
                    debug.Information(ret?.Count() + dx.ars(-1282936785));
                }
                return ret;
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282938908), ex);
                }
                // Failures outside the per-user try, such as repeated keys, a null pappRoleUser or
                // a failed SubscribedSkus call, reach the caller wrapped once with the original as
                // inner exception.
                throw new Exception(dx.ars(-1282933425) + ex.Message, ex);
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// Reports consumed units for the first SKU matching a registered TeamMemberSkus() pattern and the
        /// first SKU matching the StackSku() pattern. Each count stays 0 unless that SKU's capability
        /// status equals SkuCapabilityEnabled, compared case-insensitively. A missing status counts
        /// as not enabled.
        /// </summary>
        public SkuLicense SkuLicense
        {
            get
            {
                SkuLicense license = new SkuLicense();
                IDebugger debug = null;
                if (ExternalDebuggerGuid != Guid.Empty)
                {
                    debug = __debug ?? Debugger.PluginDebugger(ExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282936819));
                }
                else if (Debugger.DebuggingIsActive)
                {
                    debug = __debug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282936819));
                }
                try
                {
                    List<SubscribedSku> subscribedSkus = SubscribedSkus();
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282936599) + string.Join(dx.ars(-1282649187), LicenseSettings().TeamMemberSkus()?.Keys.ToArray()));
                    }
                    // Takes the first tenant SKU, in the order Graph returned them, whose id
                    // matches a TeamMemberSkus pattern; a null TeamMemberSkus() yields no match.
                    SubscribedSku teamLicense = subscribedSkus.Where(skuIsRegistered).FirstOrDefault();
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282936630) + teamLicense);
                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282936615) + LicenseSettings().StackSku());
                    }
                    SubscribedSku otherLicense = subscribedSkus.Where(skuIsNamedInStack).FirstOrDefault();
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282936647) + otherLicense);
                    }
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282936688) + teamLicense?.capabilityStatus);
                        debug?.Information(dx.ars(-1282934925) + otherLicense?.capabilityStatus);
                    }

                    if (teamLicense != null && (teamLicense.capabilityStatus?.ToLower() ?? string.Empty) == SkuCapabilityEnabled.ToLower())
                    {
                        license.TeamLicenseCount = teamLicense.consumedUnits;
                    }
                    else license.TeamLicenseCount = 0;
                    if (otherLicense != null && (otherLicense.capabilityStatus?.ToLower() ?? string.Empty) == SkuCapabilityEnabled.ToLower())
                    {
                        license.OtherLicenseCount = otherLicense.consumedUnits;
                    }
                    else license.OtherLicenseCount = 0;
                    return license;
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Error(dx.ars(-1282934959), ex);
                    }
                    // A message that converts to JSONGenericError surfaces as InvalidDataException
                    // with its error_description; otherwise the original exception is rethrown
                    // with its stack trace kept.
                    JSONGenericError jge = (JSONGenericError)ex.Message;
                    if (jge != null)
                    {
                        throw new InvalidDataException(jge.error_description);
                    }
                    else throw;
                }
                finally
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.StopMemberDebugging();
                    }
                }
            }
        }
        /// <summary>
        /// Uses an absolute URI as given, or joins a relative path to the Graph endpoint and
        /// apiVersion. Example: "/print/printers/" is trimmed to "print/printers" and becomes
        /// apiEndPoint + "/" + apiVersion + "/print/printers"; a query is appended after a fixed
        /// separator with its leading '?' removed. A null method means GET, and trailing '/' or '?'
        /// are trimmed in both cases.
        /// </summary>
        internal T requestApiJSONResultStructure<T>(string requestUri, string inQuery, HttpMethod requestMethod, MemoryStream oms)
        {
            var tp = ExternalDebugger(() =>
            {
                string uri = string.Empty;
                Uri u = null;
                if (!Uri.TryCreate(requestUri, UriKind.Absolute, out u))
                {
                    uri = MsGraphAPI.apiEndPoint + '/' + apiVersion + '/' + requestUri.Trim('/','?') + (string.IsNullOrEmpty(inQuery) ? string.Empty : (dx.ars(-1282655069) + inQuery.TrimStart('?')));
                }
                else uri = requestUri.Trim('/', '?') + (string.IsNullOrEmpty(inQuery) ? string.Empty : (dx.ars(-1282655069) + inQuery.TrimStart('?')));
                var ret = new HttpRequestMessage(requestMethod ?? HttpMethod.Get, uri);
                ret.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
                return ret;
            }, ExternalDebuggerGuid, oms, false, __debug, null);
            if (tp.Item1)
            {
                // The dynamic cast defers the conversion to run time, where an explicit conversion
                // from string on T is looked up; a T without one throws RuntimeBinderException.
                return (T)(dynamic)tp.Item2;
            }
            else
            {
                throw new Exception(tp.Item2);
            }
        }
        /// <summary>
        /// Sends one Graph request below the API version (inRelativeUrl plus an optional query
        /// text) and reads the reply as T; an empty reply gives null, a failed call throws with
        /// the reply text.
        /// </summary>
        internal T Query<T>(string inRelativeUrl, string inQuery, HttpMethod inMethod, Stream inBody) where T : class
        {
            Func<HttpRequestMessage> requestMethod = () =>
            {
                // inQuery is appended as given, with no separator added between it and
                // inRelativeUrl.
                HttpRequestMessage hrm = new HttpRequestMessage(inMethod, dx.ars(-1282940654) + apiVersion + '/' + inRelativeUrl + inQuery);
                hrm.Headers.Authorization = new AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
                return hrm;
            };
            // The body is copied from inBody's current position into a MemoryStream and rewound,
            // because ExternalDebugger sends the whole buffer of a MemoryStream.
            MemoryStream body = null;
            if (inBody != null)
            {
                body = new MemoryStream();
                inBody.CopyTo(body);
                body.Seek(0, SeekOrigin.Begin);
            }
            var tp = ExternalDebugger(requestMethod, ExternalDebuggerGuid, body, false, __debug, null);
            if (!tp.Item1)
            {
                throw new Exception(tp.Item2);
            }
            if (string.IsNullOrWhiteSpace(tp.Item2))
            {
                return null;
            }
            // Read with DataContractJsonSerializer from the UTF-8 bytes of the reply, unlike the
            // conversion operators used elsewhere in the class.
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(tp.Item2)));
        }
        /// <summary>
        /// Makes up to three attempts and sleeps one second after each failed one, the last
        /// included, so a request that always fails blocks for about three seconds plus send time.
        /// Each attempt runs inMethod for a new request and sends a new copy of ms. Returns the
        /// first success, or false with the last non-null error text, to which messages of
        /// exceptions escaping an attempt are appended. Example: text E1, then an exception M, then
        /// no text gives (false, E1 + M).
        /// </summary>
        internal static Tuple<bool, string> ExternalDebugger(Func<HttpRequestMessage> inMethod, Guid inExternalDebuggerGuid, MemoryStream ms, bool inFun, IDebugger inDebug, Action<HttpRequestMessage> preRequestAction)
        {
            int rc = 0;
            string lastError = null;
            while (rc < 3)
            {
                try
                {
                    MemoryStream bodyCopy = null;
                    if (ms != null)
                    {
                        bodyCopy = new MemoryStream(ms.ToArray());
                        bodyCopy.Position = ms.Position;
                    }
                    var tp = ExternalDebugger(inMethod(), inExternalDebuggerGuid, bodyCopy, inFun, inDebug, preRequestAction);
                    if (!tp.Item1)
                    {
                        lastError = tp.Item2 ?? lastError;
                        rc++;
                    }
                    else
                    {
                        return tp;
                    }
                }
                catch (Exception ex)
                {
                    lastError += ex.Message;
                    rc++;
                }
                System.Threading.Thread.Sleep(1000);
            }
            return new Tuple<bool, string>(false, lastError);
        }
        /// <summary>
        /// Sends one request on the shared HttpClient and blocks for the reply. Status codes below
        /// 400, 3xx included, return true with the reply text. A status of 400 or more returns
        /// false with the reply text, or false with null when inFun is set. An exception during the
        /// send is logged and also returns false with null, so callers cannot tell it apart from an
        /// inFun failure.
        /// </summary>
        internal static Tuple<bool, string> ExternalDebugger(HttpRequestMessage inMethod, Guid inExternalDebuggerGuid, MemoryStream ms, bool inFun, IDebugger inDebug, Action<HttpRequestMessage> preRequestAction)
        {
            IDebugger debug = null;
            if (inExternalDebuggerGuid != Guid.Empty)
            {
                debug = inDebug ?? Debugger.PluginDebugger(inExternalDebuggerGuid).StartMemberDebugging(dx.ars(-1282934988));
            }
            else if (Debugger.DebuggingIsActive)
            {
                debug = inDebug ?? Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1282934988));
            }
            try
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Information(dx.ars(-1282935013) + inMethod?.Method + dx.ars(-1282619300) + inMethod?.RequestUri);
                }
                try
                {
                    if (ms != null)
                    {
                        // The body from ms replaces any content the factory attached, and its
                        // content type is set here.
                        inMethod.Content = new ByteArrayContent(ms.ToArray(), 0, (int)ms.Length);
                        inMethod.Content.Headers.ContentType = new MediaTypeHeaderValue(dx.ars(-1282642654));
                    }
                    // preRequestAction sees the finished request just before it is sent; every
                    // call in this class passes null.
                    if (preRequestAction != null) preRequestAction(inMethod);
                    HttpResponseMessage rm = _staticHttpClient.SendAsync(inMethod).Result;
                    if (rm.StatusCode < System.Net.HttpStatusCode.BadRequest)
                    {
                        string responseP = rm.Content.ReadAsStringAsync().Result;
                        if (Debugger.DebuggingIsActive)
                        {
                            debug?.Information(dx.ars(-1282934806) + responseP?.Length);
                        }
                        return new Tuple<bool, string>(true, responseP);
                    }
                    else
                    {
                        if (!inFun)
                        {
                            string errR = rm.Content.ReadAsStringAsync().Result;
                            if (Debugger.DebuggingIsActive)
                            {
                                debug?.Information(dx.ars(-1282934847) + errR);
                            }
                            return new Tuple<bool, string>(false, errR);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debug?.Information(dx.ars(-1282934847) + ex.Message);
                    }
                }
                return new Tuple<bool, string>(false, null);
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.Error(dx.ars(-1282934824), ex);
                }
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                {
                    debug?.StopMemberDebugging();
                }
            }
        }
        /// <summary>
        /// SKU id matched against the TeamMemberSkus() keys used as Like patterns. The first match is enough.
        /// </summary>
        private bool skuIsRegistered(AssignedLicense inL)
        {
            return LicenseSettings().TeamMemberSkus().Keys.Where(g => inL.skuId.Like(g)).FirstOrDefault() != null;
        }
        /// <summary>
        /// Builds the same request as RequestHrmUsers; used as the factory for the license batch in
        /// GetTeamMemberListViaLicenseDetails.
        /// </summary>
        private HttpRequestMessage RequestHrmUser()
        {
            HttpRequestMessage hrm = new HttpRequestMessage(HttpMethod.Post, dx.ars(-1282940654) + apiVersion + dx.ars(-1282934906));
            hrm.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(dx.ars(-1282940477), AccessToken());
            hrm.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(dx.ars(-1282642654)));
            return hrm;
        }
        /// <summary>
        /// Same pattern test as skuIsRegistered(AssignedLicense); a null TeamMemberSkus() throws
        /// NullReferenceException here.
        /// </summary>
        private bool skuIsRegisteredForOtherLicense(AssignedLicense inL)
        {
            return LicenseSettings().TeamMemberSkus().Keys.Where(g => inL.skuId.Like(g)).FirstOrDefault() != null;
        }
        /// <summary>
        /// Exact, case-sensitive lookup of the dictionary key in AccumulativePowAppPerAppSkus(). No pattern matching here,
        /// unlike the other overloads.
        /// </summary>
        private bool skuIsRegistered(KeyValuePair<string, SubscribedSku> inK)
        {
            return LicenseSettings().AccumulativePowAppPerAppSkus().Contains(inK.Key);
        }
        /// <summary>
        /// Matches a SKU part number, not a SKU id, against the CrmSkuNameFilter() patterns.
        /// </summary>
        private bool skuIsEnforcingPappRole(string inSkuId)
        {
            return LicenseSettings().CrmSkuNameFilter().Where(j => inSkuId.Like(j)).FirstOrDefault() != null;
        }
        /// <summary>
        /// Same pattern test again, used for the team-member rule in
        /// GetTeamMemberListIsolatedViaUser; a null TeamMemberSkus() throws NullReferenceException.
        /// </summary>
        private bool skuIsRegisteredForTeamMember(AssignedLicense inL)
        {
            return LicenseSettings().TeamMemberSkus().Keys.Where(g => inL.skuId.Like(g)).FirstOrDefault() != null;
        }
        /// <summary>
        /// Unlike the AssignedLicense overloads, a null TeamMemberSkus() stops the chain through ?.
        /// and yields null, so the result is false instead of an exception.
        /// </summary>
        private bool skuIsRegistered(SubscribedSku inSku)
        {
            return LicenseSettings().TeamMemberSkus()?.Keys.Where(k => inSku.skuId.Like(k)).FirstOrDefault() != null;
        }
        /// <summary>
        /// Matches against the single StackSku() pattern.
        /// </summary>
        private bool skuIsNamedInStack(SubscribedSku inSku)
        {
            return inSku.skuId.Like(LicenseSettings().StackSku());
        }
    }
}

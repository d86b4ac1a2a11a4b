using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Win32;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.WebService;
using System.Xml.Linq;
using ALVORIA.MSGraphAPI;
using System.Security;
using System.Net;

namespace ALVORIA.CrmDataProvider.Licensing
{
    public class LicenseSourceInfo
    {
        private static readonly object _syncLock = new object();

        /// <summary>
        /// Returns the ids of security roles that count for app-module licensing, or null when an
        /// exception is caught or when the non-exclusive path finds no matching roles. Callers must
        /// handle null as well as an empty list.
        /// </summary>
        public static List<Guid> GetAppendAppModuleRoles(ManagedConnection inCrmConnection)
        {
            IDebugger dbg = null;
            if (Debugger.DebuggingIsActive)
            {
                // A debugger already attached to the connection is reused, so this method's
                // messages go to the same log as the caller's.
                dbg = (inCrmConnection.localDebugger != null) ? inCrmConnection.localDebugger : Debugger.UserDebugger.StartMemberDebugging("LicenseSourceInfo.GetAppendAppModuleRoles", null);
            }

            try
            {
                if (dbg != null) dbg.Information("Will call LicenseHelperDotNet.AppModulePrivilegesPlugin(dbg)");
                // Keys are app-module-and-role ids. Both the fetch-result filter and the final
                // grouping only keep records whose id is a key here.
                Dictionary<Guid, string> _sp = LicenseHelperDotNet.AppModulePrivilegesPlugin(dbg);

                string _privilegeFilter = null;

                string PERMISSION_RELATIONSHIP_SCHEMANAME = "ptl_ptl_appmoduleandroles_ptl_appmodule_ptl_appmoduley";
                string RELATIONSHIP_ENTITY_NAME2 = "ptl_appmoduleandrole";

                // In exclusive counting the privilege filter comes from the per-organisation JSON
                // rules instead of the fixed not-null condition, and the relationship names are
                // cleared.
                if (inCrmConnection.CrmExclusiveUserCounting)
                {
                    // The JSON-file ExclusiveRoleUserCount kicks in and fetches the information from the CRM

                    _privilegeFilter = JSONLicensingRules.Rules(inCrmConnection.InitParameters.OrganisationName).PrivilegeFilter;
                    PERMISSION_RELATIONSHIP_SCHEMANAME = null;
                    RELATIONSHIP_ENTITY_NAME2 = null;
                }
                else
                {
                    _privilegeFilter = "<condition attribute='ptl_appmoduleandroleid' operator='not-null' />";
                }

                string _customFetch = $@"<fetch version='1.0' output-format='xml-platform' mapping='logical' distinct='true'>
                                                            <entity name='role'>
                                                                <link-entity name='{PERMISSION_RELATIONSHIP_SCHEMANAME}' from='{RELATIONSHIP_ENTITY_NAME2}id' to='roleid' link-type='inner' intersect='true'>
                                                                    <link-entity name='ptl_appmoduleandrole' from='ptl_appmoduleandroleid' to='ptl_appmoduleandroleid' link-type='inner'>
                                                                        <filter type='and'>
                                                                            {_privilegeFilter}
                                                                        </filter>
                                                                    </link-entity>
                                                                </link-entity>
                                                            </entity>
                                                        </fetch>";

                if (dbg != null) dbg.Information("Will fetch roles with app module privileges from CRM");

                XDocument xmlFromFetch = XDocument.Parse(inCrmConnection.CrmCommunicator.Fetch(_customFetch));

                // The exclusive path returns early. The plugin dictionary and the QueryExpression
                // below are never used on this path.
                if (inCrmConnection.CrmExclusiveUserCounting)
                {
                    // Each result element's value is parsed as a Guid. A non-Guid value throws and
                    // is caught below, which makes the method return null.
                    List<Guid> _hasPrivilegeRoles = xmlFromFetch.Element("results").Elements("result").Select(x => new Guid(x.Value)).ToList();

                    string _roleFilter = JSONLicensingRules.Rules(inCrmConnection.InitParameters.OrganisationName).RoleFilter;

                    // Add two separate roles
                    string _exclusiveRoleFetch = @"<fetch version='1.0' output-format='xml-platform' mapping='logical' distinct='true'>
                                                            <entity name='role'>
                                                            " + _roleFilter + @"
                                                            </entity>
                                                        </fetch>";

                    xmlFromFetch = XDocument.Parse(inCrmConnection.CrmCommunicator.Fetch(_exclusiveRoleFetch));

                    // The result is the roles matched by the JSON role filter minus those found
                    // through privileges. For example, filter roles {A, B, C} and privilege roles
                    // {B} give [A, C]. Except also removes duplicate ids.
                    return xmlFromFetch.Element("results").Elements("result").Select(x => new Guid(x.Value)).ToList().Except(_hasPrivilegeRoles).ToList();
                }

                if (dbg != null) dbg.Information("Will start CRM query using QueryExpression. Number of items filtered by security role privileges:" + _sp.Count + ". ");

                // Results without an app-module-and-role element are dropped instead of throwing.
                // Only ids that are keys of the plugin dictionary are kept.
                List<Guid> _rolesWithPrivilege = xmlFromFetch.Element("results").Elements("result")
                    .Where(x => x.Element("ptl_appmoduleandroleid") != null && _sp.ContainsKey(new Guid(x.Element("ptl_appmoduleandroleid").Value)))
                    .Select(x => new Guid(x.Element("roleid").Value)).ToList();

                if (dbg != null) dbg.Information("Found roles with app module privileges (in total " + _rolesWithPrivilege.Count + " ): " + string.Join(";", _rolesWithPrivilege.Select(x => x.ToString())));

                // With no candidate roles the method falls through to return null, not an empty
                // list.
                if (_rolesWithPrivilege.Count > 0)
                {
                    QueryExpression qe = new QueryExpression("role");

                    qe.ColumnSet = new ColumnSet("roleid", "name");

                    LinkEntity _appmoduleprivileges = new LinkEntity("role", "ptl_ptl_appmoduleandroles_ptl_appmodule", "roleid", "roleid", JoinOperator.Inner);
                    _appmoduleprivileges.EntityAlias = "_appmoduleprivileges";
                    _appmoduleprivileges.Columns = new ColumnSet("ptl_appmoduleandroleid");
                    qe.LinkEntities.Add(_appmoduleprivileges);

                    // The In condition takes object values, so the Guids are boxed into an object
                    // array.
                    qe.Criteria.AddCondition("roleid", ConditionOperator.In, _rolesWithPrivilege.Select(x => (object)x).ToArray());

                    LinkEntity le = new LinkEntity("ptl_ptl_appmoduleandroles_ptl_appmodule", "ptl_appmoduleandrole", "ptl_appmoduleandroleid", "ptl_appmoduleandroleid", JoinOperator.Inner);
                    le.EntityAlias = "_modules";
                    le.Columns = new ColumnSet("ptl_appmoduleandroleid");
                    // Only app-module links with an access level of 2 or more are joined, so roles
                    // whose only links are below that level drop out of the inner join.
                    le.LinkCriteria.AddCondition("ptl_accesslevel", ConditionOperator.GreaterEqual, 2);
                    le.LinkCriteria.AddCondition("name", ConditionOperator.NotLike, "fd140aab-f6cd-488b-a1f5-f32efa40a0a3");

                    _appmoduleprivileges.LinkEntities.Add(le);

                    if (dbg != null) dbg.Information("Will start CRM query using QueryExpression");

                    EntityCollection ec = inCrmConnection.CrmCommunicator.RetrieveMultiple(qe);

                    if (dbg != null) dbg.Information("Will process Entities returned from CRM query. Preview of entities list: " + String.Join(";", ec.Entities.Select(x => x.Id.ToString()).Distinct().ToArray()) + ". ");

                    // Rows are grouped per role id, because a role with several app-module links
                    // comes back once per link. A role is kept when at least one of its aliased
                    // ids is a key of the plugin dictionary. Rows whose aliased value is not a
                    // Guid are ignored.
                    IEnumerable<Guid> _crmRoles = ec.Entities.GroupBy(x => x.Id, (key, entities) => new KeyValuePair<Guid, List<Guid>>(key,
                        entities.Where(v => v.GetAttributeValue<AliasedValue>("_appmoduleprivileges.ptl_appmoduleandroleid")?.Value is Guid)
                                .Select(v => (Guid)v.GetAttributeValue<AliasedValue>("_appmoduleprivileges.ptl_appmoduleandroleid").Value).ToList()))
                        .Where(x => x.Value.Any(y => _sp.ContainsKey(y))).Select(x => x.Key);

                    if (dbg != null) dbg.Information("Done processing roles returned from CRM and roles (in total " + _rolesWithPrivilege.Count + " ) returned from CRM with roles: " + string.Join(";", _rolesWithPrivilege.Select(x => x.ToString())));

                    // The grouping query is deferred. It runs here, once, when the list is built.
                    return _crmRoles.ToList();
                }
            }
            catch (Exception _thrown)
            {
                if (dbg != null)
                {
                    dbg.Error("Something went wrong whilst reading application user roles from Dynamics CRM", _thrown);
                }
            }

            return null;
        }

        public static Tuple<StringBuilder, StringBuilder> CreateUserRoleMapLegacy(ManagedConnection inManagedConnection, bool contentOnly = false, Dictionary<string, string> inSettings = null, Dictionary<string, string> inSettingsProduct = null)
        {
            StringBuilder sb = new StringBuilder();
            // A null connection yields an empty report and an empty second builder, without
            // querying CRM.
            if (inManagedConnection == null) { return new Tuple<StringBuilder, StringBuilder>(sb, new StringBuilder()); }
            Dictionary<string, string> _settings = ((inSettings != null) ? inSettings : GetSettings2(true, inManagedConnection));
            Dictionary<string, string> _productSettings = ((inSettingsProduct != null) ? inSettingsProduct : GetSettings2(false, inManagedConnection));
            // A product objectid means licences are read from Microsoft Graph. In that case only
            // the short notice at the end is produced.
            if (!_productSettings.ContainsKey("objectid") || string.IsNullOrWhiteSpace(_productSettings["objectid"]))
            {
                // Only the exact text "true", in any case, selects exclusive counting. A missing
                // or null value shows the full-count text.
                string _prodText = ((_settings.ContainsKey("modelspecification-useperenvironmentmodel") && _settings["modelspecification-useperenvironmentmodel"]?.ToLower() == "true") ? "Count exclusively" : "Give full count for security roles");
                bool _filterOnPerUserSetting = false;
                string _perUserSetting = null;
                // The per-user filter applies only when the restrict flag is exactly "true" and a
                // field name is given. Both keys are checked before indexing, so missing settings
                // do not throw.
                if (_productSettings.ContainsKey("prodspec_restrict_x0025_user") && _productSettings["prodspec_restrict_x0025_user"] == "true" && _productSettings.ContainsKey("prodspec_filter_x0020_x0025_user_x00921") && !string.IsNullOrWhiteSpace(_productSettings["prodspec_filter_x0020_x0025_user_x00921"]))
                {
                    _filterOnPerUserSetting = true;
                    _perUserSetting = _productSettings["prodspec_filter_x0020_x0025_user_x00921"];
                }

                StringBuilder _fetchString = new StringBuilder("<fetch version='1.0' output-format='xml-platform' mapping='logical' distinct='false'>");
                _fetchString.Append("<entity name='role'>");
                _fetchString.Append("<attribute name='roleid' />");
                _fetchString.Append("<attribute name='name' />");

                if (_filterOnPerUserSetting)
                {
                    // The configured value is used as an attribute name. It is escaped so that
                    // quotes or angle brackets in the setting cannot break the FetchXML.
                    _fetchString.Append("<filter type='and'>" +
                                                                "<condition attribute='" + SecurityElement.Escape(_perUserSetting) + "' operator='eq' value='1' />" +
                                                          "</filter>");
                }

                // Both joins are outer joins, so roles with no app module still come back, with no
                // alias attribute, and get an empty application list.
                _fetchString.Append("<link-entity name='ptl_ptl_appmoduleandroles_ptl_appmodule' from='ptl_appmoduleandroleid' to='roleid' link-type='outer' intersect='true'>");
                _fetchString.Append("<link-entity name='ptl_appmoduleandrole' from='ptl_appmoduleandroleid' to='ptl_appmoduleandroleid' link-type='outer'>");
                _fetchString.Append("<attribute name='ptl_name' alias='ptllicensingspecificationoutput' />");
                _fetchString.Append("</link-entity>");
                _fetchString.Append("</link-entity>");


                _fetchString.Append("</entity>");
                _fetchString.Append("</fetch>");

                EntityCollection ec = null;

                try
                {
                    // Paging is handled by FetchAll, so environments with more than one page of
                    // roles are read in full. Any failure is rethrown with the original exception
                    // kept as the inner one.
                    ec = FetchAll.HandleFetchPaging(new FetchExpression(_fetchString.ToString()), (queryBase) => inManagedConnection.CrmCommunicator.RetrieveMultiple(queryBase, true), true);
                }
                catch (Exception _thrown)
                {
                    throw new Exception("Failed to throw user information query to Microsoft Dynamics CRM", _thrown);
                }

                // The friendly name is opened with a parenthesis, and this string is HTML-encoded
                // where it is written.
                string siteName = inManagedConnection.InitParameters.OrganisationName + " (" + inManagedConnection.InitParameters.OrganisationFriendlyName;
                Version version = inManagedConnection.CrmVersion;
                // Keyed by role name, not id. Roles that share a name, for example across business
                // units, are merged into one row and their app lists are concatenated.
                Dictionary<string, List<string>> _roleGrp = new Dictionary<string, List<string>>();

                foreach (Entity e in ec.Entities)
                {
                    string roleFullName = e.GetAttributeValue<string>("name");
                    string appPowerAppName = e.Attributes.ContainsKey("ptllicensingspecificationoutput") ? e.GetAttributeValue<AliasedValue>("ptllicensingspecificationoutput").Value?.ToString() : null;

                    // The entry is created even when the row has no app name, so every role
                    // appears in the report.
                    if (!_roleGrp.ContainsKey(roleFullName))
                    {
                        _roleGrp.Add(roleFullName, new List<string>());
                    }

                    if (appPowerAppName != null)
                    {
                        _roleGrp[roleFullName].Add(appPowerAppName);
                    }
                }

                string _htmlStyle = "<style type=\"text/css\">.block { margin: 10px 0; } .columnlabels span, .rowdata span { display: inline-block; min-width: 200px; } .label { font-weight: bold; }</style>";
                string _footerComment = "<!-- users per security role -->";
                string _rolesHeader = "<h4>Security roles</h4>";
                string _htmlTitle = "<title>Users per security role</title>";
                string _footerRule = "<hr />";
                string _emptyLine = "";
                string _htmlMeta = "<meta charset=\"utf-8\" />";
                string _htmlViewport = "<meta name=\"viewport\" content=\"width=device-width\" />";
                string _footerNote = "<p class=\"footer\">End of report</p>";

                if (!contentOnly)
                {
                    sb.Append("<!DOCTYPE html><html>");
                    sb.Append("<head>");
                    sb.AppendLine(_htmlMeta);
                    sb.AppendLine(_htmlTitle);
                    sb.AppendLine(_htmlStyle);
                    sb.AppendLine(_htmlViewport);
                    sb.Append("</head>");
                    sb.Append("<body>");
                }

                #region Calculated product settings section and the (first part of the) final output section

                sb.Append("<h3>Users per security role</h3>");
                sb.Append("<div class=\"block\">");
                sb.Append("<h4>Session info</h4>");
                sb.Append("<ul class=\"environment\">");
                sb.Append("<li>Organization Name: " + $"<b>{WebUtility.HtmlEncode(siteName)}</b>" + "</li>");
                sb.Append("<li>Version: " + $"<b>{version}</b>" + "</li>");
                sb.Append("<li>Model product setting: " + $"<b>{_prodText}</b>" + "</li>");
                // AppendFormat renders the bool as "True" or "False".
                sb.AppendFormat("<li>Is filtered by per-user setting active: " + "<b>{0}</b>" + "</li>", _filterOnPerUserSetting);
                // The doubled braces in the interpolated string leave a literal {0} for
                // AppendFormat to fill. The number is the count of distinct role names, not of
                // users.
                sb.AppendFormat("<li>Found security roles for " + $"<b>{{0}} active</b>" + " product users.</li>", _roleGrp.Count());
                sb.Append("</ul>");
                sb.Append("</div>");
                sb.Append("<hr />");
                sb.Append("<div class=\"block\">");
                sb.AppendLine(_rolesHeader);
                sb.Append("<div class=\"columnlabels\">");
                sb.Append("<span class=\"label\">Role name</span>");
                sb.Append("<span class=\"label\"># In role</span>");
                sb.Append("<span class=\"label\">Applications in role (alphabetical)</span>");
                sb.Append("</div>");
                #endregion

                foreach (KeyValuePair<string, List<string>> s in _roleGrp)
                {
                    sb.Append("<div class=\"rowdata\">");

                    sb.AppendFormat("<span class=\"roll_rolename\">{0}</span>", WebUtility.HtmlEncode(s.Key));                      // Role name
                    // This is the number of app names collected for the role, duplicates included,
                    // because the fetch is not distinct.
                    sb.AppendFormat("<span class=\"roll_countrole\">{0}</span>", s.Value.Count());                // Number in role
                    // The joined list is encoded as a whole, so app names with markup characters
                    // render as text.
                    sb.AppendFormat("<span class=\"roll_countroll\">{0}</span>", WebUtility.HtmlEncode(string.Join(", ", s.Value.ToArray())));  // Applications
                    sb.Append("</div>");
                }

                #region Footer part of message
                sb.Append("</div>");
                sb.Append("<br />");
                #endregion

                if (!contentOnly)
                {
                    sb.AppendLine(_emptyLine);
                    sb.AppendLine(_footerNote);
                    sb.AppendLine(_footerComment);
                    sb.AppendLine(_footerRule);
                    sb.AppendLine(_emptyLine);
                    sb.Append("</body>");
                    sb.Append("</html>");
                }

                return new Tuple<StringBuilder, StringBuilder>(sb, new StringBuilder());
            }

            // Both tuple items are returned even here. The second builder is always empty in this
            // method.
            string _graphMessage = "<p>The user role map is not available, because the license source is read from Microsoft Graph.</p>";
            if (contentOnly)
            {
                sb.Append(_graphMessage);
            }
            else
            {
                sb.Append("<html><body>" + _graphMessage + "</body></html>");
            }
            return new Tuple<StringBuilder, StringBuilder>(sb, new StringBuilder());
        }

        /// <summary>
        /// Reads settings into a dictionary keyed by the lower-cased setting name. A global fetch
        /// reads settings with no product; otherwise only the connection's product is read.
        /// </summary>
        public static Dictionary<string, string> GetSettings2(bool isGlobalFetch, ManagedConnection mc)
        {
            var _fetch = "<fetch version='1.0' output-format='xml' mapping='logical'>";
            _fetch += "<entity name='ptl_setting'>";
            _fetch += "<all-attributes />";
            _fetch += "<link-entity name='ptl_product' from='ptl_productid' to='ptl_product' link-type='outer'>";
            _fetch += "<attribute name='ptl_name' />";
            _fetch += "</link-entity>";
            if (isGlobalFetch)
            {
                _fetch += "<filter type='and'>";
                _fetch += "<condition attribute='ptl_product' operator='null' />";
            }
            else
            {
                _fetch += "<filter type='and'>";
            }
            if (!isGlobalFetch)
            {
                // The product value is written into the filter unescaped, as its ToString form.
                _fetch += "<condition attribute='ptl_product' operator='eq' value='" + mc.Product.ToString() + "' />";
            }
            _fetch += "</filter>";
            _fetch += "</entity>";
            _fetch += "</fetch>";

            // With a null connection ec stays null, and the loop below then throws. The caller in
            // this file checks for null first.
            EntityCollection ec = mc?.CrmCommunicator.RetrieveMultiple(new FetchExpression(_fetch));

            Dictionary<string, string> returnSetting = new Dictionary<string, string>();
            foreach (Entity e in ec.Entities)
            {
                // Every setting row must have both a name and an option, because the indexer
                // throws when either attribute is absent from the entity.
                string _lower = e["ptl_name"].ToString().ToLower();
                string _value = e["ptl_option"].ToString();
                // On duplicate names the first value is kept, unless a later one is "true". For
                // example, rows "false" and then "true" give "true", while "true" and then "false"
                // stay "true".
                if (!returnSetting.ContainsKey(_lower))
                {
                    returnSetting.Add(_lower, _value);
                }
                else
                {
                    if (_value.ToLower() == "true")
                    {
                        returnSetting[_lower] = _value;
                    }
                }
            }

            return returnSetting;
        }

        public static List<Microsoft.Xrm.Sdk.Entity> GetCrmFullUserCountInternal(ManagedConnection inParsedConnection, int inAccessModeFilter = 0, string inPerUserFieldName = null)
        {
            // The first delegate pages with the extra flag set. The second groups rows per entity
            // with EntityComparer and collects the non-null aliased values for each. Only the
            // first tuple item is returned.
            return LicenseHelperDotNet.GetCrmFullUserCountInternal<Entity>(inParsedConnection,
                (fetchXml) => FetchAll.HandleFetchPaging(new FetchExpression(fetchXml), (query) => inParsedConnection.CrmCommunicator.RetrieveMultiple(query, true), true).Entities.ToList(),
                (fetchXml, alias, attributeName) => FetchAll.HandleFetchPaging(new FetchExpression(fetchXml), (query) => inParsedConnection.CrmCommunicator.RetrieveMultiple(query), true).Entities
                    .GroupBy(x => x, EntityComparer.Default)
                    .ToDictionary(x => x.Key, x => x.Select(y => y.GetAttributeValue<AliasedValue>(alias + "." + attributeName)?.Value?.ToString()).Where(y => y != null).ToList(), EntityComparer.Default),
                EntityComparer.Default, inAccessModeFilter, inPerUserFieldName, true).Item1;
        }

        /// <summary>
        /// Builds the HTML or CSV report. In non-exclusive mode CSV output is an empty builder and
        /// HTML goes to the legacy map.
        /// </summary>
        public static StringBuilder CreateUserRoleMap(ManagedConnection inManagedConnection, bool contentOnly = false, bool getCSV = false, string CSVSeparator = ";", Action<string> _debug = null)
        {
            if (_debug != null) _debug("Getting settings 1");
            if (inManagedConnection == null) { return new StringBuilder(); }
            if (_debug != null) _debug("Getting settings 1.1");
            Dictionary<string, string> _settings = GetSettings2(true, inManagedConnection);
            Dictionary<string, string> _productSettings = GetSettings2(false, inManagedConnection);

            try
            {
                if (_debug != null) _debug("Setting magic values for Microsoft Graph API");
                // The JSON rules are pushed into the SKU defaults before any counting, so that
                // later licence grouping sees them.
                JSONLicensingRules jsonRules = JSONLicensingRules.Rules(inManagedConnection.InitParameters?.OrganisationName);

                {
                    // The counter only advances on a valid Guid, so labels are numbered 1, 2, 3…
                    // without gaps. Invalid entries are skipped silently.
                    int i = 1;
                    foreach (string skuId in jsonRules.TeamMemberSKUs)
                    {
                        try
                        {
                            if (Guid.TryParse(skuId, out var _guid))
                            {
                                SKULicenseModelModification.AddTeamMemberSKUInfoToDefault(skuId, "MGAPI.Team setting magic value " + i);
                                i++;
                            }
                        }
                        catch { }
                    }

                    i = 1;
                    foreach (string skuId in jsonRules.SingleAssignmentIgnoreSKUs)
                    {
                        try
                        {
                            if (Guid.TryParse(skuId, out var _guid))
                            {
                                SKULicenseModelModification.AddSingleAssignmentIgnoreSKULicensesToDefault(skuId, "MGAPI.Team setting magic value " + i);
                                i++;
                            }
                        }
                        catch { }
                    }

                    i = 1;
                    // A null list is replaced by an empty one, so a missing section adds nothing
                    // instead of throwing.
                    foreach (string skuId in jsonRules.KnownCommonSKULicenses ?? new List<string>())
                    {
                        try
                        {
                            if (Guid.TryParse(skuId, out var _guid))
                            {
                                SKULicenseModelModification.AddKnownCommonSKULicensesToDefault(skuId, "MGAPI.Team setting magic value " + i);
                                i++;
                            }
                        }
                        catch { }
                    }

                    SKULicenseModelModification.AddCRMSkuNameFilterToDefault(jsonRules.CRMSkuNameFilter);
                    SKULicenseModelModification.AddKnownCRMSKUsToDefault(jsonRules.KnownCRMSKUs);
                    SKULicenseModelModification.AddAccumulativePowAppPerAppSKUs(jsonRules.AccumulativePowAppPerAppSKUs);
                }
            }
            catch { }

            if (inManagedConnection.CrmExclusiveUserCounting == false)
            {
                if (_debug != null) _debug("Will continue with GetCrmFullUserCountInternal " + inManagedConnection.CrmExclusiveUserCounting);
                // Asking for CSV without exclusive counting returns an empty builder, not an
                // error.
                if (getCSV == true)
                {
                    return new StringBuilder();
                }
                else
                {
                    if (_debug != null) _debug("Will continue with CreateUserRoleMapLegacy");
                    return CreateUserRoleMapLegacy(inManagedConnection, contentOnly, _settings, _productSettings).Item1;
                }
            }
            else
            {
                try
                {
                    #region FetchXML FetchAll sets to true for overcoming 5000-element limits on retrieval
                    // This is a static flag shared by every caller. It is set here and reset in
                    // the finally block, so all fetches made during this report page through every
                    // record.
                    FetchAll.FetchXML_FetchAllRecords = true;
                    #endregion
                    #region PLUGIN assigns the appendAppModuleR role to any additional security role with special AppModule privileges
                    Dictionary<Guid, string> appendAppModuleRoles = new Dictionary<Guid, string>();
                    Dictionary<Guid, string> removeRoles = new Dictionary<Guid, string>();
                    if (_debug != null) _debug("Will call GetAppendAppModuleRoles");
                    // Fills both dictionaries and reports the licence-count source used for the
                    // HTML header.
                    LicenseHelperDotNet.GetAppendAppModuleRoles(inManagedConnection, out var _licCountSource, appendAppModuleRoles, removeRoles);

                    #endregion

                    List<User> teamMembers = null;

                    bool _getTeamMembers = false;
                    if (inManagedConnection.UseMsGraphCache && inManagedConnection.MsGraphCache.Enabled)
                    {
                        _getTeamMembers = true;
                    }
                    else
                    {
                        // Without an enabled Graph cache, team members are looked up only when a
                        // product objectid is configured.
                        _getTeamMembers = _productSettings.ContainsKey("objectid") && !string.IsNullOrWhiteSpace(_productSettings["objectid"]);
                    }

                    #region Get grant-all roles carriers
                    IEnumerable<IGrouping<string, DataContainer>> _grantAllToPowerApp = null;
                    IEnumerable<IGrouping<string, DataContainer>> _grantAllToCDS = null;
                    IEnumerable<IGrouping<string, DataContainer>> _grantAllLicenses = null;
                    IEnumerable<IGrouping<string, DataContainer>> _grantMyAppLicenses = null;
                    IEnumerable<IGrouping<string, DataContainer>> _grantTeamsLicenses = null;

                    bool isFilter = false;
                    bool filterResult = false;

                    // The indexer throws when the global setting is missing. A value that is not a
                    // bool leaves filterResult false.
                    bool.TryParse(_settings["modelspecification-useperenvironmentmodel"], out filterResult);
                    // The Graph-based grouping is used only when team members can be fetched and
                    // the per-environment model is on. Otherwise the CRM per-user data below is
                    // used.
                    bool filterCSV = _getTeamMembers && filterResult;
                    Dictionary<Guid, string> AppModulePrivilegeRoleGrp = new Dictionary<Guid, string>();

                    if (filterCSV)
                    {
                        // Get team members from MS Graph

                        if (_debug != null) _debug("Will call GetTeamMembersInMicrosoftGraph");

                        IGraphApi msGraphApi = null;
                        if (inManagedConnection.UseMsGraphCache && inManagedConnection.MsGraphCache.Enabled)
                        {
                            msGraphApi = inManagedConnection.MsGraphCache;
                            inManagedConnection.MsGraphCache.SetAlternativeDebugger(inManagedConnection.localDebugger);
                        }
                        else
                            msGraphApi = new MsGraphAPI(new Guid(_productSettings["objectid"]), null, inManagedConnection.localDebugger, false, MsGraphAPI.Scope.Licensing);

                        if (_debug != null) _debug("Skipped Creating MsGraphAPi object. Will call GetTeamMembersInCrm");

                        // With no Graph object teamMembers stays null, and the grouping calls
                        // after the try block then throw.
                        teamMembers = msGraphApi?.GetTeamMembersInCrm(inManagedConnection, true);

                        if (_debug != null) _debug("Will call builder with team members");

                        try
                        {
                            // Distinct with the role comparer runs first. ToDictionary still
                            // throws on a repeated RoleId, which is caught here and leaves the
                            // dictionary empty.
                            AppModulePrivilegeRoleGrp = teamMembers.SelectMany(x => x.UserRoles).Distinct(new UserRoleComparer()).ToDictionary(x => x.RoleId, x => x.RoleName);
                        }
                        catch (Exception _thrown)
                        {
                            if (_debug != null) _debug("Failed to collect roles of team members: " + _thrown.Message);
                            if (_debug != null) _debug("Failed to collect roles of team members: " + _thrown.StackTrace);
                        }

                        if (_debug != null) _debug("Will get _grantAllLicenses");

                        // Each group is keyed by the container's text and sorted by SortString
                        // before grouping, so rows keep that order within a group.
                        _grantAllLicenses = teamMembers.Select(d => d.GetContainer()).Where(d => d.HasPowerAppPerAppAutomaticRoles).OrderBy(d => d.SortString).GroupBy(c => c.GetGrantAllLicensesText);

                        if (_debug != null) _debug("Will get  _grantAllToPowerApp");

                        _grantAllToPowerApp = teamMembers.Select(d => d.GetContainer()).Where(d => d.HasPowerAppAutomaticRoles).OrderBy(d => d.SortString).GroupBy(c => c.GetGrantAllToPowerAppText);

                        if (_debug != null) _debug("Will get _grantAllToCDS");

                        _grantAllToCDS = teamMembers.Select(d => d.GetContainer()).Where(d => d.HasCDSAutomaticRoles).OrderBy(d => d.SortString).GroupBy(c => c.GetGrantAllToCDSText);

                        if (_debug != null) _debug("Will get _grantMyAppLicenses");

                        _grantMyAppLicenses = teamMembers.Select(d => d.GetContainer()).Where(d => d.HasMyAppsAutomaticRoles).OrderBy(d => d.SortString).GroupBy(c => c.GetGrantAllMyAppLicensesText);

                        if (_debug != null) _debug("Will get _grantTeamsLicenses");

                        _grantTeamsLicenses = teamMembers.Select(d => d.GetContainer()).Where(d => d.HasTeamsAutomaticRoles).OrderBy(d => d.SortString).GroupBy(c => c.GetGrantAllTeamsLicensesText);
                    }
                    else
                    {
                        if (_debug != null) _debug("Will not call GetTeamMembersInMicrosoftGraph. Using alternating method: " + _getTeamMembers);

                        // CRM per-user settings should be used instead
                        if (_getTeamMembers)
                        {
                            try
                            {
                                IGraphApi msGraphApi = null;
                                if (inManagedConnection.UseMsGraphCache && inManagedConnection.MsGraphCache.Enabled)
                                {
                                    msGraphApi = inManagedConnection.MsGraphCache;
                                    inManagedConnection.MsGraphCache.SetAlternativeDebugger(inManagedConnection.localDebugger);
                                }
                                else
                                    msGraphApi = new MsGraphAPI(new Guid(_productSettings["objectid"]), null, inManagedConnection.localDebugger, false, MsGraphAPI.Scope.Licensing);

                                if (_debug != null) _debug("Skipped Creating MsGraphAPi object. Will call GetTeamMembersInCrm");

                                // Graph failures in this branch are swallowed, and the report
                                // falls back to an empty member list.
                                teamMembers = msGraphApi.GetTeamMembersInCrm(inManagedConnection, true);
                            }
                            catch { }

                        }

                        if (teamMembers == null)
                        {

                            teamMembers = new List<User>();
                        }


                        string perUserFieldName = null;

                        if (_productSettings.ContainsKey("prodspec_restrict_x0025_user") && _productSettings["prodspec_restrict_x0025_user"] == "true" && _productSettings.ContainsKey("prodspec_filter_x0020_x0025_user_x00921") && !string.IsNullOrWhiteSpace(_productSettings["prodspec_filter_x0020_x0025_user_x00921"]))
                        {
                            isFilter = true;
                            perUserFieldName = _productSettings["prodspec_filter_x0020_x0025_user_x00921"];
                        }

                        var crmList = GetCrmFullUserCountInternal(inManagedConnection, 0, perUserFieldName);

                        foreach (Entity ee in crmList)
                        {
                            // Every CRM user starts as not a team member. Add throws if the entity
                            // already carries this attribute.
                            ee.Attributes.Add(nameof(DataContainer.IsTeamMember), false);
                            // Users are matched by system user id compared as text. A user missing
                            // the id reads as the empty Guid.
                            var _tm = teamMembers.Where(x => x.SystemUserId.ToString() == ee.GetAttributeValue<Guid>("systemuserid").ToString()).FirstOrDefault();
                            if (_tm != null)
                            {
                                ee.Attributes[nameof(DataContainer.IsTeamMember)] = _tm.IsTeamMember;
                                ee.Attributes.Add(nameof(DataContainer.TeamMembershipOriginInfo), _tm.TeamMemberReason);
                            }
                        }

                        // Only team members whose licence status has an app-specific capability
                        // are listed under per-app licences.
                        _grantAllLicenses = crmList.Select(d => d.GetContainer()).Where(d => d.IsTeamMember && d.UserLicenseStatus.HasAppSpecificCapability).OrderBy(d => d.SortString).GroupBy(c => c.GetGrantAllLicensesText);

                        // With no team members the PowerApp group stays null, as do the CDS,
                        // MyApps and Teams groups in this branch.
                        if (teamMembers.Count > 0)
                        {
                            _grantAllToPowerApp = crmList.Select(d => d.GetContainer()).Where(d => d.IsTeamMember).OrderBy(d => d.SortString).GroupBy(c => c.GetGrantAllToPowerAppText);
                        }
                    }
                    #endregion

                    if (getCSV == true)
                    {
                        // Performs output to CSV

                        try
                        {
                            if (_debug != null) _debug("Will call CreateUserRoleMapCSV");
                            // The CSV gets only the per-app, PowerApp and CDS groups. Any of them
                            // may be null.
                            var _return = new LicenseSourceInfoCSV(inManagedConnection, _grantAllLicenses, _grantAllToPowerApp, _grantAllToCDS, CSVSeparator);
                            return _return.GetCSV();
                        }
                        catch (Exception _thrown)
                        {
                            // The original exception is kept as the inner one. The finally block
                            // still resets the fetch flag.
                            throw new Exception("Failed to generate output for CSV from CALCULATION WIZARD. Inner error message: " + _thrown?.Message, _thrown);
                        }
                    }
                    else
                    {
                        // Performs output to HTML

                        if (_debug != null) _debug("Will generate HTML-output for LicenseSourceInfoHtmlPage: ");
                        //initiate HTML page
                        LicenseSourceInfoHtmlPage lip = new LicenseSourceInfoHtmlPage(contentOnly,
                            _getTeamMembers, isFilter, _licCountSource,
                            new List<LicenseGroup>() { new LicenseGroup("AUTOPOWERAPPPERLICENSE", "Model-grant PowerApp per-app licenses to a user", _grantAllLicenses, true),
                                                                         new LicenseGroup("AUTOPOWERAPP", "Model-grant PowerApps to a user", _grantAllToPowerApp, false),
                                                                         new LicenseGroup("AUTOCDS", "Model-grant use of Common Data Service", _grantAllToCDS, false),
                                                                         new LicenseGroup("AUTOMYAPPS", "Model-grant MyApps Session client licenses to a user", _grantMyAppLicenses, false),
                                                                         new LicenseGroup("AUTOTEAMS", "Model-grant Power Apps for Teams licenses", _grantTeamsLicenses, false)
                            },
                            new List<RoleGroup>() { new RoleGroup("MANUAL USER", "Manually user assigned user set", appendAppModuleRoles), new RoleGroup("Embedded App Access", "AppUser of type embedded application", removeRoles), new RoleGroup("App Module Privilege", "Automatically date/time-assigned security roles", AppModulePrivilegeRoleGrp) },
                            inManagedConnection, _debug);
                        StringBuilder HTMLResult = lip.HTML;
                        return HTMLResult;
                    }
                }
                finally
                {
                    #region Make sure the FetchAll option is set back to false, so that it will not impact the rest of the runtime session.
                    // This runs on every exit, including exceptions and both returns, so the
                    // static flag never stays on after this report.
                    FetchAll.FetchXML_FetchAllRecords = false;
                    #endregion
                }
            }
        }
    }
}

/*
 * Builds an HTML license report in a StringBuilder. The constructor first totals the entries of
 * groups flagged for the header and writes a header block. It then writes a section per license
 * group with a row per user grouping, and a section per non-empty role group listing members by
 * name. Unless only content is requested, it finally splices that content into an embedded page
 * template. An exception anywhere in the constructor replaces the whole output with a message, and
 * callers read the result through HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ALVORIA.CrmDataProvider.Titan;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.MSGraphAPI;

namespace ALVORIA.CrmDataProvider.Licensing
{
    public class LicenseSourceInfoHtmlPage
    {
        #region CONST & RO
        /// <summary>
        /// Format template: {0} is repeated in every element id and in the search and checkbox
        /// script calls, so it must be usable inside ids and a double-quoted script argument with
        /// no quote characters; {1} is appended right after the Include Roles label.
        /// </summary>
        public const string SearchInputControl = @"<input type='text' id='{0}Input' class='clientSearchBox' style='margin-top: 5px; height: 12px;' onkeyup='search(""{0}"")' placeholder='Search for ...' title='Type in your search text' /> <span data-secId='{0}'> <span class='clientSearchCBgroup'><input id='{0}CBIncName' type='checkbox' checked='checked' onchange='onCBChange(this,""{0}"")' /> Include Name</span> <span class='clientSearchCBgroup'><input id='{0}CBIncRoles' type='checkbox' checked='checked' onchange='onCBChange(this,""{0}"")' /> Include Roles{1}</span></span>";

        /// <summary>
        /// Written into the header block by CreateHeader, so changing it changes every generated
        /// report.
        /// </summary>
        public static readonly Version ReportVersion = new Version("1.0.6.0");
        #endregion
        #region BA
        /// <summary>
        /// Copied from the constructor argument before any section is built; CreateGroup reads it
        /// to decide whether to pass an extra format argument.
        /// </summary>
        private bool tmLicensingEnabled = false;                                // Is Titan licensing enabled
        /// <summary>
        /// Sole output buffer: the section builders append to it, and the constructor may later
        /// swap it for the filled template or for an error message.
        /// </summary>
        private StringBuilder sb = new StringBuilder();                         // StringBuilder for sb
        private static string FileNameTemplate = "{0}_{1}.html";                // Name template
        /// <summary>
        /// Column table. DefineHeaderRow and DefineRow both iterate this same dictionary, so header
        /// cells and row cells line up. Each lambda gets the list of DataContainer for one user:
        /// count columns count matching categorisations, e.g. three containers with two matches
        /// give "2"; the other columns read only the first container and return "none" for an empty
        /// list; joined values use the literal "/br/" marker, which HtmlEncode leaves unchanged.
        /// </summary>
        static Dictionary<string, RowDef> RowDefinitions = new Dictionary<string, RowDef>()
        {
            { "User/Service Account/System", new RowDef((rows)=>{return rows.Count(x => x.Categorisation.IndexOf(dx.ars(1666502414), StringComparison.OrdinalIgnoreCase) >= 0).ToString(); },"", null) },
            { "User (with License)", new RowDef((rows)=>{return rows.Count(x => x.Categorisation == dx.ars(1673104373)).ToString(); },"", null) },
            { "Assigned Titan EPM", new RowDef((rows)=>{ return string.Join(", /br/", rows.Count == 0 ? new []{"none" } : rows.FirstOrDefault().DelegateRights.Where(x=> x != null && x.Value.Equals(dx.ars(1673104363),StringComparison.OrdinalIgnoreCase)).Select(x=> (x as DelegateRightDetail).LicenseName)) ;},"",
                    (rows)=>{ return "Assigned Titan EPM"; }) },
            { "Assigned Titan Licenses", new RowDef((rows)=>{ return string.Join(", /br/", rows.Count == 0 ? new []{"none" } : rows.FirstOrDefault().Licences.Select(x=> (x  as LicenceDetail).LicenseName)) ;},dx.ars(-1282836103), null) },
            { "Assigned Titan Dynamics", new RowDef((rows)=>{ return string.Join(", /br/", rows.Count == 0 ? new []{"none" } : rows.FirstOrDefault().Groups.Where(x=> x != null && x.Value.Equals(dx.ars(1673100717),StringComparison.OrdinalIgnoreCase)).Select(x=> x.Key)) ;},dx.ars(-1282836103), null) },
            { "Assigned MS SKUs", new RowDef((rows)=>{ return rows.Count == 0 || rows.FirstOrDefault().AssignedLicenses  == null ?  "none" : UserInfo.GetSKURowValue(rows.FirstOrDefault().AssignedLicenses.Select(x=> x.SkuPartNumber)
                    ,rows.FirstOrDefault().ExchangeOnlinePlans,rows.FirstOrDefault().SharePointOnlinePlans,rows.FirstOrDefault().TeamsPlans,"/br/","+"); },dx.ars(-1282836103), null) },
            { "Assigned MS Plans", new RowDef((rows)=>{ return rows.Count == 0 || rows.FirstOrDefault().AssignedLicenses  == null ?  "none" : UserInfo.GetPlanRowValue(rows.FirstOrDefault().AssignedLicenses
                    ,rows.FirstOrDefault().ExchangeOnlinePlans,rows.FirstOrDefault().SharePointOnlinePlans,rows.FirstOrDefault().TeamsPlans,"/br/","+"); },dx.ars(-1282836103), null) },
        };
        #endregion
        #region Privates
        /// <summary>
        /// Every manifest resource whose name contains this string is loaded as the template.
        /// </summary>
        private static string PageTemplate = "PageTemplate.html";               // Name of the page template
        #endregion

        #region Publics
        // HtmlPage - Create a page from a templatate
        /// <summary>Create html page for license information, shows people and how they got their license, totals for each source and license counts
        /// </summary>
        /// <param name="createContentOnly">Only create the content, without the page template</param>
        /// <param name="tmLicensingEnabled">Is Titan licensing enabled</param>
        /// <param name="perUserLicensingEnabled">Is per user licensing enabled</param>
        /// <param name="inSource">Licensing source</param>
        /// <param name="groups">License groups to show</param>
        /// <param name="roleGroups">Role groups to show</param>
        /// <param name="inManagedConnection">Connection the information comes from</param>
        /// <param name="_debug">debug log</param>
        public LicenseSourceInfoHtmlPage(bool createContentOnly, bool tmLicensingEnabled, bool perUserLicensingEnabled, JSONLicensingRules.eSource inSource, IEnumerable<LicenseGroup> groups, List<RoleGroup> roleGroups, ManagedConnection inManagedConnection, Action<String> _debug = null)
        {
            // Holds the total shown in the header; only groups with IncludeCountInHeader
            // contribute.
            var totalCount = 0;
            try
            {
                this.tmLicensingEnabled = tmLicensingEnabled;
                // The inner catch keeps whatever total was reached before a failure and lets page
                // building continue.
                try
                {
                    foreach (var group in groups.Where(x => x.IncludeCountInHeader))
                    {
                        // A null Data counts as zero; groups with 5 and 3 entries give a total of
                        // 8.
                        totalCount += group.Data?.Count() ?? 0;
                    }
                }
                catch { }

                if (_debug != null) _debug("Creating html page");

                // Main header
                CreateHeader(tmLicensingEnabled, perUserLicensingEnabled, totalCount, inSource, inManagedConnection);


                // Go through each license source and create a group that contains
                // the data for the different users
                foreach (var group in groups)
                {
                    if (_debug != null) _debug("Creating Group [" + group.DivName);

                    // A header-counted group is shown even when empty, while other groups appear
                    // only if they have data.
                    if (group.IncludeCountInHeader || (group.Data?.Count() ?? 0) > 0)
                        CreateGroup(group.DivName, group.GroupName, group.Data);
                }

                // Only role groups with at least one member get a section; a null Data throws here
                // and ends in the outer catch.
                foreach (var group in roleGroups.Where(x => x.Data.Count > 0))
                {
                    if (_debug != null) _debug("Creating Group [" + group.DivName);
                    CreateGroup(group.DivName, group.GroupName, group.Data);
                }

                // The page template's placeholder is replaced with the built content. If no
                // template resource is found, the returned builder is empty, Replace changes
                // nothing, and the HTML becomes empty.
                if (!createContentOnly)
                {
                    var page = ReadHTMLFromResource();
                    page.Replace(dx.ars(-1282835492), sb.ToString());
                    sb = page;
                }

            }
            catch (Exception ex)
            {
                // Discards everything built so far; a null inManagedConnection in CreateHeader
                // also ends up here.
                CreateHeader("Critical exception:" + ex?.Message);
            }
        }

        /// <summary>Returns the HTML content
        /// </summary>
        public StringBuilder HTML => sb;

        /// <summary>Returns a stringbuilder containing the HTML page
        /// </summary>
        public static StringBuilder ReadHTMLFromResource()
        {
            // Load the file from the resources
            StringBuilder ret = new StringBuilder();
            // Any failure is swallowed, and whatever had been read up to that point is returned.
            try
            {
                var thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                var resources = thisExe.GetManifestResourceNames();

                // If several resource names match, their contents are concatenated, each followed
                // by a newline.
                foreach (var res in resources.Where(x => x.Contains(PageTemplate)))
                {
                    using (System.IO.Stream stream = thisExe.GetManifestResourceStream(res))
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                        {
                            ret.AppendLine(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch { }
            return ret;
        }

        #region Creation of the sections of the HTML content
        // CreateHeader - Create the header part
        /// <summary>Create the header part of the html page
        /// </summary>
        private void CreateHeader(bool tmLicensingEnabled, bool perUserLicensingEnabled, int count, JSONLicensingRules.eSource inSource, ManagedConnection inManagedConnection)
        {
            sb.AppendLine(dx.ars(-1282839967));
            sb.AppendLine(dx.ars(-1282835998));
            sb.AppendLine(dx.ars(-1282836016));
            sb.AppendLine(dx.ars(-1282836045));
            sb.AppendLine(dx.ars(-1282836096));
            sb.AppendLine(dx.ars(-1282836374));
            sb.AppendLine(dx.ars(-1282836360));
            sb.AppendLine(dx.ars(-1282836402) + ReportVersion.ToString() + dx.ars(-1282836454));
            // Organisation names are HTML-encoded; a null name is replaced by fallback text, so a
            // missing InitParameters does not throw.
            sb.AppendLine(dx.ars(-1282836245) + (inManagedConnection.InitParameters?.OrganisationName != null ? WebUtility.HtmlEncode(inManagedConnection.InitParameters.OrganisationName) : dx.ars(-1282620589)) + dx.ars(-1282649640) +
                (inManagedConnection.InitParameters?.OrganisationFriendlyName != null ? WebUtility.HtmlEncode(inManagedConnection.InitParameters.OrganisationFriendlyName) : "<Constructor-no OrgFriendlyName>") + dx.ars(-1282836454));
            // A null CrmVersion falls back to fixed text instead of throwing.
            sb.AppendLine(dx.ars(-1282836350) + (inManagedConnection.CrmVersion?.ToString() ?? dx.ars(-1282420809)) + dx.ars(-1282836454));
            sb.AppendLine(dx.ars(-1282834619) + inManagedConnection.Product.ToString() + dx.ars(-1282836454));

            // The flag lines are written only when the flag is true, so the value formatted into
            // them is always True.
            if (tmLicensingEnabled)
                sb.AppendLine(string.Format(dx.ars(-1282834680), tmLicensingEnabled));
            if (perUserLicensingEnabled)
                sb.AppendLine(string.Format(dx.ars(-1282834523), perUserLicensingEnabled));

            sb.AppendLine(string.Format(dx.ars(-1282834880), inManagedConnection.CountUsersWithSecurityRolesOnly));
            // Writes the total computed in the constructor from the header-counted groups.
            sb.AppendLine(string.Format(dx.ars(-1282834707), count));
            sb.AppendLine(dx.ars(-1282835083) + inSource.ToString() + dx.ars(-1282836454));
            sb.AppendLine(dx.ars(-1282838593));
            sb.AppendLine(dx.ars(-1282840156));
        }

        // CreateHeader - Replace the content with a message
        /// <summary>Replace the content of the html page with a message
        /// </summary>
        private void CreateHeader(String message)
        {
            // Replaces the buffer outright, so earlier content is lost; a blank or null message
            // falls back to a default text.
            sb = new StringBuilder(!string.IsNullOrWhiteSpace(message) ? message : dx.ars(-1282837945));
        }

        // CreateGroup - Create a section for a license source
        /// <summary>Create a section with a table row for each user of the group
        /// </summary>
        private void CreateGroup(String divName, String groupName, IEnumerable<IGrouping<string, DataContainer>> data)
        {
            // The count is the number of user groupings, one per key, not the number of
            // DataContainer items.
            sb.AppendLine(string.Format(dx.ars(-1282835029), groupName, divName, data.Count()));
            sb.AppendLine(dx.ars(-1282840511));
            // The second argument is empty unless Titan licensing is enabled.
            sb.AppendLine(string.Format(dx.ars(-1282835371), divName, tmLicensingEnabled ? dx.ars(-1282835673) : string.Empty));
            sb.AppendLine(string.Format(dx.ars(-1282837507), divName));
            sb.AppendLine(dx.ars(-1282840569));
            // Header texts may depend on the first user's data through HeaderFunc; a null or empty
            // data set keeps the dictionary keys as headers.
            DefineHeaderRow(data != null ? data.FirstOrDefault() : null);
            sb.AppendLine(dx.ars(-1282840396));

            // One row per grouping, in the enumeration order of data.
            foreach (var group in data)
            {
                DefineRow(divName, group);
            }

            sb.AppendLine(dx.ars(-1282838593));
            sb.AppendLine(dx.ars(-1282840156));
        }

        // CreateGroup - Create a section for a role group
        /// <summary>Create a section with a row for each member, ordered by name
        /// </summary>
        private void CreateGroup(String divName, String groupName, Dictionary<Guid, string> data)
        {
            // Role sections show only the member count and have no column-definition header row.
            sb.AppendLine(string.Format(dx.ars(-1282837543), groupName, data.Count));
            sb.AppendLine(dx.ars(-1282840511));
            sb.AppendLine(dx.ars(-1282837916) + divName + dx.ars(-1282700897));
            sb.AppendLine(dx.ars(-1282840569));
            sb.AppendLine(dx.ars(-1282840396));

            // Members are sorted by display name; each row id joins divName with the member's Guid
            // in the given format.
            foreach (var member in data.OrderBy(x => x.Value))
            {
                // Member names are HTML-encoded before being written.
                sb.AppendLine(dx.ars(-1282834956) + divName + member.Key.ToString(dx.ars(-1282636633)) + dx.ars(-1282837894) + WebUtility.HtmlEncode(member.Value) + dx.ars(-1282836454));
            }

            sb.AppendLine(dx.ars(-1282838593));
            sb.AppendLine(dx.ars(-1282840156));
        }

        // DefineHeaderRow - Create the row for the header items
        /// <summary>Create the column headers
        /// </summary>
        private void DefineHeaderRow(IGrouping<string, DataContainer> firstGroup)
        {
            foreach (var rowDefinition in RowDefinitions)
            {
                // Stays null when no class is defined, so the concatenation below adds nothing for
                // that column.
                string cssClass = null;
                if (!string.IsNullOrWhiteSpace(rowDefinition.Value.CssClass))
                    cssClass = dx.ars(-1282835190) + rowDefinition.Value.CssClass + dx.ars(-1282835180);

                string header = rowDefinition.Key;
                // HeaderFunc runs only when a first group exists; if it throws, the dictionary key
                // remains the header text.
                try
                {
                    if (rowDefinition.Value.HeaderFunc != null && firstGroup != null)
                        header = rowDefinition.Value.HeaderFunc(firstGroup.ToList());
                }
                catch (Exception) { }

                sb.AppendLine(dx.ars(-1282835171) + cssClass + dx.ars(-1282657632) + header + dx.ars(-1282834968));
            }
        }

        // DefineRow - Create the row for a user
        /// <summary>Create a row with a cell for each column
        /// </summary>
        private void DefineRow(String divName, IGrouping<string, DataContainer> group)
        {
            // The row id is divName followed by the grouping key, so keys must be unique within a
            // section to keep ids distinct.
            sb.AppendLine(dx.ars(-1282834956) + divName + group.Key + dx.ars(-1282700897));

            foreach (var rowDefinition in RowDefinitions)
            {
                // An exception from a column's value function drops only that cell; the loop
                // continues with the next column.
                try
                {
                    // Each cell gets a fresh list of the group's containers, and its value is
                    // HTML-encoded before output.
                    sb.AppendLine(dx.ars(-1282834999) + rowDefinition.Value.CssClass + dx.ars(-1282700897) + WebUtility.HtmlEncode(rowDefinition.Value.ValueFunc(group.ToList())) + dx.ars(-1282834977));
                }
                catch { }
            }

            sb.AppendLine(dx.ars(-1282840396));
        }
        #endregion
        #endregion
    }
}

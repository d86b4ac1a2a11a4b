/*
 * Builds a delimited text summary from three sets of grouped records: a header line that includes
 * the number of base groups, then one line per group, then closing text. Each line gives the group
 * key, two flag columns telling which set the group came from, counts of unmatched and matched
 * entries, and the entry names joined together. Entries come from a graph user's roles when the
 * group's first record carries one, and otherwise from attributes read off every record in the
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.MSGraphAPI;

internal sealed class LicenseSummaryBuilder
{
    /// <summary>
    /// Groups written with both flag columns off; their count also goes into the header, which
    /// leaves it empty when this field is null.
    /// </summary>
    private IEnumerable<IGrouping<string, DataContainer>> baseGroups;

    private IEnumerable<IGrouping<string, DataContainer>> firstFlagGroups;

    private IEnumerable<IGrouping<string, DataContainer>> secondFlagGroups;

    private ManagedConnection connection;

    private string separator;

    internal LicenseSummaryBuilder(ManagedConnection connection, IEnumerable<IGrouping<string, DataContainer>> baseGroups, IEnumerable<IGrouping<string, DataContainer>> firstFlagGroups, IEnumerable<IGrouping<string, DataContainer>> secondFlagGroups, string separator = ";")
    {
        this.baseGroups = baseGroups;
        this.firstFlagGroups = firstFlagGroups;
        this.secondFlagGroups = secondFlagGroups;
        this.connection = connection;
        // A separator of one or two non-blank characters is kept; null, blank or longer input
        // falls back to a resource string.
        this.separator = !string.IsNullOrWhiteSpace(separator) && separator.Length < 3 ? separator : ResourceLookup.ars(-1282669640);
    }

    internal StringBuilder Build()
    {
        return BuildSummary();
    }

    private StringBuilder BuildSummary()
    {
        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.AppendLine(ResourceLookup.ars(-1282841281) + (baseGroups == null ? new int?() : new int?(baseGroups.Count())) + ResourceLookup.ars(-1282649726) + separator + ResourceLookup.ars(-1282841319) + separator + ResourceLookup.ars(-1282841107) + separator + ResourceLookup.ars(-1282841092) + separator + ResourceLookup.ars(-1282841130) + separator + ResourceLookup.ars(-1282841175));
        // The three sets are written in fixed order, each with its own flag pair: (false, false),
        // (true, false), then (false, true).
        AppendGroups(stringBuilder, baseGroups, false, false);
        AppendGroups(stringBuilder, firstFlagGroups, true, false);
        AppendGroups(stringBuilder, secondFlagGroups, false, true);
        stringBuilder.Append(ResourceLookup.ars(-1282841214));
        return stringBuilder;
    }

    private void AppendGroups(StringBuilder output, IEnumerable<IGrouping<string, DataContainer>> groups, bool firstFlag, bool secondFlag)
    {
        // A null or empty set writes no lines.
        if (groups != null && Enumerable.Count<IGrouping<string, DataContainer>>(groups) > 0)
        {
            foreach (IGrouping<string, DataContainer> group in groups)
            {
                List<string> entries = new List<string>();
                int otherCount = 0;
                int matchedCount = 0;

                // Only the first record decides the branch, so a group whose first record has a
                // graph user ignores the rest of its records.
                DataContainer first = group != null ? Enumerable.FirstOrDefault<DataContainer>((IEnumerable<DataContainer>)group) : null;

                if (first != null && first.IsGraphObject && first.GraphUser != null)
                {
                    foreach (UserRole role in first.GraphUser.UserRoles)
                    {
                        string roleName = !string.IsNullOrEmpty(role.RoleName) ? role.RoleName : ResourceLookup.ars(-1282841200);

                        // A role counts as matched only when its source equals one resource string
                        // exactly; every other role, including one with a null source, counts as
                        // other.
                        if (role.RoleSource == ResourceLookup.ars(-1282863689))
                        {
                            entries.Add(roleName + ResourceLookup.ars(-1282841185));
                            ++matchedCount;
                        }
                        else
                        {
                            entries.Add(roleName + ResourceLookup.ars(-1282841495));
                            ++otherCount;
                        }
                    }
                }
                else
                {
                    foreach (DataContainer dataContainer in group)
                    {
                        bool matched = false;
                        // A missing attribute or any exception while reading it leaves the record
                        // unmatched instead of failing the whole summary.
                        try
                        {
                            matched = dataContainer.Contains(ResourceLookup.ars(-1282863649)) ? (string)dataContainer.GetAttributeValue<string>(ResourceLookup.ars(-1282863649)) == ResourceLookup.ars(-1282863689) : false;
                        }
                        catch (Exception)
                        {
                        }
                        string str = null;
                        try
                        {
                            str = dataContainer.Contains(ResourceLookup.ars(-1282863742)) ? ((AliasedValue)dataContainer[ResourceLookup.ars(-1282863742)]).Value?.ToString() : (string)null;
                        }
                        catch (Exception)
                        {
                        }
                        // Records and roles without a name still get an entry under a default
                        // name, so the counts and the entries stay in step.
                        if (string.IsNullOrEmpty(str))
                            str = ResourceLookup.ars(-1282841200);
                        if (matched)
                        {
                            entries.Add(str + ResourceLookup.ars(-1282841185));
                            ++matchedCount;
                        }
                        else
                        {
                            entries.Add(str + ResourceLookup.ars(-1282841495));
                            ++otherCount;
                        }
                    }
                }

                // The string that joins entry names depends on whether the separator equals one
                // particular resource value.
                string joinSeparator = separator != ResourceLookup.ars(-1282714731) ? ResourceLookup.ars(-1282690134) : ResourceLookup.ars(-1282841477);
                output.AppendLine(group.Key + separator + (firstFlag ? ResourceLookup.ars(-1282620469) : ResourceLookup.ars(-1282729744)) + separator + (secondFlag ? ResourceLookup.ars(-1282620469) : ResourceLookup.ars(-1282729744)) + separator + (object)otherCount + separator + (object)matchedCount + separator + string.Join(joinSeparator, (IEnumerable<string>)entries));
            }
        }
    }
}

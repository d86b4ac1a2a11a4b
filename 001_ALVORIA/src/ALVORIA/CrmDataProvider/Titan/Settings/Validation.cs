/*
 * Finds and repairs duplicate Titan settings for the connection's product. It queries users joined
 * to their server-type titan_titansettings rows and deletes all but one settings row per user. It
 * then re-runs the same query and flags any titan_sdkver value shared by more than one row.
 * Problems are gathered into a text report, which is returned and also written to the event log as
 * a warning when tracing is on; a clean run or any exception yields an empty string.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace ALVORIA.CrmDataProvider.Titan.Settings
{
    public class Validation
    {
        public static string TraceMultipleSettings(ManagedConnection inCrmConnection, bool traceToEventLog = true)
        {
            try
            {
                var xUser = new QueryExpression("systemuser");
                var xQuery = xUser;
                xQuery.ColumnSet = new ColumnSet(new[]{ "internalemailaddress", "titan_producttype", "fullname", "titan_sdkver" });
                // The inner join drops users without a matching settings row and gives one result
                // row per settings record, so a user with two settings records appears twice with
                // the same Id.
                var xLink = new LinkEntity("systemuser", "titan_titansettings", "systemuserid", "systemuserid", JoinOperator.Inner);
                xLink.EntityAlias = "xSettings";
                xLink.Columns = new ColumnSet("titan_titansettingsid");
                // Product is cast to eProductDisplayName and compared by its enum name, so the
                // stored titan_producttype text must match that name exactly.
                xLink.LinkCriteria.AddCondition("titan_producttype", ConditionOperator.Equal, ((eProductDisplayName)inCrmConnection.Product).ToString());
                xLink.LinkCriteria.AddCondition("titan_producttypename", ConditionOperator.Equal, eProductType.Server.ToString());
                xQuery.Orders.Add(new OrderExpression("titan_sdkver", OrderType.Descending));

                xQuery.LinkEntities.Add(xLink);
                var xResults = inCrmConnection.CrmCommunicator.RetrieveMultiple(xQuery);

                var xErrors = new StringBuilder();
                var xValid = true;

                xErrors.AppendLine("Titan framework is searching for active users with Titan settings on "
                    + inCrmConnection.InitParameters?.OrganisationName + " "
                    + inCrmConnection.InitParameters.DiscoveryWebServiceUrl);

                // Groups by user, so each group holds the settings rows of a single user, keyed by
                // its internalemailaddress.
                var xDSettings = xResults.Entities.GroupBy(
                        zDSetting => zDSetting.Id,
                        (zKey, zDSettings) => new KeyValuePair<string, List<Entity>>(zDSettings.First().GetAttributeValue<string>("internalemailaddress"), zDSettings.ToList()));
                foreach (var zSetting in xDSettings)
                {
                    if (zSetting.Value.Count > 1)
                    {
                        // Keeps the record with the latest titan_sdkver and deletes every other
                        // one for the same user.
                        foreach (var xDelete in zSetting.Value
                            .OrderByDescending(zUser => zUser.GetAttributeValue<string>("titan_sdkver")).Skip(1))
                        {
                            try
                            {
                                // Set before the delete, so a failed delete still marks the run
                                // invalid and keeps the report.
                                xValid = false;
                                // The settings id comes from the linked entity's aliased column,
                                // because the result entity's own Id is the user's.
                                inCrmConnection.CrmCommunicator.Delete("titan_titansettings", (Guid)xDelete.GetAttributeValue<AliasedValue>("xSettings.titan_titansettingsid").Value);
                                // The flag also decides whether each deleted record's details are
                                // added to the report.
                                if (traceToEventLog)
                                {
                                    xErrors.AppendLine(string.Format("{0} {1} {2}",
                                        zSetting.Key,
                                        xDelete.GetAttributeValue<string>("titan_sdkver"),
                                        xDelete.GetAttributeValue<string>("fullname")));
                                }
                            }
                            catch (Exception exU)
                            {
                                // A failed delete is reported and the loop moves on to the next
                                // duplicate.
                                xErrors.AppendLine("Cannot delete: " + xDelete.Id + ". Error: " + exU.Message);
                            }
                        }
                    }
                }

                // Re-runs the query after the deletions and groups the rows by titan_sdkver; for
                // example, two users both at sdkver "5" form one group of two names, which marks
                // the run invalid below.
                var xUsers = inCrmConnection.CrmCommunicator.RetrieveMultiple(xQuery).Entities.GroupBy(
                        zUser => zUser.GetAttributeValue<string>("titan_sdkver"),
                        (zKey, zTitanSettings) => new KeyValuePair<string, List<string>>(zKey, zTitanSettings
                            .Select(zTitanSetting => zTitanSetting.GetAttributeValue<string>("fullname") + " " + zTitanSetting.GetAttributeValue<string>("internalemailaddress"))
                            .ToList()))
                        .ToList();

                // Passed to ToCSV for the duplicate lists and echoed at the start of the footer
                // line.
                var xTopSize = 30;
                foreach (var zSetting in xUsers)
                {
                    if (zSetting.Value?.Count() > 1)
                    {
                        xValid = false;
                        xErrors.AppendLine(zSetting.Key + " " + zSetting.Value.ToCSV(", ", true, xTopSize));
                    }
                }
                xErrors.AppendLine("#" + xTopSize + ". If SettingsManager is still logging errors, then PLEASE contact your CRM consultant to resolve conflicts in Titan Settings Entity");
                // When nothing was deleted or shared, the report, including its header and footer,
                // is discarded so the caller gets an empty string.
                if (!xValid)
                {
                    if (traceToEventLog)
                    {
                        Helper.EventLogger.InstallEventLogger.WriteLine(xErrors.ToString(), EventLogEntryType.Warning);
                    }
                }
                else
                {
                    xErrors.Clear();
                }

                return xErrors.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}

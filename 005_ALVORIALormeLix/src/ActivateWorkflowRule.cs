/*
 * Advances a scheduler record each time an update leaves it in active status. It shifts the stored
 * next execution date into the user's local time, adds the configured interval, corrects for any
 * daylight-saving change and converts the date back. It then runs one page of a stored FetchXML
 * query and starts the linked workflow for each returned record. Values are read from the update
 * Target first and from the "PreImage" pre-entity image second. Results go back into the Target:
 * next date, page number, saved query copy, debug log and a status of scheduled; every failure
 * surfaces as an InvalidPluginExecutionException.
 */
namespace ALVORIA.LormeLix
{
    using System;
    using System.Linq;
    using System.Xml;
    using System.Web.Services.Protocols;
    using Microsoft.Xrm.Sdk;
    using Microsoft.Xrm.Sdk.Query;
    using Microsoft.Xrm.Sdk.Messages;
    using Microsoft.Crm.Sdk.Messages;

    /// <summary>
    /// The base Plugin's LocalPluginContext registers ExecuteActivateWorkflowRule for the Update
    /// message at stage 20 on alvoria_belmetix_scheduler and calls it with that context.
    /// </summary>
    public class ActivateWorkflowRule : Plugin
    {
        /// <summary>
        /// Option set values of alvoria_repetitionfrequency matched by the switch below; any other
        /// value adds no interval to the next execution date.
        /// </summary>
        const int HOURLY_OCCURRENCE = 956670004;
        const int DAILY_OCCURRENCE = 956670000;
        const int WEEKLY_OCCURRENCE = 956670003;
        const int MONTHLY_OCCURRENCE = 956670001;

        /// <summary>
        /// The method acts only when statuscode equals ACTIVE_STATUS and ends by setting
        /// SCHEDULED_STATUS, so another run needs an update that makes the status active again.
        /// </summary>
        const int ACTIVE_STATUS = 1;
        const int SCHEDULED_STATUS = 956670000;
        /// <summary>
        /// Alias under which the pre-entity image must be registered for ExtractBusinessEntity to
        /// find it.
        /// </summary>
        const string preImageAlias = "PreImage";

        public ActivateWorkflowRule()
        {

        }

        public void ExecuteActivateWorkflowRule(LocalPluginContext localContext)
        {
            try
            {

                localContext.Trace($"Begin Execute v2020.3 timestamp ({DateTime.Now.ToLongTimeString()})");
                // Mirrors the trace output and is saved to alvoria_debugmessage at the end of an
                // active run; it is lost when the record is not active or when the run throws.
                string debugMessage = $"Begin Execute v2020.3 timestamp ({DateTime.Now.ToLongTimeString()})\n";
                
                // get preimage 
                Entity preImageEntity = ExtractBusinessEntity(localContext);

                Entity entity = null;
                // get target
                if (localContext.PluginExecutionContext.InputParameters.Contains("Target") &&
                    (localContext.PluginExecutionContext.InputParameters["Target"] is Entity))
                {
                    entity = (Entity)localContext.PluginExecutionContext.InputParameters["Target"] as Entity;

                    // Rejecting another entity aborts the whole update.
                    if (entity.LogicalName != "alvoria_belmetix_scheduler")
                    {
                        throw new InvalidPluginExecutionException($"wrong target entity: {entity.LogicalName}");
                    }
                }

                //Input Parameters
                DateTime nextExecutionDate = (DateTime)GetAttributeByName("alvoria_nextexecutiondate", entity, preImageEntity);
                int repetitionFrequency = ((OptionSetValue)GetAttributeByName("alvoria_repetitionfrequency", entity, preImageEntity)).Value;
                // Going through ToString and Convert lets any numeric attribute type parse to an
                // int.
                int executionAmount = Convert.ToInt32(GetAttributeByName("alvoria_executionamount", entity, preImageEntity).ToString());
                int statuscode = ((OptionSetValue)GetAttributeByName("statuscode", entity, preImageEntity)).Value;
                int timezonebias = 0; //offset in minutes from utc time
                int timezonedaylightbias = 0;
                TimeZoneInfo tzone = null;
                bool isDaylightSavingTimeBefore = false;

                // Scheduling, fetching and workflow starts happen only for active records; for any
                // other status the update passes through unchanged.
                if (statuscode == ACTIVE_STATUS)
                {
                    debugMessage += $"Input Parameters: {nextExecutionDate.ToString("yyyy.MM.dd hh.mm")}, {repetitionFrequency}, {executionAmount}, {statuscode}\n";

                    // add time zone to calculate
                    try
                    {
                        // Time zone settings of the user the plugin runs as (context UserId); both
                        // bias values are in minutes.
                        Entity usersettings = localContext.OrganizationService.Retrieve("usersettings", localContext.PluginExecutionContext.UserId, new ColumnSet("timezonecode", "timezonebias", "timezonedaylightbias"));
                        localContext.Trace($"usersettings(timezonecode|timezonebias|timezonedaylightbias): {usersettings["timezonecode"]}|{usersettings["timezonebias"]}|{usersettings["timezonedaylightbias"]}\n");
                        debugMessage += $"usersettings(timezonecode|timezonebias|timezonedaylightbias): {usersettings["timezonecode"]}|{usersettings["timezonebias"]}|{usersettings["timezonedaylightbias"]}\n";
                        // Math.Abs keeps only the size of each offset, so the direction is fixed
                        // by the code: added before the interval, subtracted after it.
                        timezonebias = Math.Abs(usersettings.GetAttributeValue<int>("timezonebias"));
                        timezonedaylightbias = Math.Abs(usersettings.GetAttributeValue<int>("timezonedaylightbias"));
                        
                        QueryExpression queryTimeZoneDefinition = new QueryExpression("timezonedefinition");
                        queryTimeZoneDefinition.ColumnSet = new ColumnSet("userinterfacename", "timezonecode", "standardname"); //standardname : TimeZoneInfo[Id]
                        queryTimeZoneDefinition.Criteria = new FilterExpression();
                        // Matches the definition by the user's timezonecode to obtain its display
                        // name and Windows id.
                        queryTimeZoneDefinition.Criteria.AddCondition(new ConditionExpression("timezonecode", ConditionOperator.Equal, usersettings["timezonecode"]));

                        EntityCollection resultTimeZoneDefinition = localContext.OrganizationService.RetrieveMultiple(queryTimeZoneDefinition);
                        if (resultTimeZoneDefinition.Entities.Count > 0)
                        {
                            // Tests the raw stored bias, not the absolute value; only a zero bias
                            // leads to parsing the offset from the display name, otherwise the
                            // stored bias is kept.
                            if (usersettings.GetAttributeValue<int>("timezonebias") == 0)
                            {
                                string offsetMinutesText = "";
                                localContext.Trace($"userinterfacename: {resultTimeZoneDefinition.Entities[0].GetAttributeValue<string>("userinterfacename")}");
                                debugMessage += $"userinterfacename: {resultTimeZoneDefinition.Entities[0].GetAttributeValue<string>("userinterfacename")}\n";

                                offsetMinutesText = resultTimeZoneDefinition.Entities[0].GetAttributeValue<string>("userinterfacename").Split(' ')[0]; //Example"(GMT+01:00)Astar" --> "(GMT+01:00)"
                                offsetMinutesText = offsetMinutesText.Replace("(GMT", "").Replace(")", ""); //--> +01:00

                                // A display name starting with "(GMT)" is empty after the
                                // replacements, so the bias stays 0.
                                if (offsetMinutesText != "")
                                {
                                    if (offsetMinutesText.StartsWith("+"))
                                    {
                                        // "+01:00" gives 1 * 60 + 0 = 60 minutes; Convert.ToInt32
                                        // accepts the leading plus sign.
                                        timezonebias = Convert.ToInt32(offsetMinutesText.Split(':')[0]) * 60 + Convert.ToInt32(offsetMinutesText.Split(':')[1]);
                                    }
                                    else
                                    {
                                        // The hour part already carries the sign and the minutes are subtracted,
                                        // so "-05:30" gives -5 * 60 - 30 = -330 minutes rather than -270.
                                        timezonebias = Convert.ToInt32(offsetMinutesText.Split(':')[0]) * 60 - Convert.ToInt32(offsetMinutesText.Split(':')[1]);
                                    }
                                }
                            }

                            try
                            {
                                // An unknown id makes FindSystemTimeZoneById throw; the error is
                                // traced and rethrown.
                                tzone = TimeZoneInfo.FindSystemTimeZoneById(resultTimeZoneDefinition.Entities[0].GetAttributeValue<string>("standardname")); //(windows time zone ID)
                                // Daylight-saving state is taken at the date before the interval
                                // is added and compared with the new date further down.
                                isDaylightSavingTimeBefore = tzone.IsDaylightSavingTime(nextExecutionDate);

                                // Example: bias 60 and daylight bias 60 with the date in summer
                                // time give 120 minutes.
                                if (isDaylightSavingTimeBefore) {   //convert standard timezone to daylight timezone
                                    timezonebias += timezonedaylightbias;
                                }

                                localContext.Trace($"offsetMinutes:{timezonebias} | IsDaylightSavingTime:{tzone.IsDaylightSavingTime(nextExecutionDate).ToString()}\n");
                                debugMessage += $"offsetMinutes:{timezonebias} | IsDaylightSavingTime:{tzone.IsDaylightSavingTime(nextExecutionDate).ToString()}\n";
                            }
                            catch (Exception ex)
                            {
                                localContext.Trace("error from TimeZoneInfo: " + ex.ToString());
                                debugMessage += "error from TimeZoneInfo: " + ex.ToString();
                                throw ex;
                            }
                        }
                        else
                        {
                            // The bias read from user settings still shifts the date even without
                            // a definition.
                            localContext.Trace("no timezonedefinition found");
                            debugMessage += "no timezonedefinition found";
                        }

                        // Moves the stored date into the user's local time so that the day, week
                        // and month arithmetic below works on local calendar boundaries; the shift
                        // is reversed after the interval is added.
                        nextExecutionDate = nextExecutionDate.AddMinutes(timezonebias);
                    }
                    catch (Exception timezonex)
                    {
                        localContext.Trace("error in add time from timezone: " + timezonex.Message);
                        debugMessage += "error in add time from timezone: " + timezonex.Message + "\n";
                        // Rethrown to the outer handler, which wraps it, so the scheduler update
                        // is aborted.
                        throw timezonex;
                    }

                    //write next Execution date
                    localContext.Trace($"Begin calculate next Execution Date. timestamp ({DateTime.Now.ToLongTimeString()})");
                    debugMessage += $"Begin calculate next Execution Date from: {nextExecutionDate.ToString("yyyy.MM.dd hh.mm")}\n";

                    // Interval is added in local time; for example, weekly with amount 2 adds 14
                    // days.
                    switch (repetitionFrequency)
                    {
                        // Monthly("956670001") => executionAmount * months
                        case MONTHLY_OCCURRENCE:
                            // AddMonths clamps to the last valid day, so 31 January plus one month
                            // gives the end of February.
                            nextExecutionDate = nextExecutionDate.AddMonths(executionAmount);
                            break;

                        // Daily("956670000") => executionAmount * days
                        case DAILY_OCCURRENCE:
                            nextExecutionDate = nextExecutionDate.AddDays(executionAmount);
                            break;

                        // Weekly("956670003") => executionAmount * 7 * days
                        case WEEKLY_OCCURRENCE:
                            nextExecutionDate = nextExecutionDate.AddDays(executionAmount * 7);
                            break;

                        // Hourly("956670004") => executionAmount * hours
                        case HOURLY_OCCURRENCE:
                            nextExecutionDate = nextExecutionDate.AddHours(executionAmount);
                            break;
                    }

                    debugMessage += "next execution date: " + nextExecutionDate.ToString("yyyy.MM.dd hh.mm") + "\n";

                    // Only when a bias was applied: if the interval crossed a daylight-saving
                    // boundary, the bias is changed to match the new date, keeping the local clock
                    // time. Example: 10:00 UTC plus 120 is 12:00 local; a month later in winter
                    // 120 - 60 = 60 is subtracted, giving 11:00 UTC.
                    if (timezonebias != 0) {
                        if (isDaylightSavingTimeBefore && !tzone.IsDaylightSavingTime(nextExecutionDate)) { //changed from daylighttime to standardtime
                            timezonebias -= timezonedaylightbias;
                        } else if (!isDaylightSavingTimeBefore && tzone.IsDaylightSavingTime(nextExecutionDate)) { //changed from standardtime to daylighttime
                            timezonebias += timezonedaylightbias;
                        }
                        localContext.Trace($"offsetMinutes:{timezonebias} | IsDaylightSavingTime:{tzone.IsDaylightSavingTime(nextExecutionDate).ToString()}\n");
                        debugMessage += $"offsetMinutes:{timezonebias} | IsDaylightSavingTime:{tzone.IsDaylightSavingTime(nextExecutionDate).ToString()}\n";

                        nextExecutionDate = nextExecutionDate.AddMinutes(-timezonebias); //nextExecutionDate convert to utc
                    }


                    debugMessage += $"next execution date (utc): {nextExecutionDate.ToString("yyyy.MM.dd hh.mm")}\n";

                    // Writing into the Target at pre-operation stage 20 makes the value part of
                    // the update being saved.
                    entity.Attributes["alvoria_nextexecutiondate"] = nextExecutionDate;

                    localContext.Trace($"End calculate next Execution Date. timestamp ({DateTime.Now.ToLongTimeString()})");
                    debugMessage += "End calculate next Execution Date\n";

                    try
                    {
                        localContext.Trace($"Begin execute Fetch and Workflows. timestamp ({DateTime.Now.ToLongTimeString()})");
                        debugMessage += "Begin execute Fetch and Workflows\n";

                        // Cleared on each run and set again only by the error handler below.
                        entity["alvoria_message"] = "";

                        // Default page size when the query sets no count of its own.
                        short batchSize = 1000;
                        // Convert.ToInt16 turns a missing (null) page number into 0, which is then
                        // treated as page 1.
                        int pageNumber = Convert.ToInt16(GetAttributeByName("alvoria_pagenumber", entity, preImageEntity));
                        if (pageNumber == 0)
                        {
                            pageNumber = 1;
                        }
                        // The cookie stays null, so paging relies on the page number alone.
                        string xmlPagingCookie = null;

                        string fetch = (string)GetAttributeByName("alvoria_fetch", entity, preImageEntity);
                        string previousFetch = (string)GetAttributeByName("alvoria_fetch2", entity, preImageEntity);

                        // When the query differs from the copy saved by the last run, paging
                        // restarts at page 1; the current query is then saved as the new copy.
                        if (fetch != previousFetch)
                        {
                            pageNumber = 1;
                        }
                        entity.Attributes["alvoria_fetch2"] = fetch;

                        XmlDocument xmlDoc = new XmlDocument();

                        localContext.Trace("XmlDocument.LoadXml\n");
                        debugMessage += "XmlDocument.LoadXml\n";

                        // Invalid XML throws here and is handled by the catch below.
                        xmlDoc.LoadXml(fetch);

                        XmlNodeList entities = xmlDoc.GetElementsByTagName("entity");
                        // Only a query with exactly one element named "entity" is run; link-entity
                        // elements have a different tag and don't count. Otherwise nothing is
                        // fetched and no page number is written.
                        if (entities.Count == 1)
                        {

                            string target_EntityName = entities.Item(0).Attributes["name"].Value;
                            localContext.Trace($"CreateXml + target_EntityName({target_EntityName})");
                            debugMessage += $"CreateXml + target_EntityName({target_EntityName})\n";

                            //TopCount and count not supported caching
                            string fetchXml = "";

                            // A top of at most 1000 runs the query as written, without paging; a
                            // larger top, or none, takes the paged branch.
                            if (xmlDoc.GetElementsByTagName("fetch").Item(0).Attributes["top"] != null && Int16.Parse(xmlDoc.GetElementsByTagName("fetch").Item(0).Attributes["top"].Value) <= 1000)
                            {
                                fetchXml = fetch; //top not supported for caching
                            }
                            else
                            {
                                if (xmlDoc.GetElementsByTagName("fetch").Item(0).Attributes["count"] != null && Int16.Parse(xmlDoc.GetElementsByTagName("fetch").Item(0).Attributes["count"].Value) <= 1000)
                                {
                                    // For example, count="250" gives pages of 250 rows;
                                    // Helper.CreateXml then replaces the existing count attribute.
                                    batchSize = Int16.Parse(xmlDoc.GetElementsByTagName("fetch").Item(0).Attributes["count"].Value);
                                }
                                fetchXml = Helper.CreateXml(fetch, xmlPagingCookie, pageNumber, batchSize);
                            }

                            RetrieveMultipleRequest fetchRequest = new RetrieveMultipleRequest
                            {
                                Query = new FetchExpression(fetchXml)
                            };

                            localContext.Trace($"execute fetch timestamp ({DateTime.Now.ToLongTimeString()})ms{DateTime.Now.Millisecond}");
                            // Each scheduler run retrieves a single page.
                            EntityCollection fetchResults = ((RetrieveMultipleResponse)localContext.OrganizationService.Execute(fetchRequest)).EntityCollection;
                            localContext.Trace($"fetch results: {fetchResults.Entities.Count} timestamp ({DateTime.Now.ToLongTimeString()})ms{DateTime.Now.Millisecond}");
                            debugMessage += $"fetch results: {fetchResults.Entities.Count}\n";

                            // Workflows start only if the pre-image holds a workflow reference,
                            // though the id itself is read Target-first.
                            if (preImageEntity.Contains("alvoria_workflowid"))
                            {
                                Guid workflowId = ((EntityReference)GetAttributeByName("alvoria_workflowid", entity, preImageEntity)).Id;

                                localContext.Trace($"workflowId: {workflowId} timestamp ({DateTime.Now.ToLongTimeString()})");
                                debugMessage += $"workflowId: {workflowId}\n";

                                int responseCounter = 0;
                                bool debugLog = true;

                                // More than 20 records switch off the per-request timing lines in
                                // both the trace and the debug log.
                                if (fetchResults.Entities.Count > 20)
                                {
                                    debugLog = false;
                                }

                                foreach (Entity fetchResult in fetchResults.Entities)
                                {
                                    string jobId = "";

                                    // The record id column is "<entity name>id", otherwise
                                    // "activityid"; a record with neither is skipped and noted in
                                    // the log.
                                    if (fetchResult.Contains(target_EntityName + "id"))
                                    {
                                        jobId = target_EntityName + "id";
                                    }
                                    else if (fetchResult.Contains("activityid"))
                                    {
                                        jobId = "activityid";
                                    }

                                    if (jobId != "")
                                    {
                                        ExecuteWorkflowRequest workflowRequest = new ExecuteWorkflowRequest
                                        {
                                            WorkflowId = workflowId,
                                            EntityId = (Guid)fetchResult.Attributes[jobId]
                                        };
                                        if (debugLog)
                                        {
                                            localContext.Trace($"execute ExecuteWorkflowRequest timestamp ({DateTime.Now.ToLongTimeString()})ms{DateTime.Now.Millisecond}");
                                            debugMessage += $"execute ExecuteWorkflowRequest timestamp ({DateTime.Now.ToLongTimeString()})ms{DateTime.Now.Millisecond}\n";
                                        }

                                        // One request per record; any failure ends the loop and
                                        // aborts the update through the catch below.
                                        ExecuteWorkflowResponse workflowResponse = (ExecuteWorkflowResponse)localContext.OrganizationService.Execute(workflowRequest);

                                        if (debugLog)
                                        {
                                            localContext.Trace($"response ExecuteWorkflowRequest timestamp ({DateTime.Now.ToLongTimeString()})ms{DateTime.Now.Millisecond}");
                                            debugMessage += $"response ExecuteWorkflowRequest timestamp ({DateTime.Now.ToLongTimeString()})ms{DateTime.Now.Millisecond}\n";
                                        }

                                        if (workflowResponse.Results.Count > 0)
                                        {
                                            // The sum is used only for the log line after the
                                            // loop.
                                            responseCounter += workflowResponse.Results.Count;
                                        }
                                    }
                                    else
                                    {
                                        localContext.Trace("no id attribute in fetchxml found");
                                        debugMessage += "no id attribute in fetchxml found\n";
                                    }
                                }

                                localContext.Trace($"response count: {responseCounter} timestamp ({DateTime.Now.ToLongTimeString()})");
                                debugMessage += $"response count: {responseCounter}\n";
                            }

                            // The next run continues with the following page, and after the last
                            // page it starts again at 1. With 2500 matching rows and a batch of
                            // 1000, three runs cover them and the fourth starts over.
                            if (fetchResults.MoreRecords)
                            {
                                pageNumber += 1; //attribute for next fetch
                                entity.Attributes["alvoria_pagenumber"] = pageNumber;
                            }
                            else
                            {
                                pageNumber = 1; //attribute for next fetch
                                entity.Attributes["alvoria_pagenumber"] = pageNumber;
                            }
                        }
                        localContext.Trace($"End execute Fetch and Workflows. timestamp ({DateTime.Now.ToLongTimeString()})");
                        debugMessage += "End execute Fetch and Workflows\n";
                    }
                    catch (Exception elfex)
                    {
                        localContext.Trace($"ERROR execute fetch and workflows: {elfex.Message}");
                        debugMessage += $"ERROR execute fetch and workflows\n";
                        // The error details are written to the record's message field before the
                        // exception is rethrown.
                        entity.Attributes["alvoria_message"] = $"ERROR execute fetch and workflows\n{DateTime.Now}\nMessage: {elfex.Message}\nScource: {elfex.Source}\nInner Exception: {elfex.InnerException}\nStack Trace: {elfex.StackTrace}";

                        throw elfex;
                    }

                    localContext.Trace($"Beguin update Scheduler timestamp ({DateTime.Now.ToLongTimeString()})");
                    debugMessage += $"Update Scheduler";

                    entity.Attributes["alvoria_debugmessage"] = debugMessage;
                    // Switching to scheduled makes later updates skip the run until the status is
                    // active again.
                    entity.Attributes["statuscode"] = new OptionSetValue(SCHEDULED_STATUS);

                    localContext.Trace($"End update Scheduler timestamp ({DateTime.Now.ToLongTimeString()})");
                }

                localContext.Trace("End Execute");
            }
            catch (SoapException exc)
            {
                // SOAP faults and all other exceptions are wrapped with distinct messages.
                throw new InvalidPluginExecutionException("ALVORIA.LormeLix.Plugin soap exception", exc);
            }
            catch (Exception exc)
            {
                throw new InvalidPluginExecutionException("ALVORIA.LormeLix.Plugin exception", exc);
            }
        }

        /// <summary>
        /// Returns the image registered as "PreImage", or null when the context holds none.
        /// </summary>
        private Entity ExtractBusinessEntity(LocalPluginContext localContext)
        {
            // Validate the context
            if (localContext == null)
            {
                throw new InvalidPluginExecutionException("ALVORIA.LormeLix.Plugin failed", new ArgumentNullException("localContext"));
            }

            IPluginExecutionContext context = localContext.PluginExecutionContext;

            // Verify that both 'PreEntityImages' collection has an entity object keyed by a 'PreImage' string value.
            return (context.PreEntityImages != null && context.PreEntityImages.Contains(preImageAlias))
                ? context.PreEntityImages[preImageAlias] : null;
        }

        /// <summary>
        /// Get attribute from entity/preimage
        /// </summary>
        private object GetAttributeByName(string logicalname, Entity target, Entity preimage)
        {
            // The Target is checked first because an Update Target carries only the changed
            // attributes; unchanged values come from the pre-image. Returns null when the name is
            // found in neither.
            if (target.Contains(logicalname))
            {
                return target[logicalname];
            }
            else if (preimage.Contains(logicalname))
            {
                return preimage[logicalname];
            }
            return null;
        }
    }
}

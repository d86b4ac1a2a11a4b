/*
 * Builds a URL path for a record type from document location records in the connected CRM.
 * GetEntityUrl picks the first gsa_sharepointdocumentlocation record that matches the type and has
 * a null parent site name, then hands its Id to GetUrl. GetUrl climbs parentsiteorlocation
 * references: a parent of the same entity recurses into GetUrl, and any other parent switches to
 * GetUrlForLocation, which climbs sharepointdocumentlocation records. Each level trims trailing
 * slashes from the parent's path and appends '/' plus its own relativeurl. All three methods trace
 * through a debugger created only when Debugger.DebuggingIsActive, and they rethrow exceptions
 * after logging them.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;

namespace NORVIRA
{
    public class IntegratedSharePoint
    {
        [MethodName("GetEntityUrl")]
        public static string GetEntityUrl(ICrmCommunication _connection, string regardingObjectType)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                // The debugger stays null when debugging is off, and every later trace call checks
                // both the flag and this reference. The name is the type name plus the token after
                // the first space of the method signature, which begins with the method name, e.g.
                // NORVIRA.IntegratedSharePoint.GetEntityUrl( followed by the first parameter type
                // and a comma.
                debugger = Debugger.UserDebugger.StartMemberDebugging(typeof(NORVIRA.IntegratedSharePoint).ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().ToString().Split(' ')[1], null);
            }
            // Filled only while debugging and handed to StopMemberDebugging in the finally block,
            // so the trace reports the URL even though the return happens inside try.
            string message = string.Empty;
            string url = null;
            try
            {
                EntityCollection result = null;

                {
                    // The query asks only for relativeurl, but only the Id of the first match is
                    // used afterwards; GetUrl retrieves the full record again.
                    var qe = new QueryExpression();
                    qe.EntityName = "gsa_sharepointdocumentlocation";
                    qe.ColumnSet = new ColumnSet("relativeurl");
                    // Matches records whose parentsiteornullname is null, whose
                    // regardingobjectypecode equals the passed type and whose locationtypecode is
                    // 0; the attribute names are used exactly as spelled here.
                    qe.Criteria.AddCondition("parentsiteornullname", ConditionOperator.Null);
                    qe.Criteria.AddCondition("regardingobjectypecode", ConditionOperator.Equal, regardingObjectType);
                    qe.Criteria.AddCondition("locationtypecode", ConditionOperator.Equal, 0);

                    // No sort order is set, so when several records match, which one comes first
                    // depends on the order the service returns them.
                    result = _connection.RetrieveMultiple(qe);

                    if (result != null && result.Entities != null && (result.Entities).Count > 0)
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("EntityCollection[0]Id: " + result.Entities[0].Id);
                        }

                        // Exceptions from GetUrl, such as its ArgumentException for a record with
                        // neither relativeurl nor parent, pass through the catch below and reach
                        // the caller.
                        url = GetUrl(_connection, result.Entities[0].Id);
                    }
                    else
                    {
                        // With no match url stays null, so the method returns null rather than
                        // throwing.
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("EntityCollection: returns null");
                        }
                    }

                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        if (url != null)
                        {
                            message = "URL: " + url.ToString();
                        }
                        else
                        {
                            message = "URL: null";
                        }

                    }

                    return url;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and each nested InnerException in turn, keeps it as
                // LastException, then rethrows the same exception object.
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    for (var iex = ex.InnerException; iex != null; iex = iex.InnerException)
                    {
                        debugger.InnerError(iex);
                    }
                    debugger.LastException = ex;
                }
                throw ex;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging(message);
                }
            }
        }

        /// <summary>
        /// Recursive: returns relativeurl when there is no parent, otherwise builds the path from the parent;
        /// throws ArgumentException when neither field is present.
        /// </summary>
        private static string GetUrl(ICrmCommunication _connection, Guid _id)
        {
            // Same tracing pattern as GetEntityUrl, except that the finally block stops tracing
            // without a message.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging(typeof(NORVIRA.IntegratedSharePoint).ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().ToString().Split(' ')[1], null);
            }
            try
            {
                EntityReference entityreference = null;

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("_id " + _id);
                }
                // Reads every column, so the Contains checks below choose the branch by which
                // attributes the returned record actually carries.
                Entity result = _connection.Retrieve("gsa_sharepointdocumentlocation", _id, new ColumnSet(true));

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("Retrieve SharePoint Document Location");
                }

                // A null result and a record with neither relativeurl nor parentsiteorlocation
                // both end in the same ArgumentException, with the id in its message.
                if (result != null)
                {
                    // A record that has relativeurl and no parent returns it alone; a record with a
                    // parent goes to the parent branch below.
                    if ((result).Contains("relativeurl") && !result.Contains("parentsiteorlocation"))
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("parentsiteorlocation " + (result)["relativeurl"]);
                        }

                        return ((result)["relativeurl"]).ToString();
                    }
                    else if (result.Contains("parentsiteorlocation"))
                    {
                        EntityReference reference = (EntityReference)((result)["parentsiteorlocation"]);

                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("EntityReference Name" + reference.LogicalName + " Id:" + reference.Id);
                        }

                        entityreference = (EntityReference)((result)["parentsiteorlocation"]);

                        string uri = null;
                        // The parent's logical name picks the walk. Another
                        // gsa_sharepointdocumentlocation repeats this method one level up, and any
                        // other entity is looked up by Id as a sharepointdocumentlocation in
                        // GetUrlForLocation. The recursion ends only at a record with relativeurl
                        // and no parent, or at an exception.
                        if (entityreference.LogicalName == "gsa_sharepointdocumentlocation")  // Site
                        {
                            if (Debugger.DebuggingIsActive && debugger != null)
                            {
                                debugger.Information("Site");
                            }

                            // Example: parent path "root/a/" is trimmed to "root/a" and joined
                            // with relativeurl "b" to give "root/a/b". This branch reads
                            // relativeurl with no Contains check, so the record is expected to
                            // carry it.
                            uri = GetUrl(_connection, ((EntityReference)((result)["parentsiteorlocation"])).Id).TrimEnd('/') + "/" + (result)["relativeurl"].ToString();
                        }
                        else
                        {
                            uri = GetUrlForLocation(_connection, ((EntityReference)((result)["parentsiteorlocation"])).Id).TrimEnd('/') + "/" + (result)["relativeurl"].ToString();
                        }

                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("Document Location URI: " + uri);
                        }
                        return uri;
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("URI  null");
                        }
                        throw new ArgumentException("対象のドキュメントの場所の" + _id + "レコードが存在しません");
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Entity  null");
                    }

                    throw new ArgumentException("対象のドキュメントの場所の" + _id + "レコードが存在しません");
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    for (var iex = ex.InnerException; iex != null; iex = iex.InnerException)
                    {
                        debugger.InnerError(iex);
                    }
                    debugger.LastException = ex;
                }
                // Bare throw rethrows with the original stack trace after the logging above.
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        private static string GetUrlForLocation(ICrmCommunication _connection, Guid _id)
        {
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging(typeof(NORVIRA.IntegratedSharePoint).ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().ToString().Split(' ')[1], null);
            }
            try
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("_id " + _id);
                }

                // Reads sharepointdocumentlocation records, not the gsa_ entity that GetUrl uses;
                // the Id always comes from a parentsiteorlocation reference.
                Entity result = _connection.Retrieve("sharepointdocumentlocation", _id, new ColumnSet(true));

                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Information("Retrieve SharePoint Document Location(Folder)");
                }

                if (result != null)
                {
                    // The walk goes up only through sharepointdocumentlocation parents; a location
                    // under a site (the root of the chain) returns its own relativeurl.
                    if ((result).Contains("relativeurl") && !(result.Contains("parentsiteorlocation") && ((EntityReference)((result)["parentsiteorlocation"])).LogicalName == "sharepointdocumentlocation"))
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("relativeurl: " + (result)["relativeurl"]);
                        }

                        return ((result)["relativeurl"]).ToString();
                    }
                    else if (result.Contains("parentsiteorlocation"))
                    {
                        // Reached when a parent exists and either the parent is a
                        // sharepointdocumentlocation or relativeurl is missing. In the second
                        // case, a parent of any other entity is still looked up here by its Id as
                        // a sharepointdocumentlocation.
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("RelativeURL: " + ((EntityReference)((result)["parentsiteorlocation"])).Id);
                        }

                        // The own relative segment is appended only when it is present.
                        string uri = GetUrlForLocation(_connection, ((EntityReference)((result)["parentsiteorlocation"])).Id).TrimEnd('/') + (result.Contains("relativeurl") ? "/" + (result)["relativeurl"].ToString() : string.Empty);

                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("relativeURI  " + uri);
                        }

                        return uri;
                    }
                    else
                    {
                        if (Debugger.DebuggingIsActive && debugger != null)
                        {
                            debugger.Information("relativeurl  return null.");
                        }

                        // With neither relativeurl nor a parent no path can be built, so this
                        // throws ArgumentException with the id, which the catch below logs and
                        // rethrows.
                        throw new ArgumentException("対象のドキュメントの場所の" + _id + "レコードが存在しません");
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive && debugger != null)
                    {
                        debugger.Information("Entity  null");
                    }

                    throw new ArgumentException("対象のドキュメントの場所の" + _id + "レコードが存在しません");
                }
            }
            catch (Exception ex)
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.Error(ex);
                    for (var iex = ex.InnerException; iex != null; iex = iex.InnerException)
                    {
                        debugger.InnerError(iex);
                    }
                    debugger.LastException = ex;
                }
                throw;
            }
            finally
            {
                if (Debugger.DebuggingIsActive && debugger != null)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }
    }
}

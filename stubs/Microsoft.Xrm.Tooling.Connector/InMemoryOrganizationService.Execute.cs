// Stand-in, not the real library (the CRM tooling connector is not served on NuGet): the requests the
// in-memory organization service answers through Execute. A request it does not know is refused with a
// fault, as a server refuses an unknown message.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Query;

namespace Microsoft.Xrm.Tooling.Connector
{
    public sealed partial class InMemoryOrganizationService
    {
        public OrganizationResponse Execute(OrganizationRequest request)
        {
            lock (Sync)
            {
                Data.Refresh();
                var response = Dispatch(request);
                response.ResponseName = request.RequestName;
                return response;
            }
        }

        private OrganizationResponse Dispatch(OrganizationRequest request)
        {
            var p = request.Parameters;
            switch (request.RequestName)
            {
                case "WhoAmI":
                    var user = Find("systemuser", UserId);
                    return Response(new WhoAmIResponse(), "UserId", UserId,
                        "BusinessUnitId", user.GetAttributeValue<EntityReference>("businessunitid")?.Id ?? RootBusinessUnit.Id,
                        "OrganizationId", Organization.Id);
                case "RetrieveVersion":
                    return Response(new RetrieveVersionResponse(), "Version", Data.Version);
                case "Create":
                    return Response(new CreateResponse(), "id", Create(Arg<Entity>(p, "Target")));
                case "Retrieve":
                    var target = Arg<EntityReference>(p, "Target");
                    return Response(new RetrieveResponse(), "Entity", Retrieve(target.LogicalName, target.Id, Arg(p, "ColumnSet", new ColumnSet())));
                case "Update":
                    Update(Arg<Entity>(p, "Target"));
                    return new UpdateResponse();
                case "Delete":
                    var deleted = Arg<EntityReference>(p, "Target");
                    Delete(deleted.LogicalName, deleted.Id);
                    return new DeleteResponse();
                case "RetrieveMultiple":
                    return Response(new RetrieveMultipleResponse(), "EntityCollection", RetrieveMultiple(Arg<QueryBase>(p, "Query")));
                case "ExecuteFetch":
                    var fetched = new QueryEngine(this).RunFetch(Arg<string>(p, "FetchXml"));
                    return Response(new ExecuteFetchResponse(), "FetchXmlResult", FetchXml.ResultSet(fetched, ObjectTypeCode));
                case "FetchXmlToQueryExpression":
                    return Response(new FetchXmlToQueryExpressionResponse(), "Query", FetchXml.Parse(Arg<string>(p, "FetchXml")).Query);
                case "QueryExpressionToFetchXml":
                    var given = Arg<QueryBase>(p, "Query");
                var query = given as QueryExpression ?? (given is QueryByAttribute byAttribute ? QueryEngine.FromQueryByAttribute(byAttribute) : null);
                    if (query == null) throw Fault(unchecked((int)0x80040203), "QueryExpressionToFetchXml needs a QueryExpression or QueryByAttribute.");
                    return Response(new QueryExpressionToFetchXmlResponse(), "FetchXml", FetchXml.FromQuery(query));
                case "ExecuteWorkflow":
                    return Response(new ExecuteWorkflowResponse(), "Id", StartWorkflow(Arg<Guid>(p, "WorkflowId"), Arg<Guid>(p, "EntityId")));
                case "BulkDelete":
                    return Response(new BulkDeleteResponse(), "JobId", BulkDelete(Arg<QueryExpression[]>(p, "QuerySet"), Arg<string>(p, "JobName")));
                case "ExecuteMultiple":
                    return ExecuteMultiple(Arg<OrganizationRequestCollection>(p, "Requests"), Arg<ExecuteMultipleSettings>(p, "Settings", null));
                case "ExecuteTransaction":
                    return ExecuteTransaction(Arg<OrganizationRequestCollection>(p, "Requests"), Arg(p, "ReturnResponses", false));
                case "RetrieveEntity":
                    return Response(new RetrieveEntityResponse(), "EntityMetadata", EntityMetadataFor(Arg(p, "LogicalName", (string)null) ?? EntityNamed(Arg<Guid>(p, "MetadataId")), Arg(p, "EntityFilters", EntityFilters.Entity)));
                case "RetrieveAllEntities":
                    return Response(new RetrieveAllEntitiesResponse(), "EntityMetadata",
                        Data.EntityNames.Select(n => EntityMetadataFor(n, Arg(p, "EntityFilters", EntityFilters.Entity))).ToArray());
                case "RetrieveAttribute":
                    return Response(new RetrieveAttributeResponse(), "AttributeMetadata", AttributeMetadataFor(Arg<string>(p, "EntityLogicalName"), Arg<string>(p, "LogicalName")));
                case "RetrieveMetadataChanges":
                    return RetrieveMetadataChanges(Arg<Microsoft.Xrm.Sdk.Metadata.Query.EntityQueryExpression>(p, "Query", null));
                case "RetrieveTimestamp":
                    return Response(new RetrieveTimestampResponse(), "Timestamp", MetadataTimestamp());
                case "RetrieveUserPrivileges":
                    return Response(new RetrieveUserPrivilegesResponse(), "RolePrivileges", UserPrivileges(Arg<Guid>(p, "UserId")));
                case "AddPrivilegesRole":
                    AddPrivileges(Arg<Guid>(p, "RoleId"), Arg<RolePrivilege[]>(p, "Privileges"));
                    return new AddPrivilegesRoleResponse();
                case "RemovePrivilegeRole":
                    RemovePrivilege(Arg<Guid>(p, "RoleId"), Arg<Guid>(p, "PrivilegeId"));
                    return new RemovePrivilegeRoleResponse();
                case "ExecuteAsync":
                    return Response(new ExecuteAsyncResponse(), "AsyncJobId", ExecuteAsync(Arg<OrganizationRequest>(p, "Request")));
                case "ImportSolution":
                    ImportSolution(Arg<byte[]>(p, "CustomizationFile"), Arg(p, "ImportJobId", Guid.Empty));
                    return new ImportSolutionResponse();
                case "ExportSolution":
                    return Response(new ExportSolutionResponse(), "ExportSolutionFile", ExportSolution(Arg<string>(p, "SolutionName"), Arg(p, "Managed", false)));
                case "AddSolutionComponent":
                    return Response(new AddSolutionComponentResponse(), "id", AddSolutionComponent(Arg<Guid>(p, "ComponentId"), Arg<int>(p, "ComponentType"), Arg<string>(p, "SolutionUniqueName")));
                case "PublishAllXml":
                    return new PublishAllXmlResponse();
                case "RetrieveAvailableLanguages":
                    return Response(new RetrieveAvailableLanguagesResponse(), "LocaleIds", AvailableLanguages());
                case "RetrieveLicenseInfo":
                    return LicenseInfo(Arg(p, "AccessMode", 0));
                case "RetrieveUserSettingsSystemUser":
                    return Response(new RetrieveUserSettingsSystemUserResponse(), "Entity", UserSettings(Arg<Guid>(p, "EntityId"), Arg(p, "ColumnSet", new ColumnSet())));
                case "RetrievePrincipalAccess":
                    return Response(new RetrievePrincipalAccessResponse(), "AccessRights", PrincipalAccess(Arg<EntityReference>(p, "Target"), Arg<EntityReference>(p, "Principal")));
                case "RetrieveRelationship":
                    return Response(new RetrieveRelationshipResponse(), "RelationshipMetadata", Relationship(Arg<string>(p, "Name")));
            }
            throw Fault(unchecked((int)0x80040202), "The request " + request.RequestName + " is not supported by the in-memory organization service.");
        }

        /// <summary>A parameter the request must carry; a missing one is refused as the server does.</summary>
        private static T Arg<T>(ParameterCollection parameters, string name)
        {
            if (!parameters.Contains(name) || parameters[name] == null)
                throw Fault(unchecked((int)0x80040203), "Required field '" + name + "' is missing.");
            return (T)parameters[name];
        }

        private static T Arg<T>(ParameterCollection parameters, string name, T fallback)
        {
            return parameters.Contains(name) && parameters[name] != null ? (T)parameters[name] : fallback;
        }

        private static T Response<T>(T response, params object[] results) where T : OrganizationResponse
        {
            for (int i = 0; i < results.Length; i += 2)
                response.Results[(string)results[i]] = results[i + 1];
            return response;
        }

        #region Asynchronous operations

        /// <summary>Records the start of a workflow on a record as an asyncoperation row.</summary>
        private Guid StartWorkflow(Guid workflowId, Guid entityId)
        {
            var workflow = Find("workflow", workflowId);
            var record = Data.Tables.Values.SelectMany(t => t.Values).FirstOrDefault(r => r.Id == entityId && r.LogicalName != "asyncoperation");
            if (record == null)
                throw Fault(unchecked((int)0x80040217), string.Format("No record with Id = {0} exists.", entityId));
            var operation = new Entity("asyncoperation");
            operation["name"] = workflow.GetAttributeValue<string>("name");
            operation["operationtype"] = new OptionSetValue(10);
            operation["workflowactivationid"] = workflow.ToEntityReference();
            operation["regardingobjectid"] = record.ToEntityReference();
            operation["statecode"] = new OptionSetValue(0);
            operation["statuscode"] = new OptionSetValue(0);
            operation["ownerid"] = new EntityReference("systemuser", UserId);
            return Create(operation);
        }

        /// <summary>Deletes every record the queries find and records the job as a completed asyncoperation and bulkdeleteoperation.</summary>
        private Guid BulkDelete(QueryExpression[] querySet, string jobName)
        {
            int deleted = 0;
            foreach (var query in querySet ?? new QueryExpression[0])
            {
                foreach (var row in new QueryEngine(this).Select(query))
                {
                    Data.Rows(query.EntityName).Remove(row.Main.Id);
                    deleted++;
                }
            }
            var operation = new Entity("asyncoperation");
            operation["name"] = jobName;
            operation["operationtype"] = new OptionSetValue(13);
            operation["statecode"] = new OptionSetValue(3);
            operation["statuscode"] = new OptionSetValue(30);
            operation["friendlymessage"] = deleted + " records deleted";
            operation["ownerid"] = new EntityReference("systemuser", UserId);
            Guid jobId = Create(operation);
            // The job's own bulkdeleteoperation row beside it, with its counts.
            var bulk = new Entity("bulkdeleteoperation");
            bulk["name"] = jobName;
            bulk["asyncoperationid"] = new EntityReference("asyncoperation", jobId);
            bulk["statecode"] = new OptionSetValue(3);
            bulk["statuscode"] = new OptionSetValue(30);
            bulk["successcount"] = deleted;
            bulk["failurecount"] = 0;
            Create(bulk);
            return jobId;
        }

        #endregion

        #region Batches

        private OrganizationResponse ExecuteMultiple(OrganizationRequestCollection requests, ExecuteMultipleSettings settings)
        {
            var items = new ExecuteMultipleResponseItemCollection();
            bool faulted = false;
            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    var response = Execute(requests[i]);
                    if (settings != null && settings.ReturnResponses)
                        items.Add(new ExecuteMultipleResponseItem { RequestIndex = i, Response = response });
                }
                catch (System.ServiceModel.FaultException<OrganizationServiceFault> fault)
                {
                    faulted = true;
                    items.Add(new ExecuteMultipleResponseItem { RequestIndex = i, Fault = fault.Detail });
                    if (settings == null || !settings.ContinueOnError) break;
                }
            }
            return Response(new ExecuteMultipleResponse(), "IsFaulted", faulted, "Responses", items);
        }

        /// <summary>Runs the requests as one unit: when one fails, the store goes back to where it was.</summary>
        private OrganizationResponse ExecuteTransaction(OrganizationRequestCollection requests, bool returnResponses)
        {
            var before = Data.Tables.ToDictionary(t => t.Key, t => t.Value.Values.Select(Clone).ToList(), StringComparer.OrdinalIgnoreCase);
            var responses = new OrganizationResponseCollection();
            for (int i = 0; i < requests.Count; i++)
            {
                try
                {
                    var response = Execute(requests[i]);
                    if (returnResponses) responses.Add(response);
                }
                catch (System.ServiceModel.FaultException<OrganizationServiceFault> fault)
                {
                    Data.Tables.Clear();
                    foreach (var table in before)
                        Data.Tables[table.Key] = table.Value.ToDictionary(e => e.Id);
                    Data.Save();
                    var detail = fault.Detail;
                    detail.ErrorDetails["FaultedRequestIndex"] = i;
                    throw new System.ServiceModel.FaultException<OrganizationServiceFault>(detail, fault.Reason);
                }
            }
            return Response(new ExecuteTransactionResponse(), "Responses", responses);
        }

        #endregion

        #region Roles and privileges

        /// <summary>Privileges of the user's roles (systemuserroles rows joined to roleprivileges rows).</summary>
        private RolePrivilege[] UserPrivileges(Guid userId)
        {
            Find("systemuser", userId);
            var roles = Data.Rows("systemuserroles").Values.Where(r => r.GetAttributeValue<Guid>("systemuserid") == userId).Select(r => r.GetAttributeValue<Guid>("roleid")).ToList();
            return Data.Rows("roleprivileges").Values.Where(r => roles.Contains(r.GetAttributeValue<Guid>("roleid")))
                .GroupBy(r => r.GetAttributeValue<Guid>("privilegeid"))
                .Select(g => new RolePrivilege(Depth(g.Max(r => r.GetAttributeValue<int>("privilegedepthmask"))), g.Key))
                .ToArray();
        }

        private void AddPrivileges(Guid roleId, RolePrivilege[] privileges)
        {
            Find("role", roleId);
            foreach (var privilege in privileges)
            {
                Find("privilege", privilege.PrivilegeId);
                var row = Data.Rows("roleprivileges").Values.FirstOrDefault(r => r.GetAttributeValue<Guid>("roleid") == roleId && r.GetAttributeValue<Guid>("privilegeid") == privilege.PrivilegeId)
                    ?? Insert(new Entity("roleprivileges", Guid.NewGuid()) { ["roleid"] = roleId, ["privilegeid"] = privilege.PrivilegeId });
                row["privilegedepthmask"] = DepthMask(privilege.Depth);
            }
            Data.Save();
        }

        private void RemovePrivilege(Guid roleId, Guid privilegeId)
        {
            Find("role", roleId);
            var rows = Data.Rows("roleprivileges");
            foreach (var row in rows.Values.Where(r => r.GetAttributeValue<Guid>("roleid") == roleId && r.GetAttributeValue<Guid>("privilegeid") == privilegeId).ToList())
                rows.Remove(row.Id);
            Data.Save();
        }

        /// <summary>The privilegedepthmask of a depth: basic 1, local 2, deep 4, global 8.</summary>
        private static int DepthMask(PrivilegeDepth depth)
        {
            return 1 << (int)depth;
        }

        private static int Depth(int mask)
        {
            int depth = 0;
            while (mask >> (depth + 1) > 0) depth++;
            return depth;
        }

        #endregion
    }
}

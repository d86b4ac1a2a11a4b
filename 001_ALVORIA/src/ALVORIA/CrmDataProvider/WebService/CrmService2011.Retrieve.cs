/*
 * Wraps calls to the Dynamics organization service that read records, read metadata, list saved
 * user queries and build a tooling client. RetrieveMultiple and Retrieve follow one pattern. When
 * impersonation is on, they set CallerId to CrmUser.UserId around each call and back to
 * _currentUserId afterwards. When a call fails, they move through a pause, a repeat, a repeat
 * under channelConstructorLock with reconnection, and a SwapManager step before giving up. The
 * metadata methods use Execute only when CreateProxyInstance returns a proxy.
 * PropApiCommunicator2011 caches the client that SetHybridToolingProxy builds.
 */
using ALVORIA.CrmDataProvider.Helper;
using System;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.Interfaces;
using System.Threading;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Tooling.Connector;
using static ALVORIA.CrmDataProvider.Helper.Definitions;

using ALVORIA.CrmDataProvider.PerfectCoding;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// Microsoft Dynamics 2011 CRM Web Service wrapper
    /// </summary>
    public partial class CrmService2011 : ICrmCommunication
    {
        #region "IRetrievalMultiple"

        /// <summary>
        /// Runs the query through the proxy. If ManagedConnection allows retries, it makes up to
        /// five calls: the first, one after a 200 ms pause, one inside channelConstructorLock, one
        /// after that lock, and one after SwapManager has seen the error. The second, third and
        /// fifth calls run only if the stage before them threw. The fourth runs whenever the second
        /// one threw. The method returns the result of the last call that succeeded.
        /// </summary>
        public EntityCollection RetrieveMultiple(QueryBase inBase)
        {
            // Holds the first failure so that it can be rethrown unchanged when retries are
            // switched off.
            Exception exception = null;
            IDebugger debugger = null;
            // The debugging session exists only while debugging is active. Every call on debugger
            // below checks the same flag first, so it is never used while null.
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("T:\\Source\\Repos\\alvoria-crm-data\\CrmDataProvider\\WebService\\CrmService2011.cs");
            EntityCollection entRet = null;

            // Invoke the service.
            try
            {
                #region "ImpersonateCaller"

                // When impersonating, CallerId must hold the calling user only for the duration of
                // the request and is set back to _currentUserId afterwards. If the request throws, the
                // restore is skipped, so every retry sets CallerId again before it calls.
                if (_initParams.ImpersonateCaller)
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("About to impersonate");
                    // Passes the session to CrmService2011Handler through a thread-static slot, so
                    // code running later on this thread can log into it. Here it is set only when
                    // impersonating, whereas Retrieve sets it on every call.
                    CrmService2011Handler.ThreadStaticDebugger = debugger;
                    CreateProxyInstance().CallerId = CrmUser.UserId;
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("Impersonating " + CreateProxyInstance().CallerId);
                }

                #endregion //End "ImpersonateCaller"

                // First attempt. When it succeeds, the whole catch ladder below is skipped.
                entRet = CreateProxyInstance().RetrieveMultiple(inBase);
                if (_initParams.ImpersonateCaller)
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("About to return back to original user");
                    CreateProxyInstance().CallerId = _currentUserId;
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("Returned to " + CreateProxyInstance().CallerId);
                }
            }
            catch (Exception ex)
            {
                exception = ex;

                if (Debugger.DebuggingIsActive)
                    debugger.Information("RetrieveMultiple failed first attempt " + exception.Message);
                // The failure is written to Trace whether or not debugging is active, so it also
                // reaches any configured trace listeners.
                string errorMessage = "Exception: " + exception.Message;
                Trace.WriteLine(errorMessage);
                // A SoapException has an XML Detail node, and its OuterXml is logged in addition
                // to the message.
                if (exception is System.Web.Services.Protocols.SoapException)
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("Inner Exception: " + (exception as System.Web.Services.Protocols.SoapException).Detail.OuterXml);
                }

                if (exception.InnerException != null)
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("Inner Exception: " + exception.InnerException.Message);

                // With retries off, the first exception is rethrown straight away and no further
                // call is made.
                if (ManagedConnection.Instance.RetryOnConnectionError == false)
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("ManagedConnection retry on connection error is set to false - all future actions will fail");
                    throw exception;
                }

                if (Debugger.DebuggingIsActive)
                    debugger.Information("Attempting to remake connection");

                #region "RetrieveMultipleCatch"

                //Slow it down a little
                //Wait a little
                try
                {
                    // The second attempt waits 200 ms and then reuses the same proxy without
                    // reconnecting.
                    Thread.Sleep(200);
                    //Try turning of caller ID and reverting back to original user
                    if (_initParams.ImpersonateCaller)
                    {
                        CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    //und los
                    entRet = CreateProxyInstance().RetrieveMultiple(inBase);
                    if (_initParams.ImpersonateCaller)
                    {
                        CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (Exception newException)
                {
                    // Third stage. This runs only when both the first and second attempts have
                    // thrown.
                    if (Debugger.DebuggingIsActive)
                    {
                        debugger.Information("RetrieveMultiple failed second attempt " + newException.Message);
                        debugger.Information("Calling Retrieve multiple - attempt 1" + newException.Message);
                    }
                    try
                    {
                        // The attempt and any reconnection run under channelConstructorLock. Only
                        // one thread at a time, among all code that locks it, can be inside this
                        // block.
                        lock (channelConstructorLock)
                        {
                            try
                            {

                                if (_initParams.ImpersonateCaller)
                                {
                                    CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                entRet = CreateProxyInstance().RetrieveMultiple(inBase);
                                if (_initParams.ImpersonateCaller)
                                {
                                    CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                // The error from the third attempt is dropped and the connection
                                // is rebuilt from _initParams. If the rebuild itself throws, that
                                // exception goes to the secNewException handler below.
                                ConnectCRMServiceWithParameters(_initParams);
                            }
                        }

                        if (_initParams.ImpersonateCaller)
                        {
                            CreateProxyInstance().CallerId = CrmUser.UserId;
                        }

                        // This call runs whether the locked attempt succeeded or the connection
                        // was rebuilt. If both ran, entRet is replaced by this call's result.
                        entRet = CreateProxyInstance().RetrieveMultiple(inBase);

                        if (_initParams.ImpersonateCaller)
                        {
                            CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception secNewException)
                    {
                        // Hands the error from the fourth stage to SwapManager.AnalyzeSwapRequest
                        // before the fifth and final call.
                        SwapManager.AnalyzeSwapRequest(secNewException);

                        try
                        {
                            if (_initParams.ImpersonateCaller)
                            {
                                CreateProxyInstance().CallerId = CrmUser.UserId;
                            }

                            // Fifth and last call. If it throws, its own exception is dropped and
                            // secNewException from the fourth stage is rethrown.
                            entRet = CreateProxyInstance().RetrieveMultiple(inBase);

                            if (_initParams.ImpersonateCaller)
                            {
                                CreateProxyInstance().CallerId = _currentUserId;
                            }
                        }
                        catch
                        {
                            // If at this point there is still a problem, throw the last exception
                            throw secNewException;
                        }
                    }
                }

                #endregion //End "RetrieveMultipleCatch"

            }
            finally
            {
                // Runs on success and on every throw path, so each debugging session started above
                // is closed.
                if (Debugger.DebuggingIsActive)
                    debugger.StopMemberDebugging();
            }
            return entRet;
        }

        /// <summary>
        /// Reads one record by logical name and id with the given columns. It uses the same
        /// five-call ladder as RetrieveMultiple: the same pause, lock, reconnection and SwapManager
        /// steps. Unlike RetrieveMultiple, a ThreadAbortException from the first call skips the
        /// ladder. CallerId is also set before the session is handed to CrmService2011Handler.
        /// </summary>
        public Microsoft.Xrm.Sdk.Entity Retrieve(string entityName, Guid entityID, ColumnSet columns)
        {
            Exception exception = null;
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("T:\\Source\\Repos\\alvoria-crm-data\\CrmDataProvider\\WebService\\CrmService2011.cs");
            Microsoft.Xrm.Sdk.Entity entRet = null;

            // Invoke the service.
            try
            {
                if (_initParams.ImpersonateCaller)
                {
                    CreateProxyInstance().CallerId = CrmUser.UserId;
                }
                // The slot is assigned on every call, so it becomes null when debugging is off.
                // This stops it from keeping a session left over from an earlier call on this
                // thread.
                IDebugger ithreadDebugger = debugger; 
                CrmService2011Handler.ThreadStaticDebugger = ithreadDebugger;
                entRet = CreateProxyInstance().Retrieve(entityName, entityID, columns);

                if (_initParams.ImpersonateCaller)
                {
                    CreateProxyInstance().CallerId = _currentUserId;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                exception = ex;
                if (Debugger.DebuggingIsActive)
                    debugger.Information("Retrieve failed " + exception.Message);
                string errorMessage = "Exception: " + exception.Message;
                Trace.WriteLine(errorMessage);
                if (exception is System.Web.Services.Protocols.SoapException)
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("Inner Exception: " + (exception as System.Web.Services.Protocols.SoapException).Detail.OuterXml);
                }

                if (exception.InnerException != null)
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("Inner Exception: " + exception.InnerException.Message);

                // As in RetrieveMultiple, with retries off the first failure is rethrown without
                // any further call.
                if (ManagedConnection.Instance.RetryOnConnectionError == false)
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("ManagedConnection retry on connection error is set to false - all future actions will fail");
                    throw exception;
                }

                if (Debugger.DebuggingIsActive)
                    debugger.Information("Attempting to remake connection");
                //Slow it down a little
                //Wait a little
                try
                {
                    // Second attempt: a 200 ms pause, then the same proxy with the same arguments.
                    Thread.Sleep(200);
                    //Try turning of caller ID and reverting back to original user
                    if (_initParams.ImpersonateCaller)
                    {
                        CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    //und los
                    entRet = CreateProxyInstance().Retrieve(entityName, entityID, columns);
                    if (_initParams.ImpersonateCaller)
                    {
                        CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (Exception newException)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        debugger.Information("Retrieve multiple failed again " + newException.Message);
                        debugger.Information("Calling Retrieve second attempt" + newException.Message);
                    }
                    try
                    {
                        // Third attempt, under the shared lock. If it fails, the connection is
                        // rebuilt before the lock is released.
                        lock (channelConstructorLock)
                        {
                            try
                            {
                                if (_initParams.ImpersonateCaller)
                                {
                                    CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                entRet = CreateProxyInstance().Retrieve(entityName, entityID, columns);
                                if (_initParams.ImpersonateCaller)
                                {
                                    CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                // A throw from ConnectCRMServiceWithParameters is not caught here.
                                // It lands in the secNewException handler.
                                ConnectCRMServiceWithParameters(_initParams);
                            }
                        }
                        if (_initParams.ImpersonateCaller)
                        {
                            CreateProxyInstance().CallerId = CrmUser.UserId;
                        }
                        // Runs after the locked block whatever happened inside it, and replaces
                        // entRet with this result.
                        entRet = CreateProxyInstance().Retrieve(entityName, entityID, columns);

                        if (_initParams.ImpersonateCaller)
                        {
                            CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception secNewException)
                    {
                        // The fourth-stage error goes to SwapManager before the last attempt. If
                        // that attempt fails, this same error is the one rethrown.
                        SwapManager.AnalyzeSwapRequest(secNewException);

                        try
                        {
                            if (_initParams.ImpersonateCaller)
                            {
                                CreateProxyInstance().CallerId = CrmUser.UserId;
                            }

                            entRet = CreateProxyInstance().Retrieve(entityName, entityID, columns);

                            if (_initParams.ImpersonateCaller)
                            {
                                CreateProxyInstance().CallerId = _currentUserId;
                            }
                        }
                        catch
                        {
                            // If at this point there is still a problem, throw the last exception
                            throw secNewException;
                        }
                    }
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive)
                    debugger.StopMemberDebugging();
            }

            return entRet;
        }

        #endregion //End "IRetrievalMultiple"

        #region "IMetadataQuery"
        /// <summary>
        /// Main function used to get information about all entities
        /// </summary>
        /// <param name="flags"></param>
        public EntityMetadata[] RetrieveMetadata(EntityFilters flags)
        {
            // CreateProxyInstance serves only as a null check here. The request goes through
            // Execute without changing CallerId, unlike GetTimestamp. EntityFilters sets how much
            // of each entity's metadata comes back.
            if (CreateProxyInstance() != null)
            {
                RetrieveAllEntitiesRequest request = new RetrieveAllEntitiesRequest();
                request.EntityFilters = flags;
                return ((RetrieveAllEntitiesResponse)Execute(request)).EntityMetadata;
            }
            else
                return null;
        }

        /// <summary>
        /// Retrieves the metadata timestamp
        /// </summary>
        public string GetTimestamp()
        {
            // Returns string.Empty rather than null when there is no proxy. Otherwise it returns
            // the server's timestamp, with CallerId switched around the Execute call when
            // impersonating.
            if (CreateProxyInstance() != null)
            {
                RetrieveTimestampRequest request = new RetrieveTimestampRequest();
                if (_initParams.ImpersonateCaller)
                {
                    CreateProxyInstance().CallerId = CrmUser.UserId;
                }

                RetrieveTimestampResponse response = (RetrieveTimestampResponse)Execute(request);

                if (_initParams.ImpersonateCaller)
                {
                    CreateProxyInstance().CallerId = _currentUserId;
                }
                return response.Timestamp;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Main function used to get information about an entity
        /// </summary>
        /// <param name="inEntity"></param>
        /// <param name="flags"></param>
        public EntityMetadata RetrieveEntityMetadata(string inEntity, EntityFilters flags)
        {
            if (CreateProxyInstance() != null)
            {
                RetrieveEntityRequest request = new RetrieveEntityRequest();
                // The name is lower-cased before sending. For example, "Account" is requested as
                // "account".
                request.LogicalName = inEntity.ToLower();
                request.EntityFilters = flags;

                return ((RetrieveEntityResponse)Execute(request)).EntityMetadata;
            }
            else
                return null;
        }
        #endregion //End "IMetadataQuery"

        /// <summary>
        /// Lists the saved user queries whose returnedtypecode equals inEntity and whose querytype
        /// equals 16. Each row is mapped into a UserQueryList holding the name, the fetch and
        /// layout XML, the id and the entity name as strings. No matching rows give an empty list.
        /// </summary>
        public List<UserQueryList> GetUserQueries(string inEntity)
        {
            UserQueryList useQuery;
            ColumnSet cols = new ColumnSet();
            cols.AddColumn("name");
            cols.AddColumn("fetchxml");
            cols.AddColumn("layoutxml");
            cols.AddColumn("returnedtypecode");

            ConditionExpression queryTypeCondition = new ConditionExpression();
            queryTypeCondition.AttributeName = "querytype";
            queryTypeCondition.Operator = ConditionOperator.Equal;
            queryTypeCondition.Values.Add(16);

            ConditionExpression entityCondition = new ConditionExpression();
            entityCondition.AttributeName = "returnedtypecode";
            entityCondition.Operator = ConditionOperator.Equal;
            // inEntity is compared as given. Unlike RetrieveEntityMetadata, it is not lower-cased.
            entityCondition.Values.Add(inEntity);

            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;
            filter.Conditions.Add(queryTypeCondition);
            filter.Conditions.Add(entityCondition);

            QueryExpression apiQuery = new QueryExpression();
            apiQuery.EntityName = "userquery";
            apiQuery.ColumnSet = cols;
            apiQuery.Criteria = filter;
            // The query goes through ManagedConnection.Instance.CrmCommunicator rather than
            // through this instance directly. Any retry behaviour comes from that communicator.
            EntityCollection queryRet = ManagedConnection.Instance.CrmCommunicator.RetrieveMultiple(apiQuery);
            List<UserQueryList> lQueryRet = new List<UserQueryList>();
            foreach (Microsoft.Xrm.Sdk.Entity e in queryRet.Entities)
            {
                useQuery = new UserQueryList();
                useQuery.FetchXML = (e.Attributes["fetchxml"]).ToString();
                useQuery.LayoutXML = (e.Attributes["layoutxml"]).ToString();
                useQuery.Name = e.Attributes["name"].ToString();
                // userqueryid is not in the column set. It is read because the primary key of each
                // record comes back in Attributes along with the requested columns.
                useQuery.userqueryid = e.Attributes["userqueryid"].ToString();
                useQuery.returnedtypecode = (e.Attributes["returnedtypecode"]).ToString();
                lQueryRet.Add(useQuery);
            }
            return lQueryRet;
        }

        #region "Current Access Level"

        /// <summary>
        /// Creates the tooling client once and caches it in _crmServiceClient. On every call _proxyStandard and _orgServiceProxy are
        /// copied again from that client, so they always follow the cached instance.
        /// </summary>
        internal CrmServiceClient PropApiCommunicator2011()
        {
            // If tooling is not necessary -> return existing (or null) value
            if (_initParams.ToolingConnectionEnabled == false) return null;

            // If SetHybridToolingProxy throws, _crmServiceClient stays null, so the next call
            // tries to build it again.
            if (_crmServiceClient == null)
                _crmServiceClient = SetHybridToolingProxy(_initParams);
            // _crmServiceClient cannot be null here. SetHybridToolingProxy returns null only when
            // the tooling flag checked above is off, and otherwise it returns a ready client or
            // throws.
            _proxyStandard = _crmServiceClient.OrganizationServiceProxy;
            _orgServiceProxy = _crmServiceClient.OrganizationWebProxyClient;
            return _crmServiceClient;
        }

        /// <summary>
        /// Builds a tooling client either from a custom connection string or from the stored
        /// credentials formatted into _secondDefaultText or _firstDefaultText. It throws ArgumentException when the client does
        /// not become ready.
        /// </summary>
        internal CrmServiceClient SetHybridToolingProxy(InitParameters inInitParameters)
        {
            // Opens its own debugging session. The finally block below closes it on every exit,
            // including the early null return.
            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
                debugger = Debugger.UserDebugger.StartMemberDebugging("T:\\Source\\Repos\\alvoria-crm-data\\CrmDataProvider\\WebService\\CrmService2011.cs");

            // The enabled flag, the connection type and the custom string are read from
            // _initParams, while the credentials come from inInitParameters.
            // PropApiCommunicator2011 passes _initParams, so on that path the two are the same.
            try
            {
                // Not sure if this is an error -> Ignore if no Tooling info
                if (_initParams.ToolingConnectionEnabled == false)
                    return null;

                CrmServiceClient wSc = null;

                // Turn on Tracing
                TraceControlSettings.TraceLevel = SourceLevels.All;
                // The trace level is a static setting on TraceControlSettings and is raised to all
                // levels on every call. The file listener is added only while debugging, and its
                // relative file name is resolved against the process working directory.
                if (Debugger.DebuggingIsActive)
                    TraceControlSettings.AddTraceListener(new TextWriterTraceListener("traceConnection.txt"));

                string toolingConnectionString = null;

                //Create Tooling Connection
                if (string.IsNullOrWhiteSpace(_initParams.ToolingConnectionString))
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("About to create Tooling connection using defaults with MFA");

                    string connectionString = null;
                    // Maps the connection type to an AuthType fragment; for example, crmHosted
                    // gives "AuthType=IFD". Any other value leaves connectionString null, which
                    // String.Format writes as empty text.
                    switch (_initParams.CrmConnectionType)
                    {
                        default:
                            break;
                        case eCrmConnectionType.crmStandard:
                            connectionString = "AuthType=AD";
                            break;
                        case eCrmConnectionType.crmHosted:
                            connectionString = "AuthType=IFD";
                            break;
                        case eCrmConnectionType.crmLive:
                            connectionString = "AuthType=Office365";
                            break;
                    }
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("Conn " + connectionString);
                    // With no domain, _secondDefaultText is filled with four arguments: base URI, user name,
                    // decrypted password and connection type. With a domain, _firstDefaultText takes five
                    // arguments and places the domain before the password.
                    if (String.IsNullOrEmpty(inInitParameters.UserDomain))
                    {
                        toolingConnectionString = String.Format(_secondDefaultText, inInitParameters.CrmToolingBaseUri, inInitParameters.UserName, jw.Decrypt(inInitParameters.UserPassword), connectionString);
                        // The logged copy formats the same template with the password slot filled
                        // by asterisks.
                        if (Debugger.DebuggingIsActive)
                            debugger.Information("Conn" + String.Format(_secondDefaultText, inInitParameters.CrmToolingBaseUri, inInitParameters.UserName, "********", connectionString));
                    }
                    else
                    {
                        toolingConnectionString = String.Format(_firstDefaultText, inInitParameters.CrmToolingBaseUri, inInitParameters.UserName, inInitParameters.UserDomain, jw.Decrypt(inInitParameters.UserPassword), connectionString);
                        if (Debugger.DebuggingIsActive)
                            debugger.Information("Conn" + String.Format(_firstDefaultText, inInitParameters.CrmToolingBaseUri, inInitParameters.UserName, inInitParameters.UserDomain, "********", connectionString));
                    }
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("About to create Tooling connection using custom string");
                    // A custom string is used exactly as supplied. No AuthType fragment or stored
                    // credentials are added to it.
                    toolingConnectionString = _initParams.ToolingConnectionString;
                    // As above, the logged copy masks the password (and a client secret) with asterisks.
                    if (Debugger.DebuggingIsActive)
                        debugger.Information("About to create Tooling connection using string " + System.Text.RegularExpressions.Regex.Replace(toolingConnectionString, @"(?i)\b(Password|ClientSecret)\s*=\s*('[^']*'|""[^""]*""|[^;]*)", "$1=********"));
                }

                if (Debugger.DebuggingIsActive)
                    debugger.Information("About to execute connection");

                Exception exConn = null;
                // The client is constructed on a thread-pool thread while this thread blocks on
                // Wait. A constructor exception is caught into exConn instead of surfacing from
                // Wait as an AggregateException.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        wSc = new CrmServiceClient(toolingConnectionString);
                    }
                    catch(Exception ex)
                    {
                        exConn = ex;
                    }
                }).Wait();
                // Fails on a missing client or on one that is not ready. If the constructor did
                // not throw, exConn is null, so the message ends right after "Inner Exception: ".
                if (!(wSc?.IsReady ?? false))
                {
                    if (Debugger.DebuggingIsActive)
                        debugger.Error("Last Error " + wSc?.LastCrmError, exConn ?? new Exception("Unknown - CrmServiceClient created from string "));
                    throw new ArgumentException("Inner Exception: " + exConn?.Message);
                }
                else
                {
                    if (Debugger.DebuggingIsActive)
                       debugger.Information("Tooling Connection to Org " + wSc.ConnectedOrgUniqueName + " completed successfully for " + wSc.GetMyCrmUserId());
                }
                // Only a client that reports IsReady reaches this return.
                return wSc;
            }
            catch (Exception ex)
            {
                // Logs and rethrows with throw; so the original stack is kept. This includes the
                // ArgumentException raised above.
                if (Debugger.DebuggingIsActive)
                    debugger.Error("Exception making connection ", ex);
                throw;
            }
            finally
            {
                // Closes the debugging session on return, on the early null return and on every
                // throw.
                if (Debugger.DebuggingIsActive)
                    debugger.StopMemberDebugging();
            }
        }
        #endregion //End "Current Access Level"
    }
}

/*
 * Wraps the Microsoft.Xrm.Sdk organization service calls Execute, Create, Update, UpdateAs and
 * Delete with impersonation, debug tracing and a fixed retry chain. Each method calls the proxy
 * returned by CreateProxyInstance. When _initParams.ImpersonateCaller is set, it sets CallerId to
 * CrmUser.UserId before the call and back to _currentUserId after a successful one. If a call
 * fails and ManagedConnection.Instance.RetryOnConnectionError is on, the call is tried again:
 * after a 200 ms pause, then under channelConstructorLock (reconnecting through
 * ConnectCRMServiceWithParameters if that fails), then after the lock, and once more after
 * SwapManager.AnalyzeSwapRequest has seen the error. CallerId lives on the proxy and is shared by
 * all these methods, which is why each attempt sets it again. A member debugger is started per
 * call while Debugger.DebuggingIsActive and stopped in each finally block.
 */
using System;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.ServiceModel;
using Microsoft.Xrm.Sdk;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Interfaces;
using ALVORIA.CrmDataProvider.Helper;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger;

namespace ALVORIA.CrmDataProvider.WebService
{
    public partial class CrmService2011 : ICrmCommunication
    {
        /// <summary>
        /// Execute OrganizationRequest method
        /// </summary>
        /// <param name="request">OrganizationRequest object</param>
        /// <returns>OrganizationResponse object</returns>
        public OrganizationResponse Execute(OrganizationRequest request)
        {
            // Holds the first-attempt failure. The retry stages keep their own exception
            // variables, so this is the value the early rethrows below throw.
            Exception lastException = null;
            // Starts as null and is only assigned by a successful Execute, so a caller can get
            // null back when no proxy is available.
            OrganizationResponse retService = null;

            IDebugger debugger = null;
            // The debugger exists only while debugging is active. Every later use checks both the
            // flag and the reference, so turning debugging on mid-call does not dereference a null
            // debugger.
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.Execute");
            }
            try
            {
                // A WhoAmIRequest leaves the proxy's current CallerId unchanged. Any other request
                // runs as CrmUser when ImpersonateCaller is set, because CallerId is assigned
                // before the call.
                if (this._initParams.ImpersonateCaller)
                {
                    if (request is Microsoft.Crm.Sdk.Messages.WhoAmIRequest) { /* No need to impersonate */; } else { this.CreateProxyInstance().CallerId = this.CrmUser.UserId; }
                }

                // When CreateProxyInstance yields no proxy, the method returns null at once. No
                // request is sent and no retry is made.
                if (this.CreateProxyInstance() == null)
                {
                    return retService;
                }

                // First attempt. If it throws, the CallerId reset below is skipped and control
                // goes to the general exception handler.
                retService = this.CreateProxyInstance().Execute(request);

                if (this._initParams.ImpersonateCaller)
                {
                    // Puts the shared proxy back on _currentUserId so later calls through it do
                    // not keep running as CrmUser. This reset happens only after a successful
                    // call.
                    this.CreateProxyInstance().CallerId = _currentUserId;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is rethrown unchanged and never enters the retry chain, so
                // aborting the thread ends the request instead of starting up to four more
                // attempts.
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception lands here. A few cases are rethrown at once; all others
                // are retried when the connection setting allows it.
                lastException = ex;

                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@"Ex Type: " + lastException.GetType().ToString() + @" | Message: " + lastException.Message);
                }
                // A message beginning with "404" is rethrown immediately. There is no retry and no
                // trace output for it.
                if (lastException.Message.StartsWith(@"404"))
                {
                    throw lastException;
                }

                // WhoAmIRequest failures are never retried, so this request makes exactly one
                // attempt. This is also why the retry stages below need no WhoAmIRequest check
                // before setting CallerId.
                if (request is Microsoft.Crm.Sdk.Messages.WhoAmIRequest)
                {
                    throw lastException;
                }

                // Goes to System.Diagnostics.Trace whether or not member debugging is active, so
                // failures are recorded even when no debugger was created.
                Trace.WriteLine(@"CrmService2011: Execute: " + lastException.Message);

                // For a SoapException, the Detail XML node holds the fault body returned by the
                // server. It is written out only when debugging is active.
                if (lastException is SoapException)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Soap Ex. Detail: " + (lastException as SoapException).Detail.OuterXml);
                    }
                }

                // Only the message of the inner exception is logged, not its type or its own inner
                // chain.
                if (lastException.InnerException != null)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Inner Ex: " + lastException.InnerException.Message);
                    }
                }

                // RetryOnConnectionError is read from the shared ManagedConnection instance at the
                // moment of failure. When it is off, the first failure is final and reaches the
                // caller directly.
                if (!ManagedConnection.Instance.RetryOnConnectionError)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 RetryOnConnectionError is False. Throwing Exception");
                    }
                    throw lastException;
                }

                // DO Retry

                if (Debugger.DebuggingIsActive && null != debugger)
                {

                    debugger.Information(@"CrmService2011: Execute: Retry.");
                }
                try
                {
                    // Second attempt. The fixed 200 ms pause blocks the calling thread before the
                    // request is sent again.
                    int loadB = 200;
                    {/* Just to have some gap between the first and next call */}
                    System.Threading.Thread.Sleep(loadB);

                    // CallerId is set again for this attempt. If the first attempt failed, its
                    // reset never ran, and the proxy may have changed since then.
                    if (this._initParams.ImpersonateCaller) { this.CreateProxyInstance().CallerId = this.CrmUser.UserId; }
                    // On success this stores the response and skips the whole rest of the retry
                    // chain.
                    retService = this.CreateProxyInstance().Execute(request);

                    if (this._initParams.ImpersonateCaller) { this.CreateProxyInstance().CallerId = _currentUserId; }
                }
                catch (Exception retryEx)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011: Execute: Retry Failed: Ex: " + retryEx.Message);
                        debugger.Information(@"CrmService2011: Retrying AGAIN: Ex: " + retryEx.Message);
                    }
                    try
                    {
                        // Third attempt, holding channelConstructorLock. It is serialized with any
                        // other code that holds the same lock, including the reconnect below.
                        lock (channelConstructorLock)
                        {
                            try
                            {
                                // The impersonation is reapplied inside the lock. Another thread
                                // may have changed CallerId on the shared proxy between the second
                                // attempt and this point.
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = this.CrmUser.UserId;
                                }

                                retService = this.CreateProxyInstance().Execute(request);

                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                // If the third attempt fails, its exception is dropped and the
                                // connection is rebuilt from the stored _initParams while the lock
                                // is still held. If the rebuild itself throws, the exception
                                // leaves the lock and goes straight to the reconnectEx handler,
                                // skipping the fourth attempt.
                                this.ConnectCRMServiceWithParameters(this._initParams);
                            }
                        }
                        // This attempt runs outside the lock, so it may overlap with another
                        // thread that is rebuilding the channel. If it throws, control goes to the
                        // reconnectEx handler.
                        if (_initParams.ImpersonateCaller)
                        {
                            CreateProxyInstance().CallerId = CrmUser.UserId;
                        }

                        // Fourth attempt. It goes through whatever proxy CreateProxyInstance
                        // returns after the locked block, which may follow a reconnect. On success
                        // retService takes this response.
                        retService = CreateProxyInstance().Execute(request);

                        if (_initParams.ImpersonateCaller)
                        {
                            CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception reconnectEx)
                    {
                        // After four failed attempts the failure is handed to SwapManager for
                        // analysis, then one last attempt is made. If that last attempt fails, reconnectEx
                        // (the failure from the attempt after re-initialization) is thrown, not
                        // the newest exception.
                        SwapManager.AnalyzeSwapRequest(reconnectEx);
                        try
                        {
                            if (_initParams.ImpersonateCaller)
                            {
                                CreateProxyInstance().CallerId = CrmUser.UserId;
                            }
                            // Fifth and last attempt, made after SwapManager.AnalyzeSwapRequest.
                            // If it succeeds, Execute returns normally even though earlier
                            // attempts failed.
                            retService = CreateProxyInstance().Execute(request);

                            if (_initParams.ImpersonateCaller)
                            {
                                CreateProxyInstance().CallerId = _currentUserId;
                            }
                        }
                        catch
                        {
                            throw reconnectEx;
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early null return and every rethrow, so each
                // StartMemberDebugging has a matching StopMemberDebugging.
                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.StopMemberDebugging();
                }
            }

            // Reached only when no exception escaped, that is, when the first attempt or one of
            // the retries completed.
            return retService;
        }

        /// <summary>
        /// Deletes entity record
        /// </summary>
        /// <param name="entityName">EntityName</param>
        /// <param name="id">Id</param>
        public void Delete(string entityName, Guid id)
        {
            // Keeps the latest failure for logging. Unlike in Execute, the retry handler below
            // overwrites it with retryEx.
            Exception lastException = null;

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.Delete");
            }
            try
            {
                // Follows the same impersonation pattern as Execute, but with no request-type
                // exception: the delete always runs as CrmUser when ImpersonateCaller is set.
                if (this._initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                }
                // Passes this call's debugger (null when debugging is off) to
                // CrmService2011Handler.ThreadStaticDebugger. This happens before the first
                // attempt only; the retries below do not set it again.
                CrmService2011Handler.ThreadStaticDebugger = debugger;
                // Unlike Execute, there is no null check on the proxy before this call.
                this.CreateProxyInstance().Delete(entityName, id);

                if (this._initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = _currentUserId;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // There is no "404" shortcut here and no fault-type catch, so every exception
                // except a thread abort follows the retry rules below.
                lastException = ex;

                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@"Exception: " + lastException.Message);
                }

                // Written to System.Diagnostics.Trace regardless of the debugging flag.
                Trace.WriteLine(@"CrmService2011: Delete: " + lastException.Message);

                if (lastException is SoapException)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Soap Ex. Detail: " + (lastException as SoapException).Detail.OuterXml);
                    }
                }

                if (lastException.InnerException != null)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Inner Ex: " + lastException.InnerException.Message);
                    }
                }

                // With retries off, the first delete failure is rethrown as it is.
                if (!ManagedConnection.Instance.RetryOnConnectionError)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 RetryOnConnectionError is False. Throwing Exception");
                    }
                    throw lastException;
                }

                if (Debugger.DebuggingIsActive && null != debugger)
                {

                    debugger.Information(@"CrmService2011: Delete: Retry Delete");
                }
                try
                {
                    int loadB = 200;
                    {/* Just to have some gap between the first and next call */}
                    // Second attempt, after the same fixed 200 ms pause on the calling thread used
                    // by every method here.
                    System.Threading.Thread.Sleep(loadB);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    else
                    {
                        {/* No need to impersonate */}
                    }

                    // On success the remaining retry stages are skipped. CallerId is reset right
                    // after.
                    this.CreateProxyInstance().Delete(entityName, id);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (Exception retryEx)
                {
                    // lastException now holds the second-attempt failure. From here on it is used
                    // only in the debug messages that follow.
                    lastException = retryEx;
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"Retry Delete Failed: Ex: " + lastException.Message);
                        debugger.Information(@"Retrying AGAIN: Ex: " + lastException.Message);
                    }
                    try
                    {
                        // Third attempt under channelConstructorLock. A failure here is discarded
                        // and triggers a rebuild of the connection from _initParams.
                        lock (channelConstructorLock)
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    {/* No need to impersonate */}
                                }

                                this.CreateProxyInstance().Delete(entityName, id);

                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                // If ConnectCRMServiceWithParameters throws, the exception leaves
                                // the lock and becomes reconnectEx, and the fourth attempt is
                                // never made.
                                this.ConnectCRMServiceWithParameters(this._initParams);
                            }
                        }
                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = CrmUser.UserId;
                        }
                        else
                        {
                            {/* No need to impersonate */}
                        }

                        // Fourth attempt, made outside the lock through the proxy as it stands
                        // after the locked block. Its failure becomes reconnectEx.
                        this.CreateProxyInstance().Delete(entityName, id);

                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception reconnectEx)
                    {
                        // After four failed attempts the failure is analyzed by SwapManager, then
                        // one last delete is tried. If that fails, reconnectEx is thrown.
                        SwapManager.AnalyzeSwapRequest(reconnectEx);
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    {/* No need to impersonate */}
                                }

                                // Last delete, made after SwapManager.AnalyzeSwapRequest. If it
                                // succeeds, Delete returns normally even though earlier attempts
                                // failed.
                                this.CreateProxyInstance().Delete(entityName, id);

                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                throw reconnectEx;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, so the member debugging started above is always stopped when
                // a debugger was created.
                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Creates a CRM entity record
        /// </summary>
        /// <param name="entity">Entity to create</param>
        /// <returns>New created entity Guid</returns>
        public Guid Create(Microsoft.Xrm.Sdk.Entity entity)
        {
            // Used for logging and for the single rethrow when retries are off. Later stages throw
            // reconnectEx instead.
            Exception lastException = null;

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.Create");
            }
            // Stays Guid.Empty until a create succeeds. Each successful attempt overwrites it with
            // the id returned by the service.
            Guid recordId = Guid.Empty;
            try
            {
                if (this._initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                }
                // Passes this call's debugger to CrmService2011Handler.ThreadStaticDebugger before
                // the first attempt only, as in Delete.
                CrmService2011Handler.ThreadStaticDebugger = debugger;
                // newId is copied into recordId only after Create returns, so a throwing call
                // leaves recordId at Guid.Empty.
                Guid newId = this.CreateProxyInstance().Create(entity);

                recordId = newId;

                if (this._initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = _currentUserId;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // As in Delete, there is no "404" or fault-type shortcut. Any failure of the
                // create, including one reported by the service, is retried up to four more times
                // when retries are on.
                lastException = ex;

                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@"Exception: " + lastException.Message);
                }
                // Trace output is unconditional. The debugger lines around it appear only while
                // debugging is active.
                Trace.WriteLine(@"CrmService2011: Create: " + lastException.Message);

                if (lastException is SoapException)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Soap Ex. Detail: " + (lastException as SoapException).Detail.OuterXml);
                    }
                }

                if (lastException.InnerException != null)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Inner Ex: " + lastException.InnerException.Message);
                    }
                }

                // With retries off, the first failure is rethrown and no id is returned.
                if (!ManagedConnection.Instance.RetryOnConnectionError)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 RetryOnConnectionError is False. Throwing Exception");
                    }
                    throw lastException;
                }

                if (Debugger.DebuggingIsActive && null != debugger)
                {

                    debugger.Information(@"CrmService2011: Create: Retry Create");
                }
                try
                {
                    int loadB = 200;
                    {/* Just to have some gap between the first and next call */}
                    // Second attempt, after the fixed 200 ms pause.
                    System.Threading.Thread.Sleep(loadB);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    else
                    {
                        {/* No need to impersonate */}
                    }

                    // On success recordId takes the new id and the rest of the retry chain is
                    // skipped.
                    recordId = this.CreateProxyInstance().Create(entity);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (Exception retryEx)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011: Retry Create Failed: Ex: " + retryEx.Message);
                        debugger.Information(@"CrmService2011: Retrying AGAIN: Ex: " + retryEx.Message);
                    }
                    try
                    {
                        // Third attempt under channelConstructorLock. If it fails, the connection
                        // is rebuilt from _initParams while the lock is held.
                        lock (channelConstructorLock)
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    {/* No need to impersonate */}
                                }

                                recordId = this.CreateProxyInstance().Create(entity);

                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                // An exception from the rebuild leaves the lock and goes to the
                                // reconnectEx handler without a fourth attempt.
                                this.ConnectCRMServiceWithParameters(this._initParams);
                            }
                        }
                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = CrmUser.UserId;
                        }
                        else
                        {
                            {/* No need to impersonate */}
                        }

                        // Fourth attempt outside the lock. If it succeeds, recordId holds the id
                        // it returned.
                        recordId = this.CreateProxyInstance().Create(entity);

                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception reconnectEx)
                    {
                        // After four failed attempts the failure is analyzed by SwapManager, then
                        // one last create is tried. If that fails, reconnectEx is thrown.
                        SwapManager.AnalyzeSwapRequest(reconnectEx);
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    {/* No need to impersonate */}
                                }

                                // Last create, after SwapManager.AnalyzeSwapRequest. If it throws,
                                // reconnectEx propagates and no id is returned.
                                recordId = this.CreateProxyInstance().Create(entity);

                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                throw reconnectEx;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Stops member debugging on every exit, including rethrows.
                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.StopMemberDebugging();
                }
            }

            // This is the id from the most recent create that completed. A total failure leaves
            // the method by an exception instead of returning Guid.Empty.
            return recordId;
        }
        
        /// <summary>
        /// Updates a CRM entity record
        /// </summary>
        /// <param name="entity">Entity to update which includes all attributes to change with their new values</param>
        /// <param name="inSystemUserToImpersonate">The system user to impersonate so the system attributes of the entity would be updated accordingly</param>
        public void UpdateAs(Microsoft.Xrm.Sdk.Entity entity, Guid inSystemUserToImpersonate)
        {
            // Keeps the latest non-fault failure for logging and for the rethrow when retries are
            // off.
            Exception lastException = null;

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.UpdateAs");
            }
            // Reads the proxy's CallerId before any change, so the value at entry can be put back
            // once the update is done or has failed.
            Guid org_CallerId = this.CreateProxyInstance().CallerId;
            try
            {
                /* First impersonate as the calling user, then ensure impersonation as an entity modifier */
                if (this._initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                }

                // Guid.Empty means there is no modifier to impersonate. Any other value wins over
                // CrmUser because it is assigned last. For example, with ImpersonateCaller on,
                // CrmUser id A and modifier B, the update is sent with CallerId B.
                if (inSystemUserToImpersonate != Guid.Empty)
                {
                    /* Second: impersonate as an entity modifier (if any) to continue any change so the audit info would be updated accordingly */
                    this.CreateProxyInstance().CallerId = inSystemUserToImpersonate;
                }

                // Passes this call's debugger to CrmService2011Handler.ThreadStaticDebugger for
                // the first attempt only.
                CrmService2011Handler.ThreadStaticDebugger = debugger;
                this.CreateProxyInstance().Update(entity);

                // The order of the resets matters. CallerId first becomes _currentUserId, then
                // org_CallerId when a modifier was given. With a modifier, the proxy therefore
                // ends on the value read at entry, not on _currentUserId.
                if (this._initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = _currentUserId;
                }
                if (inSystemUserToImpersonate != Guid.Empty)
                {
                    this.CreateProxyInstance().CallerId = org_CallerId;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is rethrown as it is and never retried.
                throw;
            }
            catch (FaultException<Microsoft.Xrm.Sdk.OrganizationServiceFault> faultEx)
            {
                #region Enrich with more info

                // A FaultException<OrganizationServiceFault> is a fault reported by the
                // organization service itself. It is logged and rethrown with no retry, and
                // RetryOnConnectionError is not consulted for it.
                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@" RetryOnConnectionError is True and OrganizationServiceFault : " + faultEx.Message);
                }
                #endregion
                // A bare throw rethrows the original fault with its original stack trace.
                throw;
            }
            catch (Exception ex)
            {
                // Every exception except thread aborts and service faults follows the retry chain
                // shared with the other methods.
                lastException = ex;
                #region Enrich with more info

                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@" Update Failure: Exception: " + lastException.Message);
                }
                #endregion
                // Trace output is unconditional. The debugger lines appear only while debugging is
                // active.
                Trace.WriteLine(@"CrmService2011: Update: " + lastException.Message);

                if (lastException is SoapException)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Soap Ex. Detail: " + (lastException as SoapException).Detail.OuterXml);
                    }
                }

                if (lastException.InnerException != null)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Inner Ex: " + lastException.InnerException.Message);
                    }
                }
                // With retries off, the first non-fault failure is rethrown. The finally block
                // still restores org_CallerId when a modifier was given.
                if (!ManagedConnection.Instance.RetryOnConnectionError)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 RetryOnConnectionError is False. Throwing Exception");
                    }
                    throw lastException;
                }
#region Enrich with more info

                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@"" + "" + " RetryOnConnectionError is True and Update Fails: Still Try Again");
                }
#endregion

                // DO Retry
                try
                {
                    // Second attempt, after a fixed 200 ms pause on the calling thread.
                    int loadB = 200;
                    // Just to have some gap between the first and next call
                    System.Threading.Thread.Sleep(loadB);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    else { /* No need to impersonate */ }

                    this.CreateProxyInstance().Update(entity);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (Exception retryEx)
                {
                    // Only the debug messages below use the second-attempt failure.
                    lastException = retryEx;
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"Retry Update Failed. Ex: " + lastException.Message);
                        debugger.Information(@"Retrying AGAIN: Ex: " + lastException.Message);
                    }
                    try
                    {
                        // Third attempt under channelConstructorLock. It applies both
                        // impersonation steps and both resets in the same order as the first
                        // attempt.
                        lock (channelConstructorLock)
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    { /* No need to impersonate */ }
                                }

                                if (inSystemUserToImpersonate != Guid.Empty)
                                {
                                    this.CreateProxyInstance().CallerId = inSystemUserToImpersonate;
                                }

                                this.CreateProxyInstance().Update(entity);

                                /* First revert the impersonation back to the original impersonator */
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                                /* Second: revert the impersonation back to the original 'Entity Modifier' */
                                if (inSystemUserToImpersonate != Guid.Empty)
                                {
                                    this.CreateProxyInstance().CallerId = org_CallerId;
                                }
                            }
                            catch
                            {
                                // If the third attempt fails, the connection is rebuilt from
                                // _initParams under the lock. A failing rebuild goes straight to
                                // the reconnectEx handler.
                                this.ConnectCRMServiceWithParameters(this._initParams);
                            }
                        }
                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = CrmUser.UserId;
                        }
                        else
                        {
                            {/* No need to impersonate */}
                        }

                        if (inSystemUserToImpersonate != Guid.Empty)
                        {
                            this.CreateProxyInstance().CallerId = inSystemUserToImpersonate;
                        }

                        // Fourth attempt outside the lock, with the same two-step impersonation:
                        // CrmUser first, then the modifier when one was given.
                        this.CreateProxyInstance().Update(entity);

                        /* First revert the impersonation back to the original impersonator */
                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = _currentUserId;
                        }
                        /* Second: revert the impersonation back to the original 'Entity Modifier' */
                        if (inSystemUserToImpersonate != Guid.Empty)
                        {
                            this.CreateProxyInstance().CallerId = org_CallerId;
                        }
                    }
                    catch (Exception reconnectEx)
                    {
                        // After four failed attempts the failure is analyzed by SwapManager, then
                        // one last update is tried. If that fails, reconnectEx is thrown.
                        SwapManager.AnalyzeSwapRequest(reconnectEx);
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    { /* No need to impersonate */ }
                                }

                                if (inSystemUserToImpersonate != Guid.Empty)
                                {
                                    this.CreateProxyInstance().CallerId = inSystemUserToImpersonate;
                                }

                                // Last update, after SwapManager.AnalyzeSwapRequest. If it fails,
                                // reconnectEx propagates and the finally block still runs.
                                this.CreateProxyInstance().Update(entity);

                                /* First revert the impersonation back to the original impersonator */
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                                /* Second: revert the impersonation back to the original 'Entity Modifier' */
                                if (inSystemUserToImpersonate != Guid.Empty)
                                {
                                    this.CreateProxyInstance().CallerId = org_CallerId;
                                }
                            }
                            catch
                            {
                                throw reconnectEx;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including rethrows. When a modifier was given, CallerId is
                // set back to the value read at entry even if the update threw. Without a
                // modifier, CallerId is left as the attempts left it.
                if (inSystemUserToImpersonate != Guid.Empty)
                {
                    this.CreateProxyInstance().CallerId = org_CallerId;
                }
                // Stops member debugging after the CallerId restore, so the restore runs first.
                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }

        /// <summary>
        /// Updates a CRM entity record
        /// </summary>
        /// <param name="entity">Entity to update which includes all attributes to change with their new values</param>
        public void Update(Microsoft.Xrm.Sdk.Entity entity)
        {
            // Keeps the latest failure for logging and for the rethrow when retries are off. The
            // retry handler replaces it with retryEx.
            Exception lastException = null;

            IDebugger debugger = null;
            if (Debugger.DebuggingIsActive)
            {
                debugger = Debugger.UserDebugger.StartMemberDebugging("CrmService2011.Update");
            }
            try
            {
                // Impersonation here has a single step: CrmUser when ImpersonateCaller is set.
                // There is no per-call modifier as in UpdateAs.
                if (this._initParams.ImpersonateCaller)
                {
                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                }
                // Passes this call's debugger to CrmService2011Handler.ThreadStaticDebugger for
                // the first attempt only.
                CrmService2011Handler.ThreadStaticDebugger = debugger;
                this.CreateProxyInstance().Update(entity);

                if (this._initParams.ImpersonateCaller)
                {
                    // Resets CallerId to _currentUserId after a successful call only. A throwing
                    // attempt leaves CallerId as it was set for that attempt.
                    this.CreateProxyInstance().CallerId = _currentUserId;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort bypasses the retry chain.
                throw;
            }
            catch (FaultException<Microsoft.Xrm.Sdk.OrganizationServiceFault> faultEx)
            {
                #region Enrich with more info

                // As in UpdateAs, faults reported by the organization service skip the retry chain
                // and are rethrown with their original stack trace.
                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@" RetryOnConnectionError is True and OrganizationServiceFault : " + faultEx.Message);
                }
                #endregion
                throw;
            }
            catch (Exception ex)
            {
                // Only non-fault exceptions reach this handler and the retries below.
                lastException = ex;
                #region Enrich with more info

                if (Debugger.DebuggingIsActive)
                {
                    if (null != debugger)
                        debugger.Information(@" RetryOnConnectionError is True and OrganizationServiceFault : " + lastException.Message);
                }
                #endregion
                // Trace output is unconditional.
                Trace.WriteLine(@"CrmService2011: Update: " + lastException.Message);

                if (lastException is SoapException)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Soap Ex. Detail: " + (lastException as SoapException).Detail.OuterXml);
                    }
                }

                if (lastException.InnerException != null)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 Inner Ex: " + lastException.InnerException.Message);
                    }
                }

                // With retries off, the first non-fault failure is rethrown directly to the
                // caller.
                if (!ManagedConnection.Instance.RetryOnConnectionError)
                {
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011 RetryOnConnectionError is False. Throwing Exception");
                    }
                    throw lastException;
                }

                if (Debugger.DebuggingIsActive && null != debugger)
                {

                    debugger.Information(@"CrmService2011: Update: Retry Update");
                }
                try
                {
                    int loadB = 200;
                    {/* Just to have some gap between the first and next call */}
                    // Second attempt, after the fixed 200 ms pause.
                    System.Threading.Thread.Sleep(loadB);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = CrmUser.UserId;
                    }
                    else
                    {
                        {/* No need to impersonate */}
                    }

                    this.CreateProxyInstance().Update(entity);

                    if (this._initParams.ImpersonateCaller)
                    {
                        this.CreateProxyInstance().CallerId = _currentUserId;
                    }
                }
                catch (Exception retryEx)
                {
                     // The second-attempt failure replaces lastException for the debug messages
                     // that follow.
                     lastException = retryEx;
                    if (Debugger.DebuggingIsActive && null != debugger)
                    {
                        debugger.Information(@"CrmService2011: Retry Update Failed: Ex: " + lastException.Message);
                        debugger.Information(@"CrmService2011: Retrying AGAIN: Ex: " + lastException.Message);
                    }
                    try
                    {
                        // Third attempt under channelConstructorLock. If it fails, the connection
                        // is rebuilt from _initParams while the lock is held.
                        lock (channelConstructorLock)
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    {/* No need to impersonate */}
                                }

                                this.CreateProxyInstance().Update(entity);

                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                // A failing rebuild leaves the lock and goes to the reconnectEx
                                // handler, skipping the fourth attempt.
                                this.ConnectCRMServiceWithParameters(this._initParams);
                            }
                        }
                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = CrmUser.UserId;
                        }
                        else
                        {
                            {/* No need to impersonate */}
                        }

                        // Fourth attempt outside the lock, through the proxy as it stands after
                        // the locked block.
                        this.CreateProxyInstance().Update(entity);

                        if (this._initParams.ImpersonateCaller)
                        {
                            this.CreateProxyInstance().CallerId = _currentUserId;
                        }
                    }
                    catch (Exception reconnectEx)
                    {
                        // After four failed attempts the failure is analyzed by SwapManager, then
                        // one last update is tried. If that fails, reconnectEx is thrown.
                        SwapManager.AnalyzeSwapRequest(reconnectEx);
                        {
                            try
                            {
                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = CrmUser.UserId;
                                }
                                else
                                {
                                    {/* No need to impersonate */}
                                }

                                // Last update, after SwapManager.AnalyzeSwapRequest. If it fails,
                                // reconnectEx is what the caller sees.
                                this.CreateProxyInstance().Update(entity);

                                if (this._initParams.ImpersonateCaller)
                                {
                                    this.CreateProxyInstance().CallerId = _currentUserId;
                                }
                            }
                            catch
                            {
                                throw reconnectEx;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Stops member debugging on every exit. Unlike UpdateAs, CallerId is not restored
                // here.
                if (Debugger.DebuggingIsActive && null != debugger)
                {
                    debugger.StopMemberDebugging();
                }
            }
        }
    }
}

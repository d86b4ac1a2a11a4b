/*
 * Runs FetchXML queries and a WhoAmI lookup against the CRM organization service, with staged
 * recovery around each call. Fetch(string, Guid) sets the transaction currency and then goes
 * through f_fetchxml_direct. f_fetchxml_direct adds logging and reaches the main Fetch through the
 * Fetch(string, bool, Guid?) overload. The main Fetch hands the query, a proxy from
 * CreateProxyInstance and settings read from ManagedConnection.Instance to FetchMethods.Fetch. The
 * recovery paths share one order: a retry under channelConstructorLock that rebuilds the channel
 * with ConnectCRMServiceWithParameters(_initParams) if it fails, another call after the lock, then
 * SwapManager.AnalyzeSwapRequest and one last call. f_fetchxml_direct and GetUserIdThreadSafe
 * first wait 200 ms and retry once, and FetchAll skips this recovery by paging through
 * ExecuteRequest.
 */
namespace ALVORIA.CrmDataProvider.WebService
{
	using System;
	using System.Data;
	using System.IO;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Description;
	using System.Text;
	using System.Threading;
	using System.Web;
	using System.Web.Configuration;
	using System.Web.Hosting;
	using Microsoft.Crm.Sdk.Messages;
	using Microsoft.Xrm.Sdk;
	using Microsoft.Xrm.Sdk.Client;
	using Microsoft.Xrm.Sdk.Messages;
	using Microsoft.Xrm.Sdk.Metadata;
	using Microsoft.Xrm.Sdk.Metadata.Query;
	using Microsoft.Xrm.Sdk.Query;
		using Microsoft.Xrm.Sdk.WebServiceClient;
	using System.Security.Cryptography.X509Certificates;

	using ICSharpCode.SharpZipLib.Zip;

	using ICSharpCode.SharpZipLib.Core;

	using ALVORIA.CrmDataProvider.Helper;
	using ALVORIA.CrmDataProvider.Interfaces;
	using ALVORIA.CrmDataProvider.PerfectCoding;


	/// <summary>
	///     Summary description for CrmService2011.
	/// </summary>
	public partial class CrmService2011 : ICrmCommunication
	{
		/// <summary>
		/// Returns -1 when ManagedConnection.Instance.Product is anything but None, when the
		/// response is empty, or on any exception. Otherwise it returns the row count of the Result
		/// table. The eq-userid condition limits the query to the calling user's record, so a
		/// successful count is 0 or 1. If the parsed DataSet has no Result table, the Rows access
		/// throws and the catch turns that into -1.
		/// </summary>
		private int GetUserBusinessUnitCount()
		{
			if (ManagedConnection.Instance.Product != Titan.Settings.eProduct.None)
				return -1;
			string fetchXml, response;
			DataSet dataSet;
			int retVal;
			// The selected attribute comes from the managed connection's parameters but the
			// not-null condition uses _initParams's field name, so the two must name the same field.
			// Neither value is escaped before being put into the XML.
			fetchXml = @"
						<fetch mapping='logical'  version='1.0'>
						<entity name='SystemUser'>
						<attribute name='" + ManagedConnection.Instance.InitParameters.PerUserFieldName + @"'   />  
						<filter type='and'>
						<condition attribute='systemuserid' operator='eq-userid' />
						<condition attribute='" + _initParams.PerUserFieldName + @"' operator='not-null' />
						</filter>
						</entity>
						</fetch>";

			try
			{
				// With one argument, Fetch resolves to the Fetch(string, bool, Guid?) overload, so
				// impersonation comes from _initParams and image resolution only from the global
				// flag.
				response = Fetch(fetchXml);
				if (response == string.Empty)
					return -1;
				dataSet = new DataSet();

				// ReadXml infers tables from the response's element names, and the count relies on
				// rows landing in a table named Result.
				var sr = new StringReader(response);
				dataSet.ReadXml(sr);
				retVal = dataSet.Tables["Result"].Rows.Count;
			}
			catch
			{
				retVal = -1;
			}
			return retVal;
		}

		/// <summary>
		/// Escapes the field name with SecurityElement.Escape and puts it in both the selected
		/// attribute and the not-null condition, so a quote in the name becomes &amp;apos; instead
		/// of closing the attribute value. Returns the Result row count, or -1 on an empty response
		/// or any exception, including a missing Result table.
		/// </summary>
		private int FetchGetUserSetting(string field)
		{
			string fetchXml, response;
			DataSet dataSet;
			int retVal;
			string fieldName = System.Security.SecurityElement.Escape(field);
			fetchXml = @"
						<fetch mapping='logical'  version='1.0'>
						<entity name='SystemUser'>
						<attribute name='" + fieldName + @"'   />  
						<filter type='and'>
						<condition attribute='systemuserid' operator='eq-userid' />
						<condition attribute='" + fieldName + @"' operator='not-null' />
						</filter>
						</entity>
						</fetch>";

			try
			{
				response = Fetch(fetchXml);
				if (response == string.Empty)
					return -1;
				dataSet = new DataSet();

				var sr = new StringReader(response);
				dataSet.ReadXml(sr);
				retVal = dataSet.Tables["Result"].Rows.Count;
			}
			catch
			{
				retVal = -1;
			}
			return retVal;
		}

		/// <summary>
		/// Runs the same calling-user query as FetchGetUserSetting. When the parsed response has a
		/// resultset table but no Result table, it returns 0 instead of letting the Rows access
		/// fail into -1. Callers can therefore tell a query that matched nothing (0) from a failed
		/// one (-1), with 1 meaning the field is set.
		/// </summary>
		private int FetchGetUserSettingCount(string field)
		{
			string fetchXml, response;
			DataSet dataSet;
			int retVal;
			string fieldName = System.Security.SecurityElement.Escape(field);
			fetchXml = @"
						<fetch mapping='logical'  version='1.0'>
						<entity name='SystemUser'>
						<attribute name='" + fieldName + @"'   />  
						<filter type='and'>
						<condition attribute='systemuserid' operator='eq-userid' />
						<condition attribute='" + fieldName + @"' operator='not-null' />
						</filter>
						</entity>
						</fetch>";

			try
			{
				response = Fetch(fetchXml);
				if (response == string.Empty)
					return -1;
				dataSet = new DataSet();

				var sr = new StringReader(response);
				dataSet.ReadXml(sr);
				if (dataSet.Tables["Result"] == null && dataSet.Tables["resultset"] != null)
					return 0;
				retVal = dataSet.Tables["Result"].Rows.Count;
			}
			catch
			{
				retVal = -1;
			}
			return retVal;
		}

		/// <summary>
		/// Only raises _errorOccured; nothing here ever clears it.
		/// </summary>
		public void SetError()
		{
			_errorOccured = true;
		}

		/// <summary>
		/// Resolves the calling user with WhoAmI and stores it in _whoAmIResponse. Recovery is tried in stages:
		/// a plain call, a retry after 200 ms, a retry under channelConstructorLock that rebuilds
		/// the channel with ConnectCRMServiceWithParameters(_initParams), and last a swap analysis followed by one more call.
		/// </summary>
		[MethodName("GetUserIdThreadSafe")]
		internal void GetUserIdThreadSafe()
		{
			// dbg is null whenever debugging is off, which is why most log calls below test both
			// DebuggingIsActive and dbg.
			IDebugger dbg = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging() : null;
			try
			{
				if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("called.");
				// Use the CrmSvc instance here as it's just created anyway to avoid unnecessary channel
				// allocations to CRM.
				var request = new WhoAmIRequest();
				if (Debugger.DebuggingIsActive)
					dbg.Information("_ServiceModelchannel.CallerId.");
				WhoAmIResponse response = null;
				try
				{
					// dbg is assigned to CrmService2011Handler.ThreadStaticDebugger before each
					// Execute in this method, except the call made after the lock.
					CrmService2011Handler.ThreadStaticDebugger = dbg;
					response =
						(WhoAmIResponse) CreateProxyInstance().Execute(request);

				}
				catch (Exception x1ex)
				{
					if (Debugger.DebuggingIsActive && dbg != null) dbg.Information("GetUserIdThreadSafe(1) called:" + x1ex.Message);
					
					if (x1ex is System.Web.Services.Protocols.SoapException)
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("SoapException Detail:" + ((System.Web.Services.Protocols.SoapException) x1ex).Detail
									 .OuterXml);
					if (x1ex.InnerException != null)
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("InnerException:" + x1ex.InnerException.Message);

					// With RetryOnConnectionError off, the first failure goes to the outer catch,
					// which logs it and rethrows only when Debugger.ThrowOnException is set.
					if (!ManagedConnection.Instance.RetryOnConnectionError)
					{
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("Rethrow.");
						throw x1ex;
					}
					if (Debugger.DebuggingIsActive && dbg != null)
						dbg.Information("Retrying:");
					try
					{
						// The only pause in the sequence: 200 ms before the second attempt, while
						// the later stages retry immediately.
						Thread.Sleep(200);
						CrmService2011Handler.ThreadStaticDebugger = dbg;
						response =
							(WhoAmIResponse)CreateProxyInstance().Execute(request);

					}
					catch (Exception x2ex)
					{
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("Retry failed." + x2ex.Message);
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("StackTrace:" + x2ex.Message);
						try
						{
							// New try is in lock(), outer exceptions dangerous!
							lock (channelConstructorLock)
							{
								try
								{
									CrmService2011Handler.ThreadStaticDebugger = dbg;
									response =
									(WhoAmIResponse)CreateProxyInstance().Execute(request);
								}
								catch
								{
									// The channel is rebuilt only when the attempt inside the lock
									// fails, and holding channelConstructorLock means no other
									// thread taking the same lock rebuilds it at the same moment.
									ConnectCRMServiceWithParameters(_initParams);
								}
							}

							// Runs after the lock is released even when the locked attempt
							// succeeded, so on success the request is executed twice and the
							// second response replaces the first.
							response =
							(WhoAmIResponse)CreateProxyInstance().Execute(request);
						}
						catch (Exception x3ex)
						{
							// The exception from the post-rebuild call goes to swap analysis, and
							// if the final call also fails, x3ex is thrown rather than the newer
							// error.
							SwapManager.AnalyzeSwapRequest(x3ex);
							try
							{
								CrmService2011Handler.ThreadStaticDebugger = dbg;
								response =
								(WhoAmIResponse)CreateProxyInstance().Execute(request);
							}
							catch
							{
								throw x3ex;
							}
							
						}
					}
				}
				// We also have to check the CallerProviderickCallerPropertiesID. If we are inside a plugin or workflow, all Webservice access is executed
				// with the Security Profile of the caller itself. Means, the code may live in one AD environment but
				// wants to use the SecurityProfileSettings of another environment to impersonate
				// against the first one. So we have to honor an overridden userid, too.
				if (_initParams.OverrideIFDImpersonate != Guid.Empty || _initParams.OverrideAdalWebAppImpersonate != Guid.Empty)
				{
					// Impersonation mode override always has the first priority. If acitvated, use this user, no matter what.
					var impId = _initParams.OverrideIFDImpersonate;
					// OverrideIFDImpersonate wins when both are set: with IFD = A and AdalWebApp =
					// B, impId is A, and B is used only when IFD is Guid.Empty.
					if (impId == Guid.Empty)
						impId = _initParams.OverrideAdalWebAppImpersonate;
					if (Debugger.DebuggingIsActive && dbg != null)
						dbg.Information("OverrideSecurityProfile to:" + impId);
					// Now clone the result.
					_whoAmIResponse = new ALVORIAWhoAmIResponse(response);
					// The override is applied to the wrapper after it is built from the service
					// response.
					_whoAmIResponse.OverrideUserId(impId);
					// Once again write the capsuled Version
					if (HttpContext.Current != null && HttpContext.Current.Session != null)
					{
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("Writing to session: " + _whoAmIResponse.UserId);
						// The session entry, keyed by "CrmUser_" plus the organisation name, is
						// written only on this override path and only when an HTTP session exists;
						// the else branch does not touch the session.
						HttpContext.Current.Session["CrmUser_" + _initParams.OrganisationName] =
							_whoAmIResponse;
					}
				}
				else
					_whoAmIResponse = new ALVORIAWhoAmIResponse(response);
				if (Debugger.DebuggingIsActive && dbg != null)
					dbg.Information("exited.");
			}
			catch (Exception ex)
			{
				// When Debugger.ThrowOnException is off, the failure is swallowed here and
				// _whoAmIResponse keeps whatever value it held before the call.
				if (Debugger.DebuggingIsActive && dbg != null)
				{
					dbg.Error(ex);
					System.Exception innerEx = ex.InnerException;
					while (innerEx != null)
					{
						dbg.InnerError(innerEx);
						innerEx = innerEx.InnerException;
					}

					dbg.LastException = ex;
				}
				// Catch exceptions here, Plugin will be cancelled finally
				if (Debugger.ThrowOnException) throw ex;
				if (Debugger.DebuggingIsActive && dbg != null)
					dbg.Information("exited.");
			}
			finally
			{
				if (Debugger.DebuggingIsActive && dbg != null)
					dbg.StopMemberDebugging();
			}
		}

			/// <summary>
			/// Returns ServiceProxy, while the fetch and WhoAmI paths in this class obtain their
			/// proxy from CreateProxyInstance.
			/// </summary>
			public IOrganizationService GetBaseProvider()
			{
				return ServiceProxy;
			}

			public DiscoveryServiceProxy GetDiscoveryServiceProxy()
			{
				return _discoveryProxy;
			}
			/// <summary>
			/// Sets the transaction currency first and then runs the query through
			/// f_fetchxml_direct, with its logging and retries.
			/// </summary>
			public string Fetch(string inQueryXml, Guid transactionCurrencyID)
			{
				this.SetTransactionCurrency(transactionCurrencyID);

				return this.f_fetchxml_direct(inQueryXml);
			}
			
			[MethodName("f_fetchxml_direct")]
			public string f_fetchxml_direct(string as_fetchxml)
			{
				var dbg = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging() : null;
				string result = string.Empty;
				try
				{
					bool directAccess = ManagedConnection.Instance.EnableCRMDirect;
					bool enableLogging = ManagedConnection.Instance.EnableFetchLogging;
					// The else binds to the inner if (enableLogging). With debugging on and fetch
					// logging off, only the first 80 characters are logged, so a 200-character
					// query logs characters 0–79 followed by "...".
					if (Debugger.DebuggingIsActive && dbg != null)
						if (enableLogging)
							dbg.Information("Request: "+ as_fetchxml);
					else
					{
						try
						{
							if(as_fetchxml!=null && as_fetchxml.Length>80)
								dbg.Information("Request: " + as_fetchxml.Substring(0, 80)+"...");
							else
								dbg.Information("Request: " + as_fetchxml);
						}
						catch
						{
						}
					}
					try
					{
						// this.Fetch(string) resolves to Fetch(string, bool, Guid?), so no
						// explicit impersonation or image resolution is requested.
						result = this.Fetch(as_fetchxml);
					}
					catch (ThreadAbortException)
					{
						// ThreadAbortException is rethrown as is, so an abort is never retried as
						// if it were a connection error.
						throw;
					}
					catch (Exception ex)
					{
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("f_fetchxml_direct(1) called:" + ex.Message);
						if (ex is System.Web.Services.Protocols.SoapException && Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("SoapException Detail: " +
								((System.Web.Services.Protocols.SoapException)ex).Detail.OuterXml);
						if (ex.InnerException != null && Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("InnerException:" + ex.InnerException.Message);
						if (!ManagedConnection.Instance.RetryOnConnectionError)
						{
							if (Debugger.DebuggingIsActive && dbg != null)
								dbg.Information("Rethrow.");
							throw ex;
						}
						if (Debugger.DebuggingIsActive && dbg != null)
							dbg.Information("Retrying fetch:");
						try
						{
							Thread.Sleep(200);
							result = this.Fetch(as_fetchxml);
						}
						catch (Exception retryEx)
						{
							if (Debugger.DebuggingIsActive && dbg != null)
							{
								dbg.Information("Fetch retry failed." + retryEx.Message);
								dbg.Information("Fetch StackTrace:" + retryEx.Message);
							}
							try
							{
								lock (channelConstructorLock)
								{
									try
									{
										result = this.Fetch(as_fetchxml);
									}
									catch
									{
										ConnectCRMServiceWithParameters(_initParams);
									}
								}
								result = this.Fetch(as_fetchxml);
							}
							catch (Exception swapEx)
							{
								// When the query contains name='…' with ManagedConnection's
								// PerUserFieldName, the error is rethrown without swap analysis or
								// a final attempt. The match is purely textual and needs the
								// single quotes exactly as written.
								if (as_fetchxml.IndexOf("name='" + ManagedConnection.Instance.InitParameters.PerUserFieldName + "'") > -1)
									throw swapEx;
								SwapManager.AnalyzeSwapRequest(swapEx);
								try
								{
									result = this.Fetch(as_fetchxml);
								}
								catch
								{
									throw swapEx;
								}
							}
						}
					}
					// Response logging mirrors the request logging: the full text when fetch
					// logging is on, otherwise at most 80 characters followed by "...".
					if (Debugger.DebuggingIsActive && dbg != null)
					{
						if (enableLogging)
							dbg.Information("Response:\r\n" + result);
						else
						{
							try
							{
								if (result != null && result.Length > 80)
									dbg.Information("Response: " + result.Substring(0, 80) + "...");
								else
									dbg.Information("Response:\r\n" + result);
							}
							catch
							{
							}
						}
					}
				}
				catch (System.Web.Services.Protocols.SoapException ex)
				{
					Debugger.UserDebugger.LastException = ex;
					if (Debugger.DebuggingIsActive && dbg != null)
					{
						dbg.Information("SoapException: " + ex.Message);
						dbg.Information("SoapException: " + ex.Detail.InnerXml);
					}
				}
				finally
				{
					if (Debugger.DebuggingIsActive)
						dbg.StopMemberDebugging();
				}
				return result;
			}
#region MultiVersionSupport

			/// <summary>
			/// Read by the main Fetch, which passes it to FetchMethods.Fetch and, on the recovery
			/// path, uses it to decide whether timing is appended and traced.
			/// </summary>
			public bool TraceFetchRuntime
			{
				get { return _traceFetchRuntime;}
				set { _traceFetchRuntime = value;}
			}
			
#endregion
			/// <summary>
			///     fetches the results for the fetch sent in
			/// </summary>
			/// <param name="inFetchXmlStatement">the fetch xml you want to execute</param>
			/// <returns>the results are in xml format</returns>
			[MethodName("Fetch")]
			public string Fetch(string inFetchXmlStatement,
				bool inResolveEntityImages = false, Guid? inImpersonateAsUser = null)
			{
				// Forwards to the main overload with a null external file handler.
				return Fetch(inFetchXmlStatement, null, inResolveEntityImages: inResolveEntityImages,
					inImpersonateAsUser: inImpersonateAsUser);
			}
			[MethodName("Fetch")]
			public string FetchAll(string inFetchXmlStatement)
			{
				// Sends an ExecuteFetchRequest through FetchAll.HandleFetchPaging with
				// ExecuteRequest as the executor and returns its FetchXmlResult. This bypasses
				// FetchMethods.Fetch and the channel-rebuild recovery.
				var req = new ExecuteFetchRequest();
				req.FetchXml = inFetchXmlStatement;

				if (Debugger.DebuggingIsActive)
					ManagedConnection.Instance.DebugMsg("Command is: ExecuteFetchRequest");

				return ALVORIA.CrmDataProvider.WebService.FetchAll.HandleFetchPaging(req,
					new Func<OrganizationRequest, OrganizationResponse>(this.ExecuteRequest)).FetchXmlResult;
			}
		/// <summary>
		///     fetches the results for the fetch sent in
		/// </summary>
		/// <param name="inFetchXmlStatement">the fetch xml you want to execute</param>
		/// <returns>the results are in xml format</returns>
		[MethodName("Fetch")]  
		public string Fetch(string inFetchXmlStatement, Func<object, object, Encoding, string> ExternalFileHandler,
				bool inResolveEntityImages = false, Guid? inImpersonateAsUser = null)
		{
			// Each attempt calls FetchMethods.Fetch with identical arguments and a fresh
			// CreateProxyInstance result. Item1 of the returned tuple is the XML the caller
			// receives.
			var dbg = Debugger.DebuggingIsActive ? Debugger.UserDebugger.StartMemberDebugging() : null;
			Tuple<string, string> fetchRes;
			string fetchResBody = null;
			// With ImpersonateCaller set, impUser is CrmUser.UserId, and an explicit
			// inImpersonateAsUser replaces it. With neither, impUser stays null.
			Guid? impUser = null;
			if (_initParams.ImpersonateCaller)
				impUser = CrmUser.UserId;
			if (inImpersonateAsUser.HasValue)
				impUser = inImpersonateAsUser.Value;
			fetchRes = null;
			string opTimeStamp = null;
			// The timestamps matter only when TraceFetchRuntime is on and the recovery path runs;
			// the first attempt records no timing.
			DateTime tstart = DateTime.Now;
			DateTime tstop = DateTime.Now;
			try
			{
				try
				{
					// Image resolution is on when the caller asks for it or
					// EnableGlobalFetchImageAwareness is set, and splitting, optimizer and retry
					// flags are read from ManagedConnection.Instance at each attempt.
					fetchRes = FetchMethods.Fetch(inFetchXmlStatement,
						this.CreateProxyInstance(),
						inResolveEntityImages || ManagedConnection.EnableGlobalFetchImageAwareness, impUser,
						TraceFetchRuntime,
						ManagedConnection.Instance.EnableFetchSplitting, ManagedConnection.Instance.UseFetchOptimizer,
						inRetryOnConnectionError: ManagedConnection.Instance.RetryOnConnectionError, inDebug: dbg,
						ExternalFileHandler: ExternalFileHandler);
					fetchResBody = fetchRes.Item1;
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch (Exception ex)
				{
					// This should never happen, as we are using the Retry mechanism in Fetch for the service channels
					// In the case that the CrmClient dll was updated recently the old channels cached in dal become invalid
					// and accessing them most likely fails with a EndpointNotFoundException:
					try
					{
						if (Debugger.DebuggingIsActive && dbg != null)
						{
							dbg.Information("Fetch failed: " + ex.Message);
							dbg.Information("Recovering... " + ex.Message);
						}
						// This is exactly the point where we have to code a sync retry in case the previous one failed.
						try
						{
							// As in the other paths, the channel is rebuilt only if the attempt
							// inside the lock fails, and the fetch runs again after the lock
							// either way.
							lock (channelConstructorLock)
							{
								try
								{
									fetchRes = FetchMethods.Fetch(inFetchXmlStatement,
										this.CreateProxyInstance(),
										inResolveEntityImages || ManagedConnection.EnableGlobalFetchImageAwareness, impUser,
										TraceFetchRuntime,
										ManagedConnection.Instance.EnableFetchSplitting, ManagedConnection.Instance.UseFetchOptimizer,
										inRetryOnConnectionError: ManagedConnection.Instance.RetryOnConnectionError, inDebug: dbg,
										ExternalFileHandler: ExternalFileHandler);
								}
								catch
								{
									ConnectCRMServiceWithParameters(_initParams);
								}
							}
							fetchRes = FetchMethods.Fetch(inFetchXmlStatement,
								this.CreateProxyInstance(),
								inResolveEntityImages || ManagedConnection.EnableGlobalFetchImageAwareness, impUser,
								TraceFetchRuntime,
								ManagedConnection.Instance.EnableFetchSplitting, ManagedConnection.Instance.UseFetchOptimizer,
								inRetryOnConnectionError: ManagedConnection.Instance.RetryOnConnectionError, inDebug: dbg,
								ExternalFileHandler: ExternalFileHandler);
						}
						catch (Exception reconnectEx)
						{
							// Swap analysis runs only after the locked stage and its follow-up
							// attempt have failed. If the last attempt also fails, reconnectEx is
							// rethrown to the recoveryEx catch.
							SwapManager.AnalyzeSwapRequest(reconnectEx);
							try
							{
								// While this retry runs, the channel's CallerId is set to the
								// current user and then set back to _currentUserId. If the fetch throws, the
								// reset is skipped and the channel keeps the user id.
								if (_initParams.ImpersonateCaller)
									CreateProxyInstance().CallerId = CrmUser.UserId;
								fetchRes = FetchMethods.Fetch(inFetchXmlStatement,
									this.CreateProxyInstance(),
									inResolveEntityImages || ManagedConnection.EnableGlobalFetchImageAwareness, impUser,
									TraceFetchRuntime,
									ManagedConnection.Instance.EnableFetchSplitting, ManagedConnection.Instance.UseFetchOptimizer,
									inRetryOnConnectionError: ManagedConnection.Instance.RetryOnConnectionError, inDebug: dbg,
									ExternalFileHandler: ExternalFileHandler);
								if (_initParams.ImpersonateCaller)
									CreateProxyInstance().CallerId = _currentUserId;
							}
							catch
							{
								throw reconnectEx;
							}
						}

						// opTimeStamp is handed to StopMemberDebugging in the finally block and is
						// set only on this recovery path with debugging active.
						if (Debugger.DebuggingIsActive && dbg != null)
						{
							if (fetchRes != null)
								opTimeStamp = "Result: " + fetchRes.ToString();
							else
								opTimeStamp = "Intertwined operations caused by an intented exception by SCM Code Checker.";
						}

						// Item2 only feeds the traced text. Elapsed time is appended to it, so 1.5
						// s gives TotalMilliSeconds 1500 and TotalTicks 15000000 at 100 ns per
						// tick, and it goes to Debugger.StaticDebugger before the return value is
						// set back to Item1.
						fetchResBody = fetchRes.Item2;
						if (TraceFetchRuntime)
						{
							tstop = DateTime.Now;
							fetchResBody += "\t\tTotalMilliSeconds: " + (tstop - tstart).TotalMilliseconds + "\t\tTotalTicks: " +
								(tstop - tstart).Ticks + Environment.NewLine;
							tstart = DateTime.Now;
							((IDebugger)Debugger.StaticDebugger).Information("Information Collected: " + Environment.NewLine + fetchResBody);
						}
						fetchResBody = fetchRes.Item1;
					}
					catch (Exception recoveryEx)
					{
						if (Debugger.DebuggingIsActive && dbg != null)
						{
							dbg.Error(recoveryEx);
							System.Exception innerEx = recoveryEx.InnerException;
							while (innerEx != null)
							{
								dbg.InnerError(innerEx);
								innerEx = innerEx.InnerException;
							}

							dbg.LastException = recoveryEx;
						}
						// With ThrowOnException off, a failed recovery returns null instead of
						// throwing, so callers of this overload must handle a null result.
						if (Debugger.ThrowOnException) throw recoveryEx;
						if (Debugger.DebuggingIsActive && dbg != null)
						{
							if (fetchRes != null)
								opTimeStamp = "Recovery failed after a partial result.";
							else
								opTimeStamp = "Recovery failed without result.";
						}
						fetchResBody = null;
					}
				}
			}
			finally
			{
				if (Debugger.DebuggingIsActive && dbg != null)
					dbg.StopMemberDebugging(opTimeStamp);
			}

			// Returns Item1 after a successful attempt, or null when recovery failed and
			// exceptions are suppressed.
			return fetchResBody;
		}
	}
}

/*
 * Runs Dynamics CRM FetchXML queries through an organization proxy and post-processes the XML
 * result. Fetch chooses a path. Statements carrying the ex_process_webrequest tag, or needing
 * annotation link splitting, go to QueryPart.DeepFetch. All other statements are optimized,
 * optionally extended for image and file columns, and executed with optional impersonation. A
 * distinct query that fails with the grouping-size error is split into smaller queries, and their
 * results are merged back by record id or by row position. The result then passes through image
 * and file resolution over the Web API, multi-select picklist label expansion,
 * FetchFiles.PostProcessFetch and FetchExternal.PostProcessExternalLink. Version and picklist
 * metadata lookups are cached in static dictionaries that live for the whole process, and the XML
 * search helpers at the end serve both query rewriting and merging.
 */
using ALVORIA.CrmDataProvider.PerfectCoding;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SSFieldDef;
using ALVORIA.CrmDataProvider.WebApi.CRM;
using ALVORIA.CrmDataProvider.WebApi.CRM.JSON;
using System.IO;
using System.Xml.Linq;
using System.Reflection;
using ALVORIA.CrmDataProvider.Titan.Settings;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using System.Text;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Crm.Sdk.Messages;
using System.Collections.Specialized;
using Microsoft.Xrm.Sdk.Metadata;
using ALVORIA.CrmDataProvider.WebService;

namespace ALVORIA.CrmDataProvider.WebService
{
	public class FetchMethods
	{
		/// <summary>
		/// enabled is 0, so default(eIntegratedFileFetch) is enabled, while the IntegratedFileFetch
		/// property below starts as disabled.
		/// </summary>
		public enum eIntegratedFileFetch
		{
			enabled = 0
		   ,
			disabled
		}

		#region Fields

		/// <summary>
		/// Stays null until GetMaxDebugResultFieldLength reads the setting successfully; being
		/// static, that one value then serves every later call in the process.
		/// </summary>
		private static Nullable<Int32> _MaxDebugResultFieldLength = null;

		/// <summary>
		/// Lower-cased entity names for which the split fetch uses the generic name "entity" (id
		/// attribute) or TankConst.EntityId (merge key) instead of the entity's own name.
		/// </summary>
		internal static List<String> LogicalNameSuffixes = new List<string> { TankConst.xtz_country.ToLower()
			                                                                 , TankConst.xtz_iso_country_code.ToLower()
			                                                                 , TankConst.xtz_locale.ToLower()
			                                                                 , TankConst.xtz_nuts001.ToLower()
			                                                                 , TankConst.xtz_nuts002.ToLower()
			                                                                 , TankConst.xtz_nuts003.ToLower()
			                                                                 , TankConst.xtz_nuts007.ToLower()
			                                                                 , TankConst.alvoria_webinteractionvar.ToLower()
			                                                                 , TankConst.xtz_interactionvarsettings_file.ToLower()
			                                                                 , TankConst.xtz_dialogue_logo_file.ToLower()
			                                                                 , TankConst.xtz_dialogue_media_file.ToLower()
			                                                                 , TankConst.xtz_location_logo_file.ToLower()
			                                                                 , TankConst.xtz_contentbindingvalue_file.ToLower()
			                                                                 , TankConst.xtz_print2fax_file.ToLower()
			                                                                 , TankConst.xtz_print2pdf_file.ToLower()
			                                                                 , TankConst.xtz_print2print_file.ToLower()
			                                                                 , TankConst.xtz_alvoria_variable_locked_document.ToLower()
		};

		/// <summary>
		/// Optional character map applied to the result only when entity images are resolved: a key
		/// mapped to null is dropped, a key mapped to a character is replaced by it. It stays null
		/// unless set from outside this class.
		/// </summary>
		public static Dictionary<Char, char?> UnprintableCharacters = null;

		/// <summary>
		/// Passed by Fetch to PreProcessFetchImageAttributes as its list of confirmed entities.
		/// </summary>
		internal static List<String> NotesAttachmentLogicalNames = new List<string> { TankConst.DocumentAttachment
																   , TankConst.Document
																   , TankConst.FileAttachment
		};

		/// <summary>
		/// Cache for the CRM versions
		/// </summary>
		private static Dictionary<Uri, Version> CRMVersionCache = new System.Collections.Generic.Dictionary<Uri, Version>();

		public static eIntegratedFileFetch IntegratedFileFetch { get; set; } = eIntegratedFileFetch.disabled;

		/// <summary>
		/// Server versions cached per proxy object for the interface overload of
		/// SuppressODataValueTag; a ConcurrentDictionary, so parallel lookups for different proxies
		/// don't need a lock.
		/// </summary>
		private static ConcurrentDictionary<IPTMOrganizationProxy, Version> _OrganizationVersionCache = new ConcurrentDictionary<IPTMOrganizationProxy, Version>();

		/// <summary>
		/// Attribute metadata cached per entity, attribute and proxy hash code, with no expiry;
		/// every read and write goes through _UsedPickListAttributesLock.
		/// </summary>
		private static System.Collections.Generic.Dictionary<String, AttributeMetadata> _UsedPickListAttributes = new Dictionary<string, AttributeMetadata>();

		/// <summary>
		/// Guards _UsedPickListAttributes; ReadPickListMetaData holds it for the whole lookup,
		/// including the metadata request to the server.
		/// </summary>
		private static Object _UsedPickListAttributesLock = new Object();
		#endregion

		#region Properties

		#endregion

		#region Methods

		/// <summary>
		/// Returns the length above which leaf values are cut in the debug dump of
		/// PostProcessImageLinks, read from the global setting xtz_traceprintfieldmaxlength with
		/// 100 as the setting default.
		/// </summary>
		public static Int32 GetMaxDebugResultFieldLength(Func<QueryBase, EntityCollection> dataReader, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debug)
		{
			try
			{
				// The setting is read once and cached; when the read throws, nothing is cached and
				// the next call tries again.
				if (!_MaxDebugResultFieldLength.HasValue)
				{
					_MaxDebugResultFieldLength = SimpleSettings.RetrieveSingleSettingsKeyGlobalDelegated("xtz_traceprintfieldmaxlength", dataReader, 100, debug);
				}

				return _MaxDebugResultFieldLength.Value;
			}
			catch { }

			// Any failure, including a failed settings read, falls back to 100 characters.
			return 100;
		}

		/// <summary>
		/// Decides the OData value-tag handling from the server version, caching the version per
		/// proxy object; the decision itself comes from FetchFiles.SuppressODataValueTagExternal.
		/// PostProcessImageLinks reaches this overload because it holds the proxy as the interface
		/// type.
		/// </summary>
		private static Boolean SuppressODataValueTag(IPTMOrganizationProxy inServiceProxy, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null)
		{
			if (inServiceProxy == null)
			{
				return false;
			}

			// Assumed version when both version requests fail.
			Version version = new Version(9, 0); //CRM 2016
			Version cachedVersion;
			// A cache hit skips the server round trip entirely.
			Boolean cachedResult                 = _OrganizationVersionCache.TryGetValue(inServiceProxy, out cachedVersion);
			if (cachedResult)
			{
				version = cachedVersion;
			}
			if (!cachedResult)
			{
				// The RetrieveVersionRequest is sent a second time after a failure; only the first
				// error is logged as "Debug", the second as "SoapRetryDebug".
				try
				{
					var response = ((RetrieveVersionResponse)inServiceProxy.Execute(new Microsoft.Crm.Sdk.Messages.RetrieveVersionRequest()))?.Version ?? "8";
					version      = new Version(response);
				}
				catch (Exception ex)
				{
					if (inDebug != null)
					{
						inDebug.Error("Debug", ex);
					}

					try
					{
						var response = ((RetrieveVersionResponse)inServiceProxy.Execute(new Microsoft.Crm.Sdk.Messages.RetrieveVersionRequest()))?.Version ?? "8";
						version      = new Version(response);
					}
					catch (Exception versionEx)
					{
						if (inDebug != null)
						{
							inDebug.Error("SoapRetryDebug", versionEx);
						}
					}
				}

				// The version is cached even when both requests failed, so the default 9.0 then
				// sticks for this proxy and the server is not asked again.
				_OrganizationVersionCache.AddOrUpdate(inServiceProxy, version, (keyProxy, oldVersion) => version);
			}
			// With a null proxy the method has already returned false, so no version is looked up.
			return FetchFiles.SuppressODataValueTagExternal(version);
		}

		/// <summary>
		/// Same version lookup as above, but cached by the proxy's EndpointUri in CRMVersionCache
		/// and decided by FetchFiles.FileFetchHandlingRequired. Fetch reaches this overload because
		/// it passes the proxy cast to the concrete type, which is null for other
		/// IPTMOrganizationProxy implementations.
		/// </summary>
		private static Boolean SuppressODataValueTag(ALVORIAOrganizationProxy inServiceProxy, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null)
		{
			if (inServiceProxy == null)
			{
				return false;
			}

			Version version = new Version(9, 0); //CRM 2016
			try
			{
				// Keying on the endpoint lets several proxy objects for the same server share one
				// cached version.
				var uri = ((ALVORIAOrganizationProxy)inServiceProxy).EndpointUri;
				// The check and the Add are separate steps; a version found by the retry in the
				// catch block below is used but not cached.
				if (!CRMVersionCache.ContainsKey(uri))
				{
					var response = ((RetrieveVersionResponse)((IPTMOrganizationProxy)inServiceProxy).Execute(new Microsoft.Crm.Sdk.Messages.RetrieveVersionRequest()))?.Version ?? "8";
					version      = new Version(response);
					CRMVersionCache.Add(uri, version);
				}
				else
				{
					version = CRMVersionCache[uri];
				}
			}
			catch (Exception ex)
			{
				if (inDebug != null)
				{
					inDebug.Error("Debug", ex);
				}

				try
				{
					var response = ((RetrieveVersionResponse)((IPTMOrganizationProxy)inServiceProxy).Execute(new Microsoft.Crm.Sdk.Messages.RetrieveVersionRequest()))?.Version ?? "8";
					version      = new Version(response);
				}
				catch (Exception versionEx)
				{
					if (inDebug != null)
					{
						inDebug.Error("SoapRetryDebug", versionEx);
					}
				}
			}
			// Returns the FileFetchHandlingRequired decision, not the value-tag decision the
			// method name suggests; Fetch uses it to decide whether to run
			// FetchFiles.PreProcFetch.
			return FetchFiles.FileFetchHandlingRequired(version);
		}

		/// <summary>
		/// Shares CRMVersionCache with the overload above, so whichever runs first for an endpoint
		/// fills the cache for both; the decision comes from
		/// FetchFiles.RequestRequireFileFetchHandling.
		/// </summary>
		private static Boolean JsonHandlingRequired(ALVORIAOrganizationProxy inServiceProxy, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null)
		{
			if (inServiceProxy == null)
			{
				return false;
			}

			Version version = new Version(9, 0); //CRM 2016
			try
			{
				Uri uri = inServiceProxy.EndpointUri;
				if (!CRMVersionCache.ContainsKey(uri))
				{

					String response = ((RetrieveVersionResponse)((IPTMOrganizationProxy)inServiceProxy).Execute(new Microsoft.Crm.Sdk.Messages.RetrieveVersionRequest()))?.Version ?? "8";
					version         = new Version(response);
					CRMVersionCache.Add(uri, version);
				}
				else
				{
					version = CRMVersionCache[uri];
				}
			}
			catch (Exception ex)
			{
				if (inDebug != null)
				{
					inDebug.Error("Debug", ex);
				}

				try
				{
					String response = ((RetrieveVersionResponse)((IPTMOrganizationProxy)inServiceProxy).Execute(new Microsoft.Crm.Sdk.Messages.RetrieveVersionRequest()))?.Version ?? "8";
					version         = new Version(response);
				}
				catch (Exception versionEx)
				{
					if (inDebug != null)
					{
						inDebug.Error("SoapRetryDebug", versionEx);
					}
				}
			}
			// Fetch combines this result with QueryPart.RequiresAnnotationLinkEntitySplitting to
			// pick the DeepFetch path.
			return FetchFiles.RequestRequireFileFetchHandling(version);
		}

		/// <summary>
		/// Executes the specified fetch based on the supplied connection.
		/// </summary>
		/// <param name="inFetchXmlStatement"></param>
		/// <param name="inServiceProxy"></param>
		/// <param name="inResolveEntityImages"></param>
		/// <param name="inImpersonateAsUser"></param>
		/// <param name="inTraceFetchRuntime"></param>
		/// <param name="inEnableFetchSplitting"></param>
		/// <param name="inEnableFetchOptimizing"></param>
		/// <param name="inRetryOnConnectionError"></param>
		/// <param name="inDebug"></param>
		/// <param name="ExternalFileHandler"></param>
		/// <returns><see cref="Tuple"/>(fetch result, fetch runtime caption)</returns>
		public static Tuple<String, String> Fetch(String inFetchXmlStatement, OrganizationServiceProxy inServiceProxy, Boolean inResolveEntityImages = false, Guid? inImpersonateAsUser = null, Boolean inTraceFetchRuntime = false, Boolean inEnableFetchSplitting = true, Boolean inEnableFetchOptimizing = true, Boolean inRetryOnConnectionError = false, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null, Func<object, object, System.Text.Encoding, string> ExternalFileHandler = null)
		{
			// Wraps the SDK proxy and casts the wrapper to the interface so that the main overload
			// below is chosen and not this one again.
			return Fetch(inFetchXmlStatement, (IPTMOrganizationProxy)new ALVORIAOrganizationProxy(inServiceProxy), inResolveEntityImages, inImpersonateAsUser, inTraceFetchRuntime, inEnableFetchSplitting, inEnableFetchOptimizing, inRetryOnConnectionError, inDebug, ExternalFileHandler);
		}

		/// <summary>
		/// Executes the specified fetch based on the supplied connection.
		/// </summary>
		/// <param name="inFetchXmlStatement"></param>
		/// <param name="inServiceProxy"></param>
		/// <param name="inResolveEntityImages"></param>
		/// <param name="inImpersonateAsUser"></param>
		/// <param name="inTraceFetchRuntime"></param>
		/// <param name="inEnableFetchSplitting"></param>
		/// <param name="inEnableFetchOptimizing"></param>
		/// <param name="inRetryOnConnectionError"></param>
		/// <param name="inDebug"></param>
		/// <param name="ExternalFileHandler"></param>
		/// <returns><see cref="Tuple"/>(fetch result, fetch runtime caption)</returns>
		public static Tuple<String, String> Fetch(String inFetchXmlStatement, IOrganizationService inServiceProxy, Boolean inResolveEntityImages = false, Guid? inImpersonateAsUser = null, Boolean inTraceFetchRuntime = false, Boolean inEnableFetchSplitting = true, Boolean inEnableFetchOptimizing = true, Boolean inRetryOnConnectionError = false, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null, Func<object, object, System.Text.Encoding, string> ExternalFileHandler = null)
		{
			// Same wrapping as the OrganizationServiceProxy overload, for any
			// IOrganizationService.
			return Fetch(inFetchXmlStatement, (IPTMOrganizationProxy)new ALVORIAOrganizationProxy(inServiceProxy), inResolveEntityImages, inImpersonateAsUser, inTraceFetchRuntime, inEnableFetchSplitting, inEnableFetchOptimizing, inRetryOnConnectionError, inDebug, ExternalFileHandler);
		}

		/// <summary>
		/// Executes the specified fetch based on the supplied connection.
		/// </summary>
		/// <param name="inFetchXmlStatement"></param>
		/// <param name="inServiceProxy"></param>
		/// <param name="inResolveEntityImages"></param>
		/// <param name="inImpersonateAsUser"></param>
		/// <param name="inTraceFetchRuntime"></param>
		/// <param name="inEnableFetchSplitting"></param>
		/// <param name="inEnableFetchOptimizing"></param>
		/// <param name="inRetryOnConnectionError"></param>
		/// <param name="inDebug"></param>
		/// <param name="ExternalFileHandler"></param>
		/// <returns><see cref="Tuple"/>(fetch result, fetch runtime caption)</returns>
		public static Tuple<String, String> Fetch(String inFetchXmlStatement, IPTMOrganizationProxy inServiceProxy, Boolean inResolveEntityImages = false, Guid? inImpersonateAsUser = null, Boolean inTraceFetchRuntime = false, Boolean inEnableFetchSplitting = true, Boolean inEnableFetchOptimizing = true, Boolean inRetryOnConnectionError = false, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null, Func<object, object, System.Text.Encoding, string> ExternalFileHandler = null)
		{
			// Inner failures either return null or are rethrown; this outer try wraps whatever
			// escapes into one exception that carries the fetch statement.
			try
			{
				// Holds the rewritten statement and the alias map from PreProcFetch; the alias
				// list is later handed to every FetchFiles.PostProcessFetch call and is null when
				// preprocessing was skipped or failed.
				Tuple<String, List<AliasMap>> AliasedExcecutionData = null;
				try
				{
					// The cast yields null for proxies that are not the concrete wrapper type, and
					// the called method then returns false, so preprocessing is skipped.
					if (SuppressODataValueTag((inServiceProxy as ALVORIAOrganizationProxy), inDebug))
					{
						AliasedExcecutionData = FetchFiles.PreProcFetch(ref inFetchXmlStatement);
						Int32? AliasRecords   = AliasedExcecutionData?.Item2?.Count ?? 0;

						// Beyond whatever PreProcFetch changed through its ref argument, the
						// statement is replaced only when at least one alias record came back;
						// zero records keep the current statement.
						if ((AliasRecords ?? 0) > 0)
						{
							inFetchXmlStatement = AliasedExcecutionData.Item1;
						}
					}
				}
				catch (Exception ex)
				{
					if (inDebug != null)
					{
						inDebug.Error("PreProcFetchError", ex);
					}
				}

				// Web-request statements bypass optimizing, splitting and image resolution; their
				// runtime caption is always empty.
				if ((inFetchXmlStatement ?? "").Like("*<ex_process_webrequest*"))
				{
					Boolean sendingInputFetch = true;

					// An input_fetch element inside the statement switches sendingInputFetch off
					// for DeepFetch.
					if ((inFetchXmlStatement ?? "").Like("*<input_fetch*"))
					{
						sendingInputFetch = false;
					}

					var resultExt = QueryPart.DeepFetch(inFetchXmlStatement, inServiceProxy, inResolveEntityImages, inImpersonateAsUser, inTraceFetchRuntime, inEnableFetchSplitting, inEnableFetchOptimizing, inRetryOnConnectionError, inDebug, sendingInputFetch, false);
					try
					{
						// Post-processing errors are swallowed here, so the unprocessed DeepFetch
						// result still goes on to external-link processing.
						resultExt = FetchFiles.PostProcessFetch(query => inServiceProxy.RetrieveMultiple(query), ref resultExt, AliasedExcecutionData?.Item2, inDebug);
					}
					catch { }
					resultExt = FetchExternal.PostProcessExternalLink(ref resultExt, ref inFetchXmlStatement, null, ExternalFileHandler, inDebug);
					return new Tuple<String, String>(resultExt, String.Empty);
				}
				// Second bypass: the server version demands file-fetch handling and the statement
				// needs annotation link-entity splitting; both conditions must hold.
				if (JsonHandlingRequired(inServiceProxy as ALVORIAOrganizationProxy, inDebug) && QueryPart.RequiresAnnotationLinkEntitySplitting(inFetchXmlStatement))
				{
					var jResult = QueryPart.DeepFetch(inFetchXmlStatement, inServiceProxy, inResolveEntityImages, inImpersonateAsUser, inTraceFetchRuntime, inEnableFetchSplitting, inEnableFetchOptimizing, inRetryOnConnectionError, inDebug, true, true);
					try
					{
						jResult = FetchFiles.PostProcessFetch(query => inServiceProxy.RetrieveMultiple(query), ref jResult, AliasedExcecutionData?.Item2, inDebug);
					}
					catch { }
					jResult = FetchExternal.PostProcessExternalLink(ref jResult, ref inFetchXmlStatement, null, ExternalFileHandler, inDebug);
					return new Tuple<String, String>(jResult, String.Empty);
				}
				// now and then bracket each traced step; every trace entry records the time since
				// the previous now and then resets now.
				String fetchRuntime = String.Empty;
				DateTime now        = DateTime.Now;
				DateTime then       = DateTime.Now;
				Guid callerId       = Guid.Empty;
				ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = inDebug;
				// A member debugger is started only when debugging is active and the caller passed
				// none; the finally block at the end stops whichever debugger is set, including
				// one passed in by the caller.
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger == null)
				{
					debugger = ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger.StartMemberDebugging("Fetch", (String)null);
				}
				else if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information("Fetch already has an debugger. Preparation for FetchMain done.");
				}
				String requestResultSummary = String.Empty;
				String result               = null;
				try
				{
					if (inTraceFetchRuntime)
					{
						then         = DateTime.Now;
						// Example entry: a step of 12.5 ms appends "12.5 (-> 125000" and a line
						// break, since one tick is 100 ns.
						fetchRuntime = String.Concat(fetchRuntime, (then - now).TotalMilliseconds, @" (-> ", (then - now).Ticks, Environment.NewLine);
						now          = DateTime.Now;
					}
					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
					{
						debugger.Information("FetchXmlStatement: " + inFetchXmlStatement);
					}
					if (inTraceFetchRuntime)
					{
						then         = DateTime.Now;
						fetchRuntime = String.Concat(fetchRuntime, "Post-Fetch fetch list: ", (then - now).TotalMilliseconds, @" (-> ", (then - now).Ticks, Environment.NewLine);
						now          = DateTime.Now;
					}
					var request = new ExecuteFetchRequest();
					// The optimizer may rewrite the statement through ref, and every later step
					// (image preprocessing, splitting, image resolution, external links) uses the
					// optimized text.
					if (inEnableFetchOptimizing)
					{
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Fetching Optimizing...");
						}
						FetchOptimizer.OptimizeFetchXml(ref inFetchXmlStatement);
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Fetching Optimizing done.");
						}
					}
					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
					{
						debugger.Information("Fetch preproc done.");
					}
					if (inResolveEntityImages)
					{
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Preprocessing Fetchstatement for Images...");
						}
						// Runs before request.FetchXml is assigned, so the added filename and
						// image columns are part of the request that is sent.
						inFetchXmlStatement = PreProcessFetchImageAttributes(inFetchXmlStatement, NotesAttachmentLogicalNames);
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Preprocessing Fetchstatement for Images done.");
						}
					}
					// From here on the request text is fixed; the split path builds its own
					// requests from the XML document instead.
					request.FetchXml = inFetchXmlStatement;
					ExecuteFetchResponse response = null;
					if (inTraceFetchRuntime)
					{
						then         = DateTime.Now;
						fetchRuntime = String.Concat(fetchRuntime, "Post-Fetch request initialized: ", (then - now).TotalMilliseconds, @" (-> ", (then - now).Ticks, Environment.NewLine);
						now          = DateTime.Now;
					}

					try
					{
						// The previous CallerId is saved so it can be restored after the fetch.
						// The restore in the finally block also runs when an exception leaves this block.
						if (inImpersonateAsUser.HasValue)
						{
							callerId = inServiceProxy.CallerId;
							inServiceProxy.CallerId = inImpersonateAsUser.Value;
						}
						if (inTraceFetchRuntime)
						{
							then         = DateTime.Now;
							fetchRuntime = String.Concat(fetchRuntime, "Post-Fetch impersonated as .....: ", (then - now).TotalMilliseconds, @" (-> ", (then - now).Ticks, Environment.NewLine);
							now          = DateTime.Now;
						}

						try
						{
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("inEnableFetchSplitting: " + inEnableFetchSplitting.ToString());
								debugger.Information("inFetchXmlStatement.ToLower().Contains(\"distinct='true'\"): " + inFetchXmlStatement.ToLower().Contains("distinct='true'").ToString());
								debugger.Information("!inFetchXmlStatement.ToLower().Contains(\"sum('\"): " + (!inFetchXmlStatement.ToLower().Contains("sum(")).ToString());
							}
							// executed becomes true only when the first attempt failed with the
							// grouping-size error, which sends control into the split logic;
							// requestDone turns false only after a successful first attempt, so
							// the fallback execute further down is skipped.
							Boolean executed = false;
							var requestDone  = true;

							// manche select-Statements gehen nicht ohne Splitting
							if (inEnableFetchSplitting && inFetchXmlStatement.ToLower().Contains("distinct='true'") && (!inFetchXmlStatement.ToLower().Contains("sum(")))
							{
								// First attempt for a splittable statement: the condition above
								// requires splitting enabled, a lower-cased distinct='true' and no
								// "sum(" in the statement.
								try
								{
									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("TryExecuteFetch");
									}
									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch1");
									}
									response = (ExecuteFetchResponse)inServiceProxy.Execute(request);
									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch2");
									}
									requestDone = false;
								}
								catch (Exception ex)
								{
									// Only this server message, compared case-insensitively, leads
									// to splitting; any other error is rethrown to the handler
									// below, which executes the request once more.
									if (ex.Message.ToLower().Contains("not supported - Query Grouping has been broken up because the size of its dataset exceeded maximum allowable size.".ToLower()))
									{
										executed = true;
									}
									else
									{
										throw;
									}
								}
							}
							if (executed)
							{
								if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
								{
									debugger.Information("Fetch3.0.0: Keine Aufteilung durchgeführt. Exception: \"not supported - Query Grouping has been broken up because the size of its dataset exceeded maximum allowable size.\"");
								}
								Dictionary<System.Xml.XmlDocument, List<String>> modifiedParts = new Dictionary<System.Xml.XmlDocument, List<String>>();

								// The split works on a parsed copy of the statement; the request
								// object keeps the unsplit text for the fallback paths.
								var src = new XmlDocument();
								src.LoadXml(inFetchXmlStatement);
								if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
								{
									debugger.Information("Fetch3.0.0.1: hasDebug");
								}

								// Counts elements named "distinct" anywhere in the statement;
								// fewer than 10 means no split, and the whole request is executed
								// once more unchanged.
								var anodes = FindNodes("distinct", src.ChildNodes);
								if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
								{
									debugger.Information("Fetch3.0.0.2: " + anodes.Count);
								}
								if (anodes.Count >= 10)
								{
									XmlNode parentEntityNode = null;
									try
									{
										// Takes the first entity element in document order as the
										// root entity whose id the merge below relies on.
										parentEntityNode = FindNodes("entity", src.ChildNodes)[0];

										// When the root entity has no primaryidfield child, an
										// attribute named entity name plus "id" is added unless it
										// already exists, e.g. entity "contact" gets "contactid";
										// names in LogicalNameSuffixes use "entityid".
										if (parentEntityNode != null && FindNodeFlat("primaryidfield", parentEntityNode.ChildNodes) == null)
										{
											var entName = parentEntityNode.Attributes["name"].Value.ToLower();
											if (LogicalNameSuffixes.Contains(entName))
											{
												entName = "entity";
											}
											var IdFieldNode = FindNodeByNameAndAttribute("name", entName + "id", "attribute", parentEntityNode.ChildNodes);
											if (IdFieldNode == null)
											{
												IdFieldNode = src.CreateElement("attribute");
												var attr    = src.CreateAttribute("name");
												attr.Value = entName + "id";
												IdFieldNode.Attributes.Append(attr);
												parentEntityNode.AppendChild(IdFieldNode);
											}
										}
									}
									catch { }

									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch: prim ID setzen exec");
									}
									// Maps each group's key node to its weight; isSubLinkEntity is
									// declared outside the loop, so once set it stays set for the
									// following distinct nodes.
									Dictionary<XmlNode, Int32> distinctNodes = new Dictionary<XmlNode, int>();
									bool isSubLinkEntity                     = false;

									foreach (var node in anodes)
									{
										var newNode = node;
										XmlNode firstNonDistinctParent = null;

										// Walks up to the document root; each entity ancestor
										// overwrites firstNonDistinctParent, so the group key ends
										// up as the outermost entity ancestor met.
										while (newNode.ParentNode != null)
										{
											if (newNode.ParentNode.Name == "entity")
											{
												isSubLinkEntity        = true;
												firstNonDistinctParent = newNode.ParentNode;
											}
											newNode = newNode.ParentNode;
										}

										// A distinct node with no entity ancestor is its own group
										// key.
										if (firstNonDistinctParent == null)
										{
											firstNonDistinctParent = node;
										}

										// A new group starts with weight 1 and gets an xtzguid
										// marker attribute holding a fresh Guid, so the same node
										// can be found again in cloned documents.
										if (!distinctNodes.ContainsKey(firstNonDistinctParent))
										{
											distinctNodes.Add(firstNonDistinctParent, 1);
											var id = src.CreateAttribute("xtzguid");
											id.Value = Guid.NewGuid().ToString();
											firstNonDistinctParent.Attributes.Append(id);
										}
										// While isSubLinkEntity is set, every distinct node adds 1
										// to its group's weight, including the one that just
										// created the group.
										if (isSubLinkEntity)
										{
											distinctNodes[firstNonDistinctParent]++;
										}
										// A group weighing more than 10 cannot fit into one part;
										// the ArgumentException is caught by the handler below,
										// which executes the unsplit request once more.
										if (distinctNodes[firstNonDistinctParent] > 10)
										{
											if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
											{
												debugger.Information("Fetch: Splitting abbruch, zu viele Abfragen");
											}
											throw new ArgumentException("Cannot perform split fetch, more than 10 fetches required.");
										}
									}

									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch3.0.0.3.2");
									}

									// Groups already placed in earlier parts; each new clone
									// removes them first.
									var removedDistinctNodes = new List<XmlNode>();

									// Builds one part per pass. Example: weights 4, 5 and 3 give
									// part one with 4 + 5 = 9 (adding 3 would make 12) and part
									// two with 3. No group exceeds 10, so each pass takes at least
									// one group and the loop ends.
									while (distinctNodes.Keys.Count > 0)
									{
										var srcc = new XmlDocument();
										// Each part starts as a full copy of the marked statement,
										// so content outside any group appears in every part.
										srcc.LoadXml(src.OuterXml);

										foreach (var node in removedDistinctNodes)
										{
											var nodetoRemove = FindNodeByAttribute("xtzguid", node.Attributes["xtzguid"].Value, srcc.ChildNodes);
											if (nodetoRemove.ParentNode != null)
											{
												nodetoRemove.ParentNode.RemoveChild(nodetoRemove);
											}
										}

										var curGuids = new List<String>();
										var curCount = 0;

										// Takes groups in the order the dictionary yields its
										// keys, for as long as the running weight stays at or
										// below 10.
										while (distinctNodes.Count > 0 && curCount + distinctNodes[distinctNodes.Keys.FirstOrDefault()] <= 10)
										{
											var curNode = distinctNodes.Keys.FirstOrDefault();
											curGuids.Add(curNode.Attributes["xtzguid"].Value);
											removedDistinctNodes.Add(curNode);
											curCount += distinctNodes[curNode];
											distinctNodes.Remove(curNode);
										}

										// Groups not yet placed are removed from this clone,
										// leaving it with just its own groups and the ungrouped
										// content.
										foreach (var node in distinctNodes.Keys)
										{
											var nodetoRemove = FindNodeByAttribute("xtzguid", node.Attributes["xtzguid"].Value, srcc.ChildNodes);
											if (nodetoRemove.ParentNode != null)
											{
												nodetoRemove.ParentNode.RemoveChild(nodetoRemove);
											}
										}

										// The dictionary key is the part document and the value is
										// the list of marker Guids still present in it.
										modifiedParts.Add(srcc, curGuids);
									}

									var query = new List<String>();
									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch: Part generation exec");
									}
									foreach (var part in modifiedParts)
									{
										foreach (var guid in part.Value)
										{
											// Strips the xtzguid markers from the kept groups so
											// the marker attribute is not sent to the server.
											var nodetoRemove = FindNodeByAttribute("xtzguid", guid, part.Key.ChildNodes);
											nodetoRemove.Attributes.Remove(nodetoRemove.Attributes["xtzguid"]);
										}

										// The document's InnerXml is its serialized content, which
										// becomes the part's FetchXML.
										var modQuery = part.Key.InnerXml;

										if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
										{
											debugger.Information("Fetch3: FetchXml-query: " + modQuery);
										}

										var modrequest = new ExecuteFetchRequest();
										if (inEnableFetchOptimizing)
										{
											if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
											{
												debugger.Information("Fetching Optimizing split...");
											}
											FetchOptimizer.OptimizeFetchXml(ref modQuery);
											if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
											{
												debugger.Information("Fetching Optimizing split done.");
											}
										}
										modrequest.FetchXml = modQuery;

										ExecuteFetchResponse modrsp = null;
										try
										{
											if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
											{
												debugger.Information("Fetch3.1: Executing Fetch...");
											}
											modrsp = (ExecuteFetchResponse)inServiceProxy.Execute(modrequest);
											if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
											{
												debugger.Information("Fetch3.1: Executing Fetch done.");
											}

											// In the split path image resolution and multi-select
											// processing run per part before merging; in the
											// unsplit path they run once on the final result.
											if (inResolveEntityImages)
											{
												if (inTraceFetchRuntime)
												{
													then         = DateTime.Now;
													fetchRuntime = fetchRuntime + " : PostFetch ExecuteFetch- runtime.";
													now          = DateTime.Now;
												}

												if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
												{
													debugger.Information("Fetch Response: " + modrsp.FetchXmlResult);
												}
												var modxrslt = PostProcessImageLinks(modrsp.FetchXmlResult, modQuery, inServiceProxy, debugger);
												if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
												{
													debugger.Information("Fetch3.3: PostProcessImageLinks nach Erstellung: " + modxrslt);
												}

												if (inTraceFetchRuntime)
												{
													then         = DateTime.Now;
													fetchRuntime = fetchRuntime + " : PostProcessImageLinks- runtime.";
													now          = DateTime.Now;
												}

												try
												{
													modxrslt = PostProcessMultiSelectPicklist(modxrslt, modQuery, inServiceProxy, debugger);
												}
												catch { }

												query.Add(modxrslt);
											}
											else
											{
												if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
												{
													debugger.Information("Fetch Response: " + modrsp.FetchXmlResult);
												}
												var strModrsp = modrsp.FetchXmlResult;
												try
												{
													strModrsp = PostProcessMultiSelectPicklist(strModrsp, modQuery, inServiceProxy, debugger);
												}
												catch { }

												query.Add(strModrsp);
											}
										}
										catch (Exception ex)
										{
											// A failing part is wrapped and leaves the split; the
											// handler below then executes the unsplit request once
											// more.
											throw new Exception("Error executing fetch: " + ex.Message + ".", ex);
										}
									}

									XmlDocument mergeBase = null;
									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch: Fetch merging... \"result2 = null\"");
									}
									List<XmlDocument> others = new List<XmlDocument>();
									int maxCount             = 0;

									// The part with the most rows becomes the merge base. Example:
									// parts with 3, 5 and 5 rows make the first 5-row part the
									// base, because ties don't replace it, and the other two go to
									// others.
									foreach (var res in query)
									{
										if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
										{
											debugger.Information("Fetch : Merge: " + res);
										}
										var doc = new XmlDocument();
										doc.LoadXml(res);
										try
										{
											// Counts the children of the result's first node, i.e.
											// its rows; a part whose XML fails to parse or count
											// is skipped entirely.
											var curCount = doc.ChildNodes[0].ChildNodes.Count;

											if (curCount > maxCount)
											{
												if (mergeBase != null)
												{
													others.Add(mergeBase);
												}
												mergeBase = doc;
												maxCount = curCount;
											}
											else
											{
												others.Add(doc);
											}
										}
										catch { }
									}

									// The merge key is the root entity name plus
									// TankConst.IdExtension; it stays empty when no root entity
									// node was found, which selects positional merging below.
									string xid = string.Empty;

									if (parentEntityNode != null)
									{
										xid = parentEntityNode.Attributes["name"].Value.ToLower();
										if (LogicalNameSuffixes.Contains(xid))
										{
											xid = TankConst.EntityId;
										}

										xid += TankConst.IdExtension;
									}

									if (!string.IsNullOrEmpty(xid))
									{
										foreach (var rest in others)
										{
											if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
											{
												debugger.Information("Fetch: Fetch merging: \"result2 == null\" xid: ");
											}
											// Taken only when no part could be counted, so the
											// first remaining document becomes the base.
											if (mergeBase == null)
											{
												mergeBase = rest;
											}
											else
											{
												// Every row of the other part whose id text equals
												// the base row's id, case-insensitively, is merged
												// into that base row.
												foreach (XmlNode oNode in mergeBase.ChildNodes[0].ChildNodes)
												{
													var oid = FindNodeFlat(xid, oNode.ChildNodes).InnerText;
													var oNodes = new List<XmlNode>();
													foreach (XmlNode lNode in rest.ChildNodes[0].ChildNodes)
													{
														var lid = FindNodeFlat(xid, lNode.ChildNodes);
														if (lid != null && lid.InnerText.ToLower() == oid.ToLower())
														{
															oNodes.Add(lNode);
														}
													}
													foreach (var nd in oNodes)
													{
														Merge(oNode, nd);
													}
												}

												// Rows of the other part whose id matches no base
												// row are copied into the base, so records returned
												// by only some parts are kept.
												foreach (XmlNode lNode in rest.ChildNodes[0].ChildNodes)
												{
													var lid   = FindNodeFlat(xid, lNode.ChildNodes).InnerText;
													var found = false;

													foreach (XmlNode oNode in mergeBase.ChildNodes[0].ChildNodes)
													{
														var oid = FindNodeFlat(xid, oNode.ChildNodes);

														if (oid != null && oid.InnerText.ToLower() == lid.ToLower())
														{
															found = true;
															break;
														}
													}

													if (!found)
													{
														var imported = mergeBase.ImportNode(lNode, true);
														mergeBase.ChildNodes[0].AppendChild(imported);
													}
												}
											}
										}

										var mergeResult = mergeBase.OuterXml;

										try
										{
											mergeResult = FetchFiles.PostProcessFetch(queryBase => inServiceProxy.RetrieveMultiple(queryBase), ref mergeResult, AliasedExcecutionData?.Item2, inDebug);
										}
										catch { }
										mergeResult = FetchExternal.PostProcessExternalLink(ref mergeResult, ref inFetchXmlStatement, null, ExternalFileHandler, inDebug);
										return new Tuple<string, string>(mergeResult, fetchRuntime);
									}
									else
									{
										// Without a merge key, rows are paired by position: row i
										// of each later part is merged into row i of the first
										// part.
										foreach (var item in query)
										{
											if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
											{
												debugger.Information("Fetch: Fetch merging: \"result2 == null\" xid: " + item);
											}
											if (mergeBase == null)
											{
												mergeBase = new XmlDocument();
												mergeBase.LoadXml(item);
											}
											else
											{
												var modrslt = new XmlDocument();
												modrslt.LoadXml(item);

												int rowIndex = 0;
												foreach (var baseRow in mergeBase.ChildNodes[0].ChildNodes)
												{
													Merge((XmlNode)baseRow, modrslt.ChildNodes[0].ChildNodes[rowIndex]);
													rowIndex++;
												}
											}
										}
										var mergeResult = mergeBase.OuterXml;

										try
										{
											mergeResult = FetchFiles.PostProcessFetch(queryBase => inServiceProxy.RetrieveMultiple(queryBase), ref mergeResult, AliasedExcecutionData?.Item2, inDebug);
										}
										catch { }
										mergeResult = FetchExternal.PostProcessExternalLink(ref mergeResult, ref inFetchXmlStatement, null, ExternalFileHandler, inDebug);
										return new Tuple<string, string>(mergeResult, fetchRuntime);
									}
								}
								else
								{
									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch: no splitting required, executing fetch (ExecuteFetch)");
									}
									// Fewer than 10 distinct elements: the unsplit request is
									// executed once more despite the earlier grouping error.
									response = (ExecuteFetchResponse)inServiceProxy.Execute(request);
									if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
									{
										debugger.Information("Fetch: executing fetch (ExecuteFetch) done.");
									}
								}
							}
							else if (requestDone || response == null)
							{
								if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
								{
									debugger.Information("Fetch Execute 4 (ExecuteFetch)");
								}
								// Reached when the split attempt did not run, so requestDone is
								// still true, or when it gave no response.
								response = (ExecuteFetchResponse)inServiceProxy.Execute(request);
								if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
								{
									debugger.Information("Fetch Execute 4.1 (ExecuteFetch) done.");
								}
							}
						}
						catch (Exception e)
						{
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Error("TryExecuteFetch3Ex", e);
							}
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("Fetch Execute 4a (ExecuteFetch)");
							}
							// Any failure in the execution block, including a split that needs
							// more than 10 parts or a failing part, leads to one more execution of
							// the unsplit request; if that also fails, the handler below decides
							// whether to retry.
							response = (ExecuteFetchResponse)inServiceProxy.Execute(request);
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("Fetch Execute 4b (ExecuteFetch) done.");
							}
						}
						if (inTraceFetchRuntime)
						{
							then         = DateTime.Now;
							fetchRuntime = String.Concat(fetchRuntime, "Post-Fetch Execute-Fetch- runtime: ", (then - now).TotalMilliseconds, @" (-> ", (then - now).Ticks, Environment.NewLine);
							now          = DateTime.Now;
						}

						// Reached only on success; together with the finally block the caller id
						// is restored after any outcome.
						if (inImpersonateAsUser.HasValue)
						{
							inServiceProxy.CallerId = callerId;
						}

						if (inTraceFetchRuntime)
						{
							then         = DateTime.Now;
							fetchRuntime = String.Concat(fetchRuntime, "Post-Fetch caller id reset-dauer: ", (then - now).TotalMilliseconds, @" (-> ", (then - now).Ticks, Environment.NewLine);
							now          = DateTime.Now;
						}
					}
					catch (Exception e)
					{
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Error("TryExecuteFetch3", e);
						}
						System.Diagnostics.Trace.WriteLine("Error executing fetch: " + inFetchXmlStatement + ", Message: " + e.Message + ", Stack: " + e.StackTrace);
						if (e is System.Web.Services.Protocols.SoapException && ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("SoapEx Detail: " + (e as System.Web.Services.Protocols.SoapException).Detail.OuterXml);
						}
						// Without the retry flag the error goes straight to the outer handler of
						// Fetch.
						if (inRetryOnConnectionError == false)
						{
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("TryExec: SoapEx: throw ..inRetryOnConnectionError==false..");
							}
							throw e;
						}
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("TryExec: SoapEx: Retry ..inRetryOnConnectionError==true..");
						}
						try
						{
							// One retry after a 200 ms pause; a second failure propagates.
							System.Threading.Thread.Sleep(200);
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("TryExec: SoapEx: Retry invoked..");
							}
							response = (ExecuteFetchResponse)inServiceProxy.Execute(request);
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("TryExec: SoapEx: Retry success..");
							}
						}
						catch (Exception retryEx)
						{
							throw retryEx;
						}
					}
					finally
					{
						if (inImpersonateAsUser.HasValue)
						{
							inServiceProxy.CallerId = callerId;
						}
					}

					// Image resolution uses the statement as rewritten by optimizing and image
					// preprocessing as its source query.
					if (inResolveEntityImages)
					{
						if (inTraceFetchRuntime)
						{
							then         = DateTime.Now;
							fetchRuntime = fetchRuntime + " : PostFetch ExecuteFetch- runtime.";
							now          = DateTime.Now;
						}

						result = PostProcessImageLinks(response.FetchXmlResult, inFetchXmlStatement, inServiceProxy, debugger);

						if (inTraceFetchRuntime)
						{
							then         = DateTime.Now;
							fetchRuntime = fetchRuntime + " : PostProcessImageLinks- runtime.";
							now          = DateTime.Now;
						}

						// Counts every mapped character, both dropped and replaced. Example: with
						// 'a' mapped to null and 'b' to 'c', "abx" becomes "cx" and the count is
						// 2.
						int removedItemsCount = 0;
						if (UnprintableCharacters != null && UnprintableCharacters.Count > 0)
						{
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("ResultEntityImages..UnprintableCharacters-Removal");
							}
							var arrCharResult    = result.ToCharArray();
							var resultStringBldr = new StringBuilder(result.Length);
							foreach (char resChar in arrCharResult)
							{
								if (!UnprintableCharacters.ContainsKey(resChar))
								{
									resultStringBldr.Append(resChar);
								}
								else
								{
									if (UnprintableCharacters[resChar].HasValue)
									{
										resultStringBldr.Append(UnprintableCharacters[resChar]);
									}
									removedItemsCount++;
								}
							}

							result = resultStringBldr.ToString();
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("ResultEntityImages..Remove UnprintableCharacters-Done. Removed: " + removedItemsCount);
							}
						}
						else
						{
							if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information("ResultEntityImages..UnprintableCharacters, but no NotesAttachmentLogicalNames found!");
							}
						}
					}
					else
					{
						// Without image resolution the raw FetchXML result is used and
						// UnprintableCharacters is not applied.
						result = response.FetchXmlResult;
					}

					try
					{
						// Label expansion failures are logged and leave the result unchanged; the
						// method also catches its own errors.
						result = PostProcessMultiSelectPicklist(result, inFetchXmlStatement, inServiceProxy, debugger);
					}
					catch (Exception ex)
					{
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Error("Cannot post process pass result", ex);
						}
					}

					try
					{
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Post process pass result...");
						}
						// Runs with the alias map from PreProcFetch; any failure is logged, and
						// the result from before this step is kept.
						result = FetchFiles.PostProcessFetch(query => inServiceProxy.RetrieveMultiple(query), ref result, AliasedExcecutionData?.Item2, inDebug);
					}
					catch (Exception e)
					{
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Error by PostProcess:");
						}
						if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Error(e);
							for (Exception exThis = e.InnerException; exThis != null; exThis = exThis.InnerException)
							{
								debugger.InnerError(exThis);
							}
							debugger.LastException = e;
						}
					}

					// Not wrapped in its own try, so a failure here goes to the catch below, which
					// returns null or rethrows.
					result = FetchExternal.PostProcessExternalLink(ref result, ref inFetchXmlStatement, null, ExternalFileHandler, inDebug);

					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
					{
						if (result != null)
						{
							requestResultSummary = "Result: " + result.Length + " characters";
							requestResultSummary = "Result: " + result.ToString();
						}
						else
						{
							requestResultSummary = "Result is NULL.";
						}
					}

					if (inTraceFetchRuntime)
					{
						// The final trace entry also writes the whole runtime caption to the
						// static debugger.
						then         = DateTime.Now;
						fetchRuntime = String.Concat(fetchRuntime, " : FetchFiles.-PostProcessFetch- runtime: ", (then - now).TotalMilliseconds, @" (-> ", (then - now).Ticks, Environment.NewLine);
						now          = DateTime.Now;

						((ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)ALVORIA.CrmDataProvider.PerfectCoding.Debugger.StaticDebugger).Information("FetchFiles.-PostProcessFetch- runtime. " + Environment.NewLine + fetchRuntime);
					}

					return new Tuple<String, String>(result, fetchRuntime);
				}
				catch (Exception ex)
				{
					// Logs the error and its whole inner-exception chain, and records it as the
					// debugger's last exception.
					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
					{
						debugger.Error(ex);
						for (Exception exThis = ex.InnerException; exThis != null; exThis = exThis.InnerException)
						{
							debugger.InnerError(exThis);
						}
						debugger.LastException = ex;
					}

					// With ThrowOnException set, the error is rethrown and then wrapped by the
					// outermost catch.
					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.ThrowOnException)
					{
						throw ex;
					}

					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
					{
						if (result != null)
						{
							requestResultSummary = "200: Exception Result: ";
						} else {
							requestResultSummary = "400: Exception Result is NULL.";
						}
					}
					// Without ThrowOnException a failed fetch returns null instead of a tuple, so
					// callers must check for it.
					return null;
				}
				finally
				{
					// Runs after every return in this try, including the early ones from the split
					// path.
					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
					{
						debugger.StopMemberDebugging(requestResultSummary);
					}
				}
			}
			catch (Exception ex)
			{
				// Every exception leaving Fetch is wrapped in one carrying the message and the
				// statement as it stood at the time of the failure.
				throw new Exception("Error resolving results of SMS Engagement Fetch: " + ex.Message + "; FetchQuery: " + inFetchXmlStatement, ex);
			}
		}

		/// <summary>
		/// Ergänzt Imagefelder im Fetch-XML um die zugehörigen ID-Felder (Typ "image") und
		/// _file-Felder um die zugehörigen Dateinamenfelder.
		/// </summary>
		/// <param name="inSrcQuery">Ausgangsfetch (XML) für den Abruf von Entitätsdaten</param>
		/// <param name="confirmedEntities"></param>
		/// <returns></returns>
		public static string PreProcessFetchImageAttributes(String inSrcQuery, List<string> confirmedEntities)
		{
			// Works on a parsed copy of the query and returns it serialized, so the caller must
			// use the return value.
			XmlDocument src = new XmlDocument();
			src.LoadXml(inSrcQuery);
			// Lists every attribute element, including those inside link-entities, before anything
			// is appended, so attributes added below are not visited again.
			var attributeNodes   = FindNodes("attribute", src.ChildNodes);
			var foundAttributes  = new List<XmlNode>();
			var foundEntityNodes = new List<XmlNode>();

			foreach (XmlNode node in attributeNodes)
			{
				// Once a filename column has been added for an entity, its remaining attributes
				// are skipped.
				if (foundEntityNodes.Contains(node.ParentNode))
				{
					continue;
				}
				// foundAttributes holds the attributes added or confirmed as image companions, so
				// that existing ones are not processed a second time.
				if (!foundAttributes.Contains(node) && node.Attributes["name"] != null)
				{
					var typeAttributeValue = node.Attributes["type"]?.Value ?? string.Empty;

					// An attribute typed "image" gets a sibling named with
					// FieldDefinitionParser.FileNameSuffix appended, also typed "image".
					if (typeAttributeValue.Equals("image", StringComparison.OrdinalIgnoreCase))
					{
						string attrname = node.Attributes["name"].Value + FieldDefinitionParser.FileNameSuffix;
						// Looks only among the direct siblings and compares the name
						// case-insensitively.
						XmlNode imagenode = FindNodeByNameAndAttributeFlat("name", attrname, "attribute", node.ParentNode.ChildNodes, false);

						if (imagenode == null)
						{
							XmlElement atr = src.CreateElement("attribute");
							atr.SetAttribute("name", attrname);
							atr.SetAttribute("type", "image");
							node.ParentNode.AppendChild(atr);
							foundAttributes.Add(atr);
						}
						else
						{
							// An existing sibling without a type gets type "image"; a sibling with
							// some other type keeps it.
							if (imagenode.Attributes["type"]?.Value == null)
							{
								((XmlElement)imagenode).SetAttribute("type", "image");
							}
							foundAttributes.Add(imagenode);
						}
					}
					// Handles names containing "_file" that don't already contain the filename
					// suffix.
					if (node.Attributes["name"].Value.ToString().ToLower().Contains("_file") && (!(node.Attributes["name"].Value.ToString().ToLower().Contains(FieldDefinitionParser.FileNameSuffix))))
					{
						var added = false;
						// Any sibling whose name contains the suffix counts as an existing
						// filename column, so at most one is added per entity.
						foreach (XmlNode nd in node.ParentNode.ChildNodes)
						{
							if (nd.Attributes["name"] != null && nd.Attributes["name"].Value.ToString().ToLower().Contains(FieldDefinitionParser.FileNameSuffix))
							{
								added = true;
								break;
							}
						}
						// xtz_column_file and xtz_overwrite_file never get a filename column.
						if (!added && !(node.Attributes["name"].Value.ToString().ToLower() == TankConst.xtz_column_file) && !(node.Attributes["name"].Value.ToString().ToLower() == TankConst.xtz_overwrite_file))
						{
							var newNode   = src.CreateElement("attribute");
							var attribute = src.CreateAttribute("name");
							// Every "_file" in the lower-cased name is replaced, e.g. "logo_file"
							// becomes "logo" plus the suffix.
							attribute.Value = node.Attributes["name"].Value.ToString().ToLower().Replace("_file", FieldDefinitionParser.FileNameSuffix);
							newNode.Attributes.Append(attribute);
							node.ParentNode.AppendChild(newNode);
							foundEntityNodes.Add(node.ParentNode);
						}
					}
				}
			}

			return src.OuterXml;
		}

		/// <summary>
		/// Ersetzt im Fetch-Ergebnis die Verweise auf Bilder, Dateien und Notiz-Anhänge durch deren
		/// Base64-codierten Inhalt. Die Inhalte werden über die Web-API des CRM abgerufen.
		/// </summary>
		/// <param name="inFetchResult">Ergebnismenge</param>
		/// <param name="sourceQuery">Ausgangsfetch (XML) für den Abruf von Entitätsdaten</param>
		/// <param name="inServiceProxy">Verbindung zum CRM</param>
		/// <param name="inDebug"></param>
		/// <returns>Ergebnismenge mit aufgelösten Inhalten</returns>
		public static string PostProcessImageLinks(string inFetchResult, string sourceQuery, IPTMOrganizationProxy inServiceProxy, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null)
		{
			ALVORIA.CrmDataProvider.PerfectCoding.IDebugger debugger = inDebug;
			if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
			{
				debugger.Information("PostProcessImageLinks...");
			}
			// Called with the interface type, so the per-proxy version cache and
			// SuppressODataValueTagExternal decide whether JSON-wrapped image responses are
			// unpacked below.
			Boolean suppressODataValueTag = SuppressODataValueTag(inServiceProxy, debugger);
			if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
			{
				debugger.Information("PostProcessImageLinks: SuppressODataValueTag = " + suppressODataValueTag.ToString());
			}

			// Resolution runs only when the result mentions entityimage, documentbody or
			// xtz_column_file, or when the query marks an attribute as image; otherwise the result
			// is only logged and returned as is.
			if (inFetchResult.IndexOf("entityimage", StringComparison.OrdinalIgnoreCase) > 0
				|| inFetchResult.IndexOf("documentbody", StringComparison.OrdinalIgnoreCase) > 0
				|| inFetchResult.IndexOf(TankConst.xtz_column_file, StringComparison.OrdinalIgnoreCase) > 0
				|| sourceQuery.IndexOf("type=\"image\"", StringComparison.OrdinalIgnoreCase) > 0
				|| sourceQuery.IndexOf("type='image'", StringComparison.OrdinalIgnoreCase) > 0)
			{
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information("PostProcessImageLinks: resolving links...");
				}
				XmlDocument resultDocument = new XmlDocument();
				resultDocument.LoadXml(inFetchResult);
				// An empty document is returned unchanged.
				if (!resultDocument.HasChildNodes)
				{
					return inFetchResult;
				}
				XmlDocument queryDocument = new XmlDocument();
				queryDocument.LoadXml(sourceQuery);
				// The query copy is stripped down to file and image columns and then run through
				// the SDK to get typed values, separately from the fetch result that is rewritten
				// later.
				var attributeNodes  = FindNodes("attribute", queryDocument.ChildNodes);
				var imageAttributes = new List<string>();
				var fileAttributes  = new List<string>();

				foreach (XmlNode attributeNode in attributeNodes)
				{
					if (attributeNode.Attributes["name"] != null)
					{
						// Names containing "_file" or the filename suffix are kept without being
						// recorded, so such names never enter the image or file lists.
						bool keepAttribute = attributeNode.Attributes["name"].Value.ToString().ToLower().Contains("_file") || attributeNode.Attributes["name"].Value.ToString().ToLower().Contains(FieldDefinitionParser.FileNameSuffix);
						if (!keepAttribute)
						{
							if ((attributeNode.Attributes["type"]?.Value ?? string.Empty).Equals("image", StringComparison.OrdinalIgnoreCase))
							{
								keepAttribute = true;
								var alias     = attributeNode.ParentNode.Attributes["alias"]?.Value;
								// Recorded as "alias.name" when the parent link-entity has an
								// alias, e.g. alias "c" and "entityimageid" give
								// "c.entityimageid", matching the attribute keys the SDK returns.
								imageAttributes.Add((string.IsNullOrWhiteSpace(alias) ? string.Empty : alias + ".") + attributeNode.Attributes["name"].Value);
							}
							if ((attributeNode.Attributes["type"]?.Value ?? string.Empty).Equals("file", StringComparison.OrdinalIgnoreCase))
							{
								keepAttribute = true;
								var alias     = attributeNode.ParentNode.Attributes["alias"]?.Value;
								fileAttributes.Add((string.IsNullOrWhiteSpace(alias) ? string.Empty : alias + ".") + attributeNode.Attributes["name"].Value);
							}
						}
						// Every other attribute is removed from the query copy.
						if (!keepAttribute)
						{
							attributeNode.ParentNode.RemoveChild(attributeNode);
						}
					}
				}

				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information(String.Concat("Image attributes: ", imageAttributes?.Count ?? 0, ", file attributes: ", fileAttributes?.Count ?? 0));
					debugger.Information("Converting FetchXml to QueryExpression...");
				}
				// The server converts the stripped FetchXML into a QueryExpression so that
				// RetrieveMultiple can return typed entities.
				var conversionRequest = new FetchXmlToQueryExpressionRequest() { FetchXml = queryDocument.OuterXml };
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information("Executing FetchXmlToQueryExpressionRequest...");
				}
				QueryExpression queryExpression = ((FetchXmlToQueryExpressionResponse)inServiceProxy.Execute(conversionRequest)).Query;
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information("FetchXmlToQueryExpressionRequest done.");
				}
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information("Retrieving entities...");
				}
				EntityCollection entities = inServiceProxy.RetrieveMultiple(queryExpression);
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information(String.Concat("Retrieved ", entities.Entities.Count, " entities."));
				}
				// Attachment contents keyed by a Uri built from the file name; equal names share
				// one entry.
				var noteAttachments = new Dictionary<Uri, byte[]>();
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information("Resolving links...");
				}
				// The token and service URL are read from the connection per entity and shared by
				// the rewriting stage at the end.
				String accessToken = null;
				String serviceUrl  = null;
				// Image links are keyed by image id and file URLs by file id, across all entities;
				// entity set names are keyed by object type code text for images and by logical
				// name for files.
				var imageLinks     = new Dictionary<Guid, Tuple<string, string, string, string, int>>();
				var fileUrls       = new Dictionary<Guid, string>();
				var entitySets     = new Dictionary<string, Tuple<string, int>>();

				foreach (Microsoft.Xrm.Sdk.Entity entity in entities.Entities)
				{
					try
					{
						if (debugger != null)
						{
							debugger.Information("Entity attributes: " + String.Join(", ", entity.Attributes.Select(attribute => attribute.Key)));
						}
						String fileName    = null;
						byte[] fileContent = null;
						// Keys are compared lower-cased: filename columns end with the suffix,
						// content columns end with "_file".
						var fileNameAttributes    = new List<string>(entity.Attributes.Keys.Where(key => key.ToLower().EndsWith(FieldDefinitionParser.FileNameSuffix)));
						var fileContentAttributes = new List<string>(entity.Attributes.Keys.Where(key => key.ToLower().EndsWith("_file")));

						if (imageAttributes.Count > 0)
						{
							if (debugger != null)
							{
								debugger.Information("Resolving entity images...");
							}
							try
							{
								// AccessToken and ServiceUrl are read by reflection from the
								// wrapper's AdalConnection; a trailing slash is trimmed from the
								// URL, and any failure, including a proxy of another type, raises
								// this one generic exception.
								object adalConnection = (inServiceProxy as ALVORIAOrganizationProxy).AdalConnection;
								accessToken = adalConnection.GetType().GetProperty("AccessToken", BindingFlags.Instance | BindingFlags.Public).GetValue(adalConnection).ToString();
								serviceUrl  = adalConnection.GetType().GetProperty("ServiceUrl", BindingFlags.Instance | BindingFlags.Public).GetValue(adalConnection).ToString().TrimEnd(new char[] { '/' });
							}
							catch
							{
								throw new Exception("Cannot read the Web API connection for resolving links.");
							}

							// Only image attributes whose key ends in "id" are resolved; their
							// values are the image ids.
							var imageIdAttributes   = entity.Attributes.Where(attribute => imageAttributes.Contains(attribute.Key) && attribute.Key.EndsWith("id", StringComparison.OrdinalIgnoreCase)).ToList();
							var imageUrlParameters  = new Dictionary<string, NameValueCollection>();
							var entityTypeCodes     = new List<string>();

							foreach (var imageIdAttribute in imageIdAttributes)
							{
								if (debugger != null)
								{
									debugger.Information(String.Concat("Image attribute: ", imageIdAttribute.Key, " = ", imageIdAttribute.Value));
								}
								// The URL column is the id key minus "id" plus "_url", e.g.
								// "entityimageid" becomes "entityimage_url".
								String urlAttributeName = imageIdAttribute.Key.Substring(0, imageIdAttribute.Key.Length - 2) + "_url";
								if (debugger != null)
								{
									debugger.Information("Image URL attribute: " + urlAttributeName);
								}
								var urlAttribute = entity.Attributes.Where(attribute => attribute.Key == urlAttributeName).FirstOrDefault();
								// Fallback for aliased keys: "c.entityimageid" yields
								// "c.entityimageid#entityimage_url".
								if (urlAttribute.Key == null)
								{
									urlAttributeName = imageIdAttribute.Key + "#" + urlAttributeName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last();
									if (debugger != null)
									{
										debugger.Information("Aliased image URL attribute: " + urlAttributeName);
									}
									urlAttribute = entity.Attributes.Where(attribute => attribute.Key == urlAttributeName).FirstOrDefault();
								}
								if (urlAttribute.Key != null)
								{
									object urlValue   = entity.Attributes.Where(attribute => attribute.Key == urlAttributeName).First().Value;
									// The relative URL is prefixed with a fixed base only so that
									// it parses as an absolute Uri; only its query string is used.
									String imageUrl   = (string)(urlValue is AliasedValue ? ((AliasedValue)urlValue).Value : urlValue);
									Uri imageUri      = new Uri("https://image.example" + imageUrl);
									if (debugger != null)
									{
										debugger.Information("Image URL: " + imageUrl);
									}
									// The Entity, Id and Attribute query parameters are what build
									// the Web API link below.
									NameValueCollection parameters = System.Extensions.ParseQueryString(imageUri);
									if (!entityTypeCodes.Contains(parameters["Entity"]))
									{
										entityTypeCodes.Add(parameters["Entity"]);
									}
									imageUrlParameters.Add(imageIdAttribute.Key, parameters);
								}
								else if (debugger != null)
								{
									debugger.Information("No image URL attribute found. Attributes: " + String.Join(", ", entity.Attributes.Select(attribute => attribute.Key)));
								}
							}

							if (entityTypeCodes.Count > 0)
							{
								if (debugger != null)
								{
									debugger.Information("Reading entity definitions...");
								}
								// One filter per type code not yet known, e.g. "ObjectTypeCode eq
								// 2", combined with "or" into a single EntityDefinitions request.
								string[] typeCodeFilters = entityTypeCodes.Where(code => !entitySets.ContainsKey(code)).Select(code => "ObjectTypeCode eq " + code).Distinct().ToArray();
								if (typeCodeFilters.Length != 0)
								{
									var definitions = (EntityDefinitionCollection)DynamicsWebRequest.Create(serviceUrl + "/api/data/v9.0/EntityDefinitions?$select=EntitySetName,LogicalName,ObjectTypeCode&$filter=" + String.Join(" or ", typeCodeFilters), accessToken, "GET").Execute(null);
									// Newly fetched definitions are added to entitySets, keyed by
									// type code text with the entity set name and numeric code as
									// the value.
									entitySets = entitySets.Concat(definitions.EntityDefinitions.Select(definition => new KeyValuePair<string, Tuple<string, int>>(definition.ObjectTypeCode.ToString(), new Tuple<string, int>(definition.EntitySetName, Convert.ToInt32(definition.ObjectTypeCode))))).ToDictionary(entry => entry.Key, entry => entry.Value);
								}
							}

							foreach (var imageIdAttribute in imageIdAttributes)
							{
								// Removes the trailing "id", which gives the image column name.
								String imageAttributeName         = imageIdAttribute.Key.Substring(0, imageIdAttribute.Key.Length - 2);
								String originalImageAttributeName = imageAttributeName;
								if (debugger != null)
								{
									debugger.Information("Image attribute name: " + imageAttributeName);
								}
								if (!imageUrlParameters.ContainsKey(imageIdAttribute.Key))
								{
									if (debugger != null)
									{
										debugger.Information("No image URL parameters for " + imageIdAttribute.Key + " found.");
									}
									if (debugger != null)
									{
										debugger.Information("Known image attributes: " + String.Join(", ", imageUrlParameters.Keys));
									}
								}
								else
								{
									NameValueCollection parameters = imageUrlParameters[imageIdAttribute.Key];
									String imageLink = String.Empty;
									// The link is entity set name, parenthesized id, "/" and
									// attribute, followed by "/$value" only when the value tag is
									// suppressed.
									if (suppressODataValueTag)
									{
										imageLink = String.Concat(serviceUrl, "/api/data/v9.0/", entitySets[parameters["Entity"]].Item1, new Guid(parameters["Id"]).ToString("P"), "/", parameters["Attribute"], "/$value");
									}
									else
									{
										imageLink = String.Concat(serviceUrl, "/api/data/v9.0/", entitySets[parameters["Entity"]].Item1, new Guid(parameters["Id"]).ToString("P"), "/", parameters["Attribute"], String.Empty);
									}
									// The image column is looked up like the URL column, with the
									// same "#" fallback for aliased keys.
									var imageAttribute = entity.Attributes.Where(attribute => attribute.Key == imageAttributeName).FirstOrDefault();
									if (imageAttribute.Key == null)
									{
										imageAttributeName = imageIdAttribute.Key + "#" + imageAttributeName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last();
										imageAttribute     = entity.Attributes.Where(attribute => attribute.Key == imageAttributeName).FirstOrDefault();
									}
									if (imageAttribute.Key != null)
									{
										object imageIdValue = entity.Attributes.Where(attribute => attribute.Key == imageIdAttribute.Key).First().Value;
										Guid imageId        = (Guid)(imageIdValue is AliasedValue ? ((AliasedValue)imageIdValue).Value : imageIdValue);
										// Image links are keyed by image id. An image id seen
										// again in a later row keeps its first entry.
										if (!imageLinks.ContainsKey(imageId))
										{
											imageLinks.Add(imageId, new Tuple<string, string, string, string, int>(imageIdAttribute.Key, imageAttributeName, originalImageAttributeName, imageLink, entitySets[parameters["Entity"]].Item2));
										}
									}
								}
							}
						}

						// File ids are collected with a null URL; the attachment query below fills
						// the URLs in.
						if (fileAttributes.Count > 0)
						{
							foreach (var fileAttribute in entity.Attributes.Where(attribute => fileAttributes.Contains(attribute.Key)))
							{
								object fileIdValue = entity.Attributes.Where(attribute => attribute.Key == fileAttribute.Key).First().Value;
								Guid fileId        = (Guid)(fileIdValue is AliasedValue ? ((AliasedValue)fileIdValue).Value : fileIdValue);
								if (!fileUrls.ContainsKey(fileId))
								{
									fileUrls.Add(fileId, null);
								}
							}
						}

						// Runs for every entity once any file id is known, so the attachment query
						// is repeated with the growing set of ids.
						if (fileUrls.Count > 0)
						{
							if (debugger != null)
							{
								debugger.Information("Resolving file attachments...");
							}
							try
							{
								object adalConnection = (inServiceProxy as ALVORIAOrganizationProxy).AdalConnection;
								accessToken = adalConnection.GetType().GetProperty("AccessToken", BindingFlags.Instance | BindingFlags.Public).GetValue(adalConnection).ToString();
								serviceUrl  = adalConnection.GetType().GetProperty("ServiceUrl", BindingFlags.Instance | BindingFlags.Public).GetValue(adalConnection).ToString().TrimEnd(new char[] { '/' });
							}
							catch
							{
								throw new Exception("Cannot read the Web API connection for resolving links.");
							}
							if (!String.IsNullOrWhiteSpace(accessToken))
							{
								// Looks up fileattachment records by id to learn their owner
								// record and the owner's file column.
								var fileQuery       = new QueryExpression("fileattachment");
								fileQuery.ColumnSet = new ColumnSet(new string[] { "objectid", "fileattachmentid", "regardingfieldname" });
								fileQuery.Criteria.AddCondition("fileattachmentid", ConditionOperator.In, fileUrls.Keys.Select(id => (object)id).ToArray());
								EntityCollection fileAttachments = inServiceProxy.RetrieveMultiple(fileQuery);
								if (fileAttachments.Entities.Count > 0)
								{
									// Owner entity sets are fetched only for logical names not yet
									// in entitySets, with one "LogicalName eq 'x'" filter each.
									string[] logicalNameFilters = fileAttachments.Entities.Where(attachment => !entitySets.ContainsKey(((EntityReference)attachment["objectid"]).LogicalName)).Select(attachment => "LogicalName eq '" + ((EntityReference)attachment["objectid"]).LogicalName + "'").Distinct().ToArray();
									if (logicalNameFilters.Length != 0)
									{
										var definitions = (EntityDefinitionCollection)DynamicsWebRequest.Create(serviceUrl + "/api/data/v9.0/EntityDefinitions?$select=EntitySetName,LogicalName,ObjectTypeCode&$filter=" + String.Join(" or ", logicalNameFilters), accessToken, "GET").Execute(null);
										entitySets = entitySets.Concat(definitions.EntityDefinitions.Select(definition => new KeyValuePair<string, Tuple<string, int>>(definition.LogicalName, new Tuple<string, int>(definition.EntitySetName, Convert.ToInt32(definition.ObjectTypeCode))))).ToDictionary(entry => entry.Key, entry => entry.Value);
									}
									foreach (Microsoft.Xrm.Sdk.Entity attachment in fileAttachments.Entities)
									{
										EntityReference owner = (EntityReference)attachment["objectid"];
										// Example: owner set "accounts" and column "doc" give a
										// path ending in accounts(id)/doc/$value, stored under the
										// attachment's id.
										String fileUrl        = serviceUrl + String.Format("/api/data/v9.0/{0}{1}/{2}/$value", entitySets[owner.LogicalName].Item1, owner.Id.ToString("P"), attachment["regardingfieldname"]);
										fileUrls[attachment.Id] = fileUrl;
									}
								}
							}
							else
							{
								throw new Exception("Cannot read the Web API connection for resolving links.");
							}
						}

						foreach (string fileNameAttribute in fileNameAttributes)
						{
							// Removes the last 15 characters of the filename key and appends
							// "_file", then finds the content key case-insensitively.
							String fileContentAttributeName = fileNameAttribute.Substring(0, fileNameAttribute.Length - 15) + "_file";
							String fileContentAttribute     = fileContentAttributes.FirstOrDefault(key => key.ToLower() == fileContentAttributeName);
							if (debugger != null)
							{
								debugger.Information("File attribute: " + fileContentAttributeName + " of " + fileContentAttribute);
							}
							// The content key must exist with this exact case; otherwise the
							// filename column is skipped.
							if (entity.Attributes.Contains(fileContentAttributeName))
							{
								if (entity.Attributes[fileContentAttributeName] is AliasedValue)
								{
									fileName = ((AliasedValue)entity.Attributes[fileNameAttribute]).Value.ToString();
								}
								else
								{
									fileName = entity.Attributes[fileNameAttribute].ToString();
								}
								if (entity.Attributes[fileContentAttribute] is AliasedValue)
								{
									fileContent = (byte[])((AliasedValue)entity.Attributes[fileContentAttribute]).Value;
								}
								else
								{
									fileContent = (byte[])entity.Attributes[fileContentAttribute];
								}
								if (fileName != null && fileContent != null)
								{
									// The first content seen for a file name wins; later entities
									// with the same name are ignored.
									Uri attachmentUri = new Uri("https://attachment.example/?" + fileName);
									bool isNewAttachment = true;
									foreach (Uri knownUri in noteAttachments.Keys)
									{
										if (knownUri.Equals(attachmentUri))
										{
											isNewAttachment = false;
											break;
										}
									}
									if (isNewAttachment)
									{
										if (debugger != null)
										{
											debugger.Information("Note attachment: " + attachmentUri);
										}
										noteAttachments.Add(attachmentUri, fileContent);
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						if (debugger != null)
						{
							debugger.Error("Error while resolving links", ex);
						}
						throw;
					}
				}

				if (debugger != null)
				{
					debugger.Information(String.Concat("Attachments: ", noteAttachments?.Count ?? 0, ", images: ", imageLinks?.Count ?? 0, ", files: ", fileUrls?.Count ?? 0));
				}

				// The result document is rewritten only when some image, file or attachment was
				// resolved.
				if (noteAttachments.Count > 0 || imageLinks.Count > 0 || fileUrls.Count > 0)
				{
					// Result rows are matched on the id element, whose text is the image id, so
					// row order doesn't matter.
					List<string> imageNodeNames = imageLinks.Values.Select(link => link.Item1.ToLower()).Distinct().ToList();
					if (debugger != null)
					{
						debugger.Information("Image nodes: " + imageNodeNames.Count);
					}
					foreach (XmlNode row in resultDocument.ChildNodes[0].ChildNodes)
					{
						if (row.HasChildNodes)
						{
							if (fileAttributes.Count > 0)
							{
								// Each file id node gets one GET; a 204 response is retried
								// without "/$value", and the body replaces the node text as
								// Base64.
								foreach (XmlNode fileNode in row.ChildNodes.OfType<XmlNode>().Where(node => fileAttributes.Contains(node.Name) && fileUrls.ContainsKey(Guid.Parse(node.InnerText))))
								{
									String fileUrl                 = fileUrls[Guid.Parse(fileNode.InnerText)];
									DynamicsWebRequest fileRequest = DynamicsWebRequest.Create(fileUrl, accessToken, "GET");
									MemoryStream fileStream        = fileRequest.ExecuteRaw(null);
									if (fileRequest.RequestStatus == System.Net.HttpStatusCode.NoContent)
									{
										fileUrl    = fileUrl.Replace("/$value", String.Empty);
										fileStream = DynamicsWebRequest.Create(fileUrl, accessToken, "GET").ExecuteRaw(null);
									}
									fileNode.InnerText = Convert.ToBase64String(fileStream.ToArray());
								}
							}

							if (imageNodeNames.Count > 0)
							{
								// Node names are compared lower-cased, and the node text must be a
								// known image id.
								foreach (XmlNode imageIdNode in row.ChildNodes.OfType<XmlNode>().Where(node => imageNodeNames.Contains(node.Name.ToLower()) && imageLinks.ContainsKey(Guid.Parse(node.InnerText))))
								{
									var imageLink = imageLinks[Guid.Parse(imageIdNode.InnerText)];
									if (debugger != null)
									{
										debugger.Information("Image link: " + imageLink.Item4);
									}
									DynamicsWebRequest imageRequest = DynamicsWebRequest.Create(imageLink.Item4, accessToken, "GET");
									MemoryStream imageStream        = imageRequest.ExecuteRaw(null);
									String imageData                = null;
									// On 204 the sibling "_url" column is tried first; a text/html
									// response counts as a failure, and the link is then retried
									// without "/$value".
									if (imageRequest.RequestStatus == System.Net.HttpStatusCode.NoContent)
									{
										bool retryWithoutValueTag = true;
										XmlNode urlNode = imageIdNode.ParentNode.ChildNodes.OfType<XmlNode>().Where(node => node.Name == imageLink.Item2 + "_url").FirstOrDefault();
										if (urlNode != null)
										{
											DynamicsWebRequest urlRequest = DynamicsWebRequest.Create(serviceUrl + urlNode.InnerText, accessToken, "GET");
											imageStream = urlRequest.ExecuteRaw(null);
											if (!(urlRequest.ResponseHeaders.Where(header => header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Value ?? String.Empty).StartsWith("text/html", StringComparison.OrdinalIgnoreCase))
											{
												retryWithoutValueTag = false;
											}
										}
										if (retryWithoutValueTag)
										{
											imageStream = DynamicsWebRequest.Create(imageLink.Item4.Replace("/$value", String.Empty), accessToken, "GET").ExecuteRaw(null);
										}
									}
									// Unpacks JSON bodies: from {"value":"QUJD"} the text after
									// the value tag is "QUJD\"}", and trimming the closing quote
									// and brace leaves "QUJD".
									if (suppressODataValueTag && imageStream.Length > 0L)
									{
										String responseText = Encoding.UTF8.GetString(imageStream.ToArray()).Trim();
										if (responseText[0] == '{')
										{
											String valueTag = "\"value\":\"";
											if (responseText.IndexOf(valueTag) > 0)
											{
												imageData = responseText.Substring(responseText.IndexOf(valueTag) + valueTag.Length).TrimEnd(new char[] { '}', '"' });
											}
										}
									}
									if (debugger != null)
									{
										debugger.Information(String.Concat("Image size: ", imageStream?.Length));
									}
									// Bodies that are not JSON are Base64-encoded as raw bytes.
									if (imageData == null)
									{
										imageData = Convert.ToBase64String(imageStream.ToArray());
									}
									// For aliased fallback names the data goes into a node with
									// the original name, created if missing; otherwise into the
									// existing image node only.
									if (imageLink.Item2 != imageLink.Item3)
									{
										XmlNode imageNode = row.ChildNodes.OfType<XmlNode>().Where(node => node.Name == imageLink.Item3).FirstOrDefault();
										if (imageNode == null)
										{
											imageNode = resultDocument.CreateElement(imageLink.Item3);
											row.AppendChild(imageNode);
										}
										imageNode.InnerText = imageData;
									}
									else
									{
										XmlNode imageNode = row.ChildNodes.OfType<XmlNode>().Where(node => node.Name == imageLink.Item2).FirstOrDefault();
										if (imageNode != null)
										{
											imageNode.InnerText = imageData;
										}
									}
								}
							}

							// Filename nodes with a formattedvalue are filled from
							// noteAttachments, whose key is built from that formatted value.
							foreach (XmlNode fileNameNode in row.ChildNodes.OfType<XmlNode>().Where(node => node.Attributes?["formattedvalue"] != null && node.Name.ToLower().EndsWith(FieldDefinitionParser.FileNameSuffix)))
							{
								String attachmentReference = fileNameNode.Attributes["formattedvalue"].Value.ToString();
								Uri attachmentUri          = new Uri("https://attachment.example/?" + attachmentReference);
								// The content node is searched by prefix and "_file" ending, then
								// any "_file" node, then the Uri's attribute parameter, and is
								// finally created from the filename node's name minus its last two
								// characters.
								XmlNode contentNode        = row.ChildNodes.OfType<XmlNode>().FirstOrDefault(node => node.Name.ToLower().StartsWith(fileNameNode.Name.ToLower()) && node.Name.ToLower().EndsWith("_file"));
								if (contentNode == null)
								{
									contentNode = row.ChildNodes.OfType<XmlNode>().FirstOrDefault(node => node.Name.ToLower().EndsWith("_file"));
								}
								if (contentNode == null)
								{
									String attributeName = System.Extensions.ParseQueryString(attachmentUri)["attribute"];
									contentNode = row.ChildNodes.OfType<XmlNode>().FirstOrDefault(node => node.Name == attributeName);
								}
								if (contentNode == null)
								{
									contentNode = resultDocument.CreateElement(fileNameNode.Name.Substring(0, fileNameNode.Name.Length - 2));
									row.AppendChild(contentNode);
								}
								String attachmentContent = null;
								foreach (Uri knownUri in noteAttachments.Keys)
								{
									if (knownUri.Equals(attachmentUri))
									{
										attachmentContent = Convert.ToBase64String(noteAttachments[attachmentUri]);
										break;
									}
								}
								if (attachmentContent != null)
								{
									// A content node ending in "_file_attachment_filename" is not
									// overwritten; a new node with that 25-character ending
									// replaced by "_file" is appended and filled instead.
									if (contentNode.Name.ToLower().EndsWith("_file_attachment_filename"))
									{
										contentNode = resultDocument.CreateElement(contentNode.Name.Substring(0, contentNode.Name.Length - 25) + "_file");
										row.AppendChild(contentNode);
									}
									contentNode.InnerText = attachmentContent;
								}
							}
						}
					}
				}

				// The debug dump works on a copy; truncation never changes the returned result.
				String processedResult = resultDocument.OuterXml;
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
				{
					int maxFieldLength = GetMaxDebugResultFieldLength(queryBase => inServiceProxy.RetrieveMultiple(queryBase), debugger);
					XDocument debugDocument = XDocument.Parse(processedResult);
					// Leaf values longer than the limit are cut. Example: with limit 100, a
					// 250-character value becomes its first 100 characters plus "... (250
					// characters)".
					foreach (XElement element in debugDocument.Descendants().Where(x => !x.HasElements))
					{
						if ((element.Value?.Length ?? 0) > maxFieldLength)
						{
							element.Value = element.Value.Substring(0, maxFieldLength) + String.Format("... ({0} characters)", element.Value.Length);
						}
					}
					if (debugger != null)
					{
						debugger.Information("PostProcessImageLinks result: " + debugDocument.ToString());
					}
				}
				return processedResult;
			}

			if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && debugger != null)
			{
				int maxFieldLength = GetMaxDebugResultFieldLength(queryBase => inServiceProxy.RetrieveMultiple(queryBase), debugger);
				XDocument debugDocument = XDocument.Parse(inFetchResult);
				foreach (XElement element in debugDocument.Descendants().Where(x => !x.HasElements))
				{
					if ((element.Value?.Length ?? 0) > maxFieldLength)
					{
						element.Value = element.Value.Substring(0, maxFieldLength) + String.Format("... ({0} characters)", element.Value.Length);
					}
				}
				if (debugger != null)
				{
					debugger.Information("PostProcessImageLinks result: " + debugDocument.ToString());
				}
			}
			return inFetchResult;
		}

		/// <summary>
		/// Returns value/label pairs for an option-set-like attribute, or null when the metadata
		/// has no options; the result is a lazy sequence that is evaluated when enumerated, after
		/// the lock has been released.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<KeyValuePair<int, string>> ReadPickListMetaData(string inParenEntity, string inAttributeName, IPTMOrganizationProxy inServiceProxy, string inIntLanguageCode = null, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null)
		{
			// Example key: entity "Account", attribute "IndustryCode" and proxy hash 42 give
			// "account#industrycode#42", so each proxy object keeps its own cache entry.
			String cacheKey = String.Concat(inParenEntity.ToLower(), "#", inAttributeName.ToLower(), "#", inServiceProxy.GetHashCode());

			// The lock is held across the server request, so concurrent lookups for different
			// attributes wait for each other.
			lock (_UsedPickListAttributesLock)
			{
				AttributeMetadata appliedAttribute = null;
				if (!_UsedPickListAttributes.ContainsKey(cacheKey))
				{
					RetrieveAttributeRequest Request = new RetrieveAttributeRequest();
					Request.EntityLogicalName        = inParenEntity;
					Request.LogicalName              = inAttributeName;
					Request.RetrieveAsIfPublished    = true;
					RetrieveAttributeResponse result = (RetrieveAttributeResponse)inServiceProxy.Execute(Request);
					appliedAttribute = result.AttributeMetadata;

					_UsedPickListAttributes.Add(cacheKey, appliedAttribute);
				}

				Int32 givenLangCode = -1;
				// TryParse sets givenLangCode to 0 when the code is null or not a number, so only
				// labels with language code 0 match before the fallback.
				Int32.TryParse(inIntLanguageCode, out givenLangCode);

				IEnumerable<KeyValuePair<int, string>> returnVal = null;
				// Enum, picklist, state and status metadata all supply options; the first one that
				// applies is used.
				OptionMetadataCollection options                 = (((_UsedPickListAttributes[cacheKey] as EnumAttributeMetadata)?.OptionSet.Options))
						?? (((_UsedPickListAttributes[cacheKey] as PicklistAttributeMetadata)?.OptionSet.Options))
						?? (((_UsedPickListAttributes[cacheKey] as StateAttributeMetadata)?.OptionSet.Options))
						?? (((_UsedPickListAttributes[cacheKey] as StatusAttributeMetadata)?.OptionSet.Options));

				// Boolean attributes become two options, false first and then true.
				if (options == null && _UsedPickListAttributes[cacheKey] is BooleanAttributeMetadata)
				{
					OptionMetadataCollection fauxOptions = new OptionMetadataCollection();
					fauxOptions.Add((_UsedPickListAttributes[cacheKey] as BooleanAttributeMetadata).OptionSet.FalseOption);
					fauxOptions.Add((_UsedPickListAttributes[cacheKey] as BooleanAttributeMetadata).OptionSet.TrueOption);
					options = fauxOptions;
				}

				if (options != null)
				{
					// Labels are chosen per option by exact language code, with UserLocalizedLabel
					// as the fallback, which can still leave the label null.
					returnVal = options.Select(a =>
					{
						int i = a.Value.Value;
						var lbl = a.Label.LocalizedLabels
						.Where(x => x.LanguageCode == givenLangCode).FirstOrDefault()?.Label;
						// Sonderfall: UserLocalizedLabel hat ggf. das passende Label
						if (lbl == null) {
							lbl = a.Label?.UserLocalizedLabel?.Label;
						}
						return new KeyValuePair<int, String>(i, lbl);
					});
				}
				else if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && inDebug != null && inDebug is ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)
				{
					inDebug?.Information((appliedAttribute?.GetType().ToString() ?? "no metadat availbable") + " for " + inAttributeName + " of " + inParenEntity + " could be processed.");
				}
				return returnVal;
			}
		}

		/// <summary>
		/// Expands option-set values in the fetch result into ';'-joined values plus labels, using
		/// metadata for every named attribute of the query. On any error the input result is
		/// returned unchanged, because the document is serialized back only at the end.
		/// </summary>
		public static string PostProcessMultiSelectPicklist(string inFetchResult, string sourceQuery, IPTMOrganizationProxy inServiceProxy, ALVORIA.CrmDataProvider.PerfectCoding.IDebugger inDebug = null)
		{
			try
			{
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && inDebug != null && inDebug is ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)
				{
					((ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)inDebug)?.Information(nameof(PostProcessMultiSelectPicklist));
				}

				XmlDocument src = new XmlDocument();
				src.LoadXml(sourceQuery);
				// The wildcard pattern selects every attribute element with a non-empty name
				// attribute.
				var foundNodes = FindNodesByNameAndAttributePattern("name", TankConst.like_wildcard, TankConst.AttributeNodeName, src.ChildNodes);
				if (foundNodes.Count == 0)
				{
					if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && inDebug != null && inDebug is ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)
					{
						((ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)inDebug)?.Information("Metadaten nicht durchsuchbar, Post-Processing übersprungen!");
					}
					return inFetchResult;
				}

				XmlDocument rslt = new XmlDocument();
				rslt.LoadXml(inFetchResult);

				foreach (var foundNode in foundNodes)
				{
					XmlNode search = foundNode;
					// Result elements are matched by the element name equal to the query's name
					// attribute, anywhere in the result.
					var matchedNodes = FindNodes(search.Attributes["name"].Value, rslt.ChildNodes);

					foreach (XmlNode matchedNode in matchedNodes)
					{
						var valueNode = matchedNode;
						var entityLN  = search.Attributes[TankConst.EntityProperty].Value;
						var fieldLN   = search.Attributes[TankConst.NameProperty].Value;
						var owner     = inServiceProxy;
						var languageCode = search.Attributes[TankConst.LanguageCodeProperty];
						// Entity, field and optional language code come from the query node;
						// ReadPickListMetaData returns null for attributes without options, and
						// those are left untouched.
						var result = ReadPickListMetaData(entityLN, fieldLN, owner, (languageCode == null ? null : languageCode.Value), inDebug);

						if (result != null)
						{
							// Brackets are trimmed and the text is split on commas, e.g. "[1,3]"
							// gives "1" and "3".
							string[] splitted = valueNode.InnerText.Trim(new char[] { '[', ']' }).Split(new char[] { ',' });
							// Aktuellen Wert löschen
							valueNode.InnerText = String.Empty;
							valueNode.Attributes[TankConst.NameProperty].Value = String.Empty;

							var typeAttribute = rslt.CreateAttribute(TankConst.TypeProperty);
							typeAttribute.Value = TankConst.PicklistValue;
							valueNode.Attributes.Append(typeAttribute);

							foreach (String strValue in splitted)
							{
								// A value that isn't an integer throws and ends the whole method
								// with the original result; -1 entries are skipped.
								int value = int.Parse(strValue);

								if (value != -1)
								{
									if (!String.IsNullOrEmpty(valueNode.InnerText))
									{
										valueNode.InnerText = valueNode.InnerText + ";";
									}
									valueNode.InnerText = valueNode.InnerText + strValue;
									if (!String.IsNullOrEmpty(valueNode.Attributes[TankConst.NameProperty].Value))
									{
										valueNode.Attributes[TankConst.NameProperty].Value = valueNode.Attributes[TankConst.NameProperty].Value + ";";
									}
									// Example: "[1,3]" with labels Red and Blue gives text "1;3"
									// and a name attribute "Red;Blue"; an unknown value adds an
									// empty label.
									valueNode.Attributes[TankConst.NameProperty].Value = valueNode.Attributes[TankConst.NameProperty].Value + result.Where(x => x.Key == value).FirstOrDefault().Value;
								}
							}
						}
					}
				}

				// The rewritten document replaces the input only when every node was processed
				// without error.
				inFetchResult = rslt.OuterXml;
			}
			catch (Exception ex)
			{
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && inDebug != null && inDebug is ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)
				{
					((ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)inDebug)?.Error("Error while PostProcessMultiSelectPicklist", ex);
				}
			}
			finally
			{
				if (ALVORIA.CrmDataProvider.PerfectCoding.Debugger.DebuggingIsActive && inDebug != null && inDebug is ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)
				{
					((ALVORIA.CrmDataProvider.PerfectCoding.IDebugger)inDebug)?.Information("PostProcessMultiSelectPicklist done.");
				}
			}

			return inFetchResult;
		}

		/// <summary>
		/// Recursive search by element name: matches among the given nodes come first, then the
		/// matches under each node in turn. Example: entity with children attribute a and
		/// link-entity (holding attribute b) yields a, then b.
		/// </summary>
		public static List<XmlNode> FindNodes(string nodeName, XmlNodeList nodes)
		{
			List<XmlNode> ret = new List<XmlNode>();
			foreach (XmlNode node in nodes)
			{
				if (node.Name == nodeName)
				{
					ret.Add(node);
				}
			}

			foreach (XmlNode node in nodes)
			{
				ret.AddRange(FindNodes(nodeName, node.ChildNodes));
			}
			return ret;
		}

		/// <summary>
		/// Returns the first node whose attribute equals the value, checking the whole current
		/// level before descending depth-first; a null value matches the first node that lacks the
		/// attribute.
		/// </summary>
		public static XmlNode FindNodeByAttribute(string attributeName, string attributeValue, XmlNodeList nodes, bool caseSensitive = true)
		{
			foreach (XmlNode node in nodes)
			{
				var val = GetAttribute(attributeName, node);
				if (caseSensitive)
				{
					if (val == attributeValue)
					{
						return node;
					}
				}
				else
				{
					// Case-insensitive mode lowercases both sides only when both are non-null;
					// otherwise it matches only when both are null.
					if (val != null && attributeValue != null)
					{
						if (val.ToLower() == attributeValue.ToLower())
						{
							return node;
						}
					}
					else if (val == attributeValue)
					{
						return node;
					}
				}
			}

			XmlNode ret = null;
			foreach (XmlNode node in nodes)
			{
				ret = FindNodeByAttribute(attributeName, attributeValue, node.ChildNodes, caseSensitive);
				if (ret != null)
				{
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Same matching as FindNodeByAttribute but collects all matches, current level first and
		/// then each node's subtree.
		/// </summary>
		public static List<XmlNode> FindNodesByAttribute(string attributeName, string attributeValue, XmlNodeList nodes, bool caseSensitive = true)
		{
			List<XmlNode> ret = new List<XmlNode>();
			foreach (XmlNode node in nodes)
			{
				var val = GetAttribute(attributeName, node);
				if (caseSensitive)
				{
					if (val == attributeValue)
					{
						ret.Add(node);
					}
				}
				else
				{
					if (val != null && attributeValue != null)
					{
						if (val.ToLower() == attributeValue.ToLower())
						{
							ret.Add(node);
						}
					}
					else if (val == attributeValue)
					{
						ret.Add(node);
					}
				}
			}

			foreach (XmlNode node in nodes)
			{
				ret.AddRange(FindNodesByAttribute(attributeName, attributeValue, node.ChildNodes, caseSensitive));
			}

			return ret;
		}

		/// <summary>
		/// Returns null for nodes without an attribute collection, such as text nodes and
		/// documents, and for missing attributes.
		/// </summary>
		public static string GetAttribute(string attrName, XmlNode node)
		{
			if (node.Attributes == null)
			{
				return null;
			}

			var attrib = node.Attributes.GetNamedItem(attrName);
			if (attrib != null)
			{
				return attrib.Value;
			}

			return null;
		}

		/// <summary>
		/// Merges merge's children into src recursively: a same-named child whose attributes match
		/// is merged further, and anything unmatched is deep-copied and appended.
		/// </summary>
		public static void Merge(XmlNode src, XmlNode merge)
		{
			foreach (XmlNode currNode in merge.ChildNodes)
			{
				List<XmlNode> addNodes       = new List<XmlNode>();
				Dictionary<XmlNode, XmlNode> foundNodes = new Dictionary<XmlNode, XmlNode>();
				bool nodeExists                   = false;
				XmlNode nodeExistsNode            = null;
				foreach (XmlNode srcChild in src.ChildNodes)
				{
					if (srcChild.Name == currNode.Name)
					{
						// Nodes sind gleich; es werden jetzt die Attribute untersucht
						// wir müssen sicherstellen, dass alle Attribute sich decken
						var allEqual = false;
						// Two elements match only when their attribute counts are equal and every
						// value agrees in both directions; a missing attribute name throws, is
						// caught and counts as no match. Example: base <a>1</a> merged with
						// <a>1</a><b>2</b> gains b, while an <a> with a different attribute value
						// would be appended as a second a.
						if (srcChild.Attributes != null && currNode.Attributes != null)
						{
							try
							{
								if (srcChild.Attributes.Count == currNode.Attributes.Count)
								{
									foreach (XmlAttribute attr in srcChild.Attributes)
									{
										if (attr.Value != currNode.Attributes[attr.Name].Value)
										{
											allEqual = true;
											break;
										}
									}
									foreach (XmlAttribute attr in currNode.Attributes)
									{
										if (attr.Value != srcChild.Attributes[attr.Name].Value)
										{
											allEqual = true;
											break;
										}
									}
								}
								else
								{
									allEqual = true;
								}
							}
							catch
							{
								allEqual = true;
							}
							// With several matching children the last one found receives the
							// merge.
							nodeExists = nodeExists || !allEqual;
							if (!allEqual)
							{
								nodeExistsNode = srcChild;
							}
						}
						else
						{
							// When either node has no attribute collection, as with text nodes,
							// the name alone makes a match, so the base node's text is kept.
							nodeExists = true;
							nodeExistsNode = srcChild;
						}
					}
				}

				if (nodeExists)
				{
					foundNodes.Add(nodeExistsNode, currNode);
				}
				else
				{
					addNodes.Add(currNode);
				}

				foreach (XmlNode node in addNodes)
				{
					// Unmatched nodes are imported into src's document before they are appended,
					// since they come from another document.
					src.AppendChild(src.OwnerDocument.ImportNode(node, true));
				}

				foreach (var found in foundNodes)
				{
					Merge(found.Key, found.Value);
				}
			}
		}

		/// <summary>
		/// Searches only the given level and returns the first node with that name, or null.
		/// </summary>
		public static XmlNode FindNodeFlat(string nodeName, XmlNodeList nodes)
		{
			foreach (XmlNode node in nodes)
			{
				if (node.Name == nodeName)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first search whose matches are element nodes only; because InnerText includes all
		/// descendant text, an element and its element ancestors can all match.
		/// </summary>
		public static List<XmlNode> FindNodesByValue(string inValue, XmlNodeList nodes)
		{
			List<XmlNode> ret = new List<XmlNode>();
			foreach (XmlNode node in nodes)
			{
				if (node.InnerText.Like(inValue))
				{
					if (node.NodeType == XmlNodeType.Element)
					{
						ret.Add(node);
					}
				}
				ret.AddRange(FindNodesByValue(inValue, node.ChildNodes));
			}
			return ret;
		}

		/// <summary>
		/// Compares the whole InnerXml, markup included, and optionally lowercases both names and
		/// values; each node is checked before its subtree.
		/// </summary>
		public static List<XmlNode> FindNodesByNameAndValue(string inNodeName, string inValue, XmlNodeList nodes, bool caseSensitive = true)
		{
			List<XmlNode> ret = new List<XmlNode>();
			foreach (XmlNode node in nodes)
			{
				var nodeName = node.Name;
				var searchName = inNodeName;
				if (!caseSensitive)
				{
					nodeName = nodeName.ToLower();
					searchName = searchName.ToLower();
				}

				if (nodeName == searchName)
				{
					var nodeValue = node.InnerXml;
					var searchValue = inValue;
					if (!caseSensitive)
					{
						nodeValue = nodeValue.ToLower();
						searchValue = searchValue.ToLower();
					}
					if (nodeValue == searchValue)
					{
						ret.Add(node);
					}
				}
				ret.AddRange(FindNodesByNameAndValue(inNodeName, inValue, node.ChildNodes, caseSensitive));
			}
			return ret;
		}

		/// <summary>
		/// Like FindNodeByAttribute but also requires the element name; the name comparison is
		/// always case-sensitive, and only the attribute value follows caseSensitive.
		/// </summary>
		public static XmlNode FindNodeByNameAndAttribute(string attributeName, string attributeValue, string nodeName, XmlNodeList nodes, bool caseSensitive = true)
		{
			foreach (XmlNode node in nodes)
			{
				var val = GetAttribute(attributeName, node);
				if (caseSensitive)
				{
					if (val == attributeValue && node.Name == nodeName)
					{
						return node;
					}
				}
				else
				{
					// Values are lowercased only when non-null, so null equals only null.
					string valL             = val;
					string attributeValueL  = attributeValue;

					if (valL != null)
					{
						valL = valL.ToLower();
					}

					if (attributeValueL != null)
					{
						attributeValueL = attributeValueL.ToLower();
					}

					if (valL == attributeValueL && node.Name == nodeName)
					{
						return node;
					}
				}
			}

			XmlNode ret = null;
			foreach (XmlNode node in nodes)
			{
				ret = FindNodeByNameAndAttribute(attributeName, attributeValue, nodeName, node.ChildNodes, caseSensitive);
				if (ret != null)
				{
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Collects nodes with the given element name whose attribute matches the pattern; the
		/// wildcard constant matches any non-empty value instead of calling Like.
		/// </summary>
		public static List<XmlNode> FindNodesByNameAndAttributePattern(string attributeName, string attributeValuePattern, string nodeName, XmlNodeList nodes)
		{
			List<XmlNode> ret = new List<XmlNode>();
			foreach (XmlNode node in nodes)
			{
				var val = GetAttribute(attributeName, node);
				if (attributeValuePattern == TankConst.like_wildcard)
				{
					if (!String.IsNullOrEmpty(val) && (node.Name == nodeName))
					{
						ret.Add(node);
					}
				}
				else if (val.Like(attributeValuePattern) && node.Name == nodeName)
				{
					ret.Add(node);
				}
			}

			foreach (XmlNode node in nodes)
			{
				ret.AddRange(FindNodesByNameAndAttributePattern(attributeName, attributeValuePattern, nodeName, node.ChildNodes));
			}

			return ret;
		}

		/// <summary>
		/// Same matching as FindNodeByNameAndAttribute, but only on the given level without
		/// descending.
		/// </summary>
		public static XmlNode FindNodeByNameAndAttributeFlat(string attributeName, string attributeValue, string nodeName, XmlNodeList nodes, bool caseSensitive = true)
		{
			foreach (XmlNode node in nodes)
			{
				var val = GetAttribute(attributeName, node);
				if (caseSensitive)
				{
					if (val == attributeValue && node.Name == nodeName)
					{
						return node;
					}
				}
				else
				{
					string valL             = val;
					string attributeValueL  = attributeValue;

					if (valL != null)
					{
						valL = valL.ToLower();
					}

					if (attributeValueL != null)
					{
						attributeValueL = attributeValueL.ToLower();
					}

					if (valL == attributeValueL && node.Name == nodeName)
					{
						return node;
					}
				}
			}

			return null;
		}

		#endregion
	}
}

/*
 * Creates SharePoint lists on demand, writes field values onto the list item behind a file, and
 * attaches authentication and proxy settings to the client context's outgoing web requests. Each
 * public entry point opens a debugger scope chosen by the tracking Guid, applies URL redirects,
 * and on failure logs the whole exception chain. It then either rethrows (when
 * Debugger.ThrowOnException is set) or returns a fallback value. Attribute saving flows from XML
 * into a key/value dictionary and then into a batch update; a failed batch of several attributes
 * is retried one field at a time. These methods rely on the shared clientContext and clientWeb
 * fields, which CreateList initializes lazily and the attribute methods expect to be ready.
 * ToggleTokenHandlingMode decides which ExecutingWebRequest handler is attached to a context.
 */
using System;
using ALVORIA.CrmDataProvider.Helper;
using Microsoft.SharePoint.Client;
using System.IO;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.Collections.Generic;
using System.Net;
using ALVORIA.CrmDataProvider.ADAL.Server2Server;
using System.Xml;
using static ALVORIA.CrmDataProvider.Helper.ADFSCookieController;

// ReSharper disable once IdentifierTypo
namespace NORVIRA
{
    
	public partial class SharePointConnection
	{
		/// <summary>
		///     Creates a new list from the given template (a document library by default), unless it already exists
		/// </summary>
		/// <param name="inFullListName">Full URL List to be created</param>
		/// <param name="inListTemplate">Template of the list to be created</param>
		/// <param name="inGuid">A unique identifier used to track activity on SharePoint from set of a transactions </param>
		/// <returns>Success</returns>
		public bool CreateList(string inFullListName, ListTemplateType inListTemplate = ListTemplateType.DocumentLibrary, Guid? inGuid = null)
		{
			IDebugger debugger = null;
			ListCreationInformation _listCreate;

			// With no Guid, or an empty one, the user-level debugger is used; otherwise the plugin
			// debugger tied to that Guid, so log lines from one transaction stay together.
			if (Debugger.DebuggingIsActive)
			{
				if (!inGuid.HasValue || (Guid)inGuid == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					debugger = Debugger.PluginDebugger((Guid)inGuid).StartMemberDebugging();
			}

			try
			{
				// Redirects are applied before logging and connecting, so the logs and the
				// connection URI both use the rewritten address.
				inFullListName = ApplyRedirects(inFullListName);
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information(@"inFullListName : " + inFullListName);
					debugger.Information(@"inGuid : " + inGuid);
				}

				// The connection is built lazily from the list URL plus the persisted init
				// parameters, so this method can be the first call made on a fresh instance.
				if (clientContext == null)
				{
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(@"Connecting to SharePoint list.");

					InitializeConnection(
						SharePointUser,
						SharePointPassword,
						SharePointDomain,
						new Uri(inFullListName),
						_persitantInitParameters.inGuid,
						_persitantInitParameters.inServerNameWithSites,
						_persitantInitParameters.inRelativeUrl,
                        null,
						_persitantInitParameters.inHomeRealmAdfs,
						_persitantInitParameters.inAuthAdfs,
						_persitantInitParameters.inRelyingPartyTrustIdentifiersCrm,
						_persitantInitParameters.inRelyingPartyTrustIdentifiersSP,
						_persitantInitParameters.inAlternativeSPConfiguration,
						_persitantInitParameters.inURLExceptionList,
						true,
						null,
						false,
						true,
						_persitantInitParameters.inEnableFormsAuthentication,
						_persitantInitParameters.inAdalEnabled,
						_persitantInitParameters.inAdalConnection						
						);
				}

				// The web is loaded once and cached in clientWeb; later calls reuse it without
				// another round trip.
				if (clientWeb == null)
				{
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(@"Loading Client Web");
					clientWeb = clientContext.Web;
					clientContext.Load(clientWeb);
					clientContext.ExecuteQuery();
				}

				_listCreate = new ListCreationInformation();
				inFullListName = inFullListName.TrimEnd('/');
				string NewListName = inFullListName.Substring(inFullListName.LastIndexOf(@"/")).Trim('/');
				if (Debugger.DebuggingIsActive)
				{
					if (debugger != null) debugger.Information(@"Checking list " + NewListName + "...");
				}

				// GetByTitle only builds a query; the list is not looked up until ExecuteQuery
				// runs below.
				List _lst = clientWeb.Lists.GetByTitle(NewListName);

				// Any failure while loading is treated as "list absent", whatever its cause. An
				// existing list returns true without its template being compared to
				// inListTemplate.
				try
				{
					clientContext.Load(_lst);
					clientContext.ExecuteQuery();
					if (Debugger.DebuggingIsActive)
					{
						if (debugger != null) debugger.Information(@"list " + NewListName + " exists");
					}
					return true;
				}
				catch
				{
					if (Debugger.DebuggingIsActive)
					{
						if (debugger != null) debugger.Information(@"list " + NewListName + " doesn't exist");
					}
				}

				_listCreate.Title = NewListName;
				// The enum value is cast to the integer template id that ListCreationInformation
				// expects; Lists.Add only queues the creation until ExecuteQuery.
				_listCreate.TemplateType = (int)inListTemplate;
				clientWeb.Lists.Add(_listCreate);
				clientContext.ExecuteQuery();

				return true;
			}
			catch (Exception exc)
			{
				// The full InnerException chain and LastException are recorded, so callers can
				// inspect the failure even when false is returned.
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(exc);
					for (Exception _innerEx = exc.InnerException; _innerEx != null; _innerEx = _innerEx.InnerException)
						debugger.InnerError(_innerEx);

					debugger.LastException = exc;
				}
				// With ThrowOnException the original exception propagates; otherwise control falls
				// through to return false.
				if (Debugger.ThrowOnException)
					throw;

				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information(@"An unknown eror occured while performing list test");
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.StopMemberDebugging();
			}

			return false;
		}
		/// <summary>
		/// Save a single attribute on the item of the given file.
		/// </summary>
		/// <param name="inFullFileName">Full URL of the file</param>
		/// <param name="inAttributeName">Name of the field to be set</param>
		/// <param name="inAttributeValue">Value of the field to be set</param>
		/// <param name="inGuid">A unique identifier used to track activity on SharePoint from set of a transactions </param>
		/// <returns>Result message</returns>
		private string SaveAttributes(string inFullFileName, string inAttributeName, object inAttributeValue, Guid? inGuid)
		{
			// A single field is wrapped into a one-entry dictionary and saved in batch mode.
			// Because the retry path needs more than one attribute, a failure here returns the
			// error message directly.
			return SaveAttributes(inFullFileName, new Dictionary<string, object> { { inAttributeName, inAttributeValue } }, inGuid, false);
		}
		/// <summary>
		/// Save attributes on the item of the given file. If updating all attributes at once fails, they are updated one by one.
		/// </summary>
		/// <param name="inFullFileName">Full URL of the file</param>
		/// <param name="inAlAttributes">Field names and their values</param>
		/// <param name="inGuid">A unique identifier used to track activity on SharePoint from set of a transactions </param>
		/// <param name="inCreateIfAbsent">Update the attributes one by one, skipping those that fail</param>
		/// <returns>Result message</returns>
		private string SaveAttributes(string inFullFileName, Dictionary<string, object> inAlAttributes, Guid? inGuid, bool inCreateIfAbsent)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (!inGuid.HasValue || (Guid)inGuid == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					debugger = Debugger.PluginDebugger((Guid)inGuid).StartMemberDebugging();
			}
			try
			{
				inFullFileName = ApplyRedirects(inFullFileName);
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information(@"inCreateIfAbsent : " + inCreateIfAbsent.ToString());
					debugger.Information(@"inFullFileName : " + inFullFileName);
					foreach (var _attribute in inAlAttributes)
						debugger.Information(_attribute.Key + @" : " + _attribute.Value);
				}


                string _serverRelativeUrl = StripDefaultPortsFromUrl(inFullFileName).Substring(new Uri(clientContext.Url).GetLeftPart(UriPartial.Authority).Length);

                int _index = inFullFileName.LastIndexOf('/');
                string _folderUrl = inFullFileName.Substring(0, _index);
                string _fileName = inFullFileName.Substring(_index + 1);

                if (Debugger.DebuggingIsActive)
                {
                    if (debugger != null) debugger.Information(@"Getting " + _serverRelativeUrl + @"...");
                }

                _serverRelativeUrl = MRemoveWebUrlAndItsDomainFromPath(clientContext, _serverRelativeUrl, debugger);

                // Encoded spaces are turned back into literal spaces so the path matches the
                // stored file name.
                Microsoft.SharePoint.Client.File _file = clientWeb.GetFileByServerRelativeUrl(_serverRelativeUrl.Replace("%20", @" "));

                clientContext.Load(_file);
                clientContext.ExecuteQuery();

                // Two round trips are made: the first loads the file, the second loads the list
                // item that holds its field values.
                ListItem _listItem = _file.ListItemAllFields;
                clientContext.Load(_listItem);
                clientContext.ExecuteQuery();

                // Counts attributes whose individual commit failed in one-by-one mode; it feeds
                // the summary message.
                int _suppressedFields = 0;
                try
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null) debugger.Information(@"Updating field values");
                    }

                    foreach (var _colVal in inAlAttributes)
                    {

                        try
                        {
                            // A Tuple<string, Field> value asks for a content type change. When
                            // the field's schema XML mentions ContentTypeId, every list content
                            // type whose name matches Item1 via Like is assigned, so the last
                            // match wins. A tuple whose field lacks ContentTypeId changes nothing.
                            if (_colVal.Value is Tuple<string, Field>)
                            {
                                try
                                {
                                    Tuple<string, Field> _ctInfo = (Tuple<string, Field>)_colVal.Value;
                                    if (_ctInfo.Item2.SchemaXml.Contains(@"ContentTypeId"))
                                    {
                                        clientContext.Load(_listItem.ParentList.ContentTypes);
                                        clientContext.ExecuteQuery();

                                        bool _changeSet = false;
                                        foreach (Microsoft.SharePoint.Client.ContentType _ct in _listItem.ParentList.ContentTypes)
                                        {
                                            if (_ct.Name.Like(_ctInfo.Item1))
                                            {
                                                _listItem["ContentTypeId"] = _ct.Id;
                                                _changeSet = true;
                                            }
                                        }
                                        if (!_changeSet) throw new ArgumentException(@"Content Type " + _ctInfo.Item1 + @" not found in target list.");
                                    }
                                }
                                catch
                                {
                                    // Every failure in the content type branch, including "not
                                    // found", is replaced by this generic ArgumentException.
                                    throw new ArgumentException(@"Failed to set content type to item. " + _colVal.Value + @" doesn't contain valid content type information.");
                                }
                            }
                            else
                            {
                                // Plain values are only staged on the client object; nothing
                                // reaches SharePoint until an ExecuteQuery.
                                _listItem[_colVal.Key] = _colVal.Value;
                            }

                            // One-by-one mode commits each field right after it is set, so one bad
                            // field cannot block the others.
                            if (inCreateIfAbsent)
                            {
                                try
                                {
                                    _listItem.Update();
                                    clientContext.Load(_listItem);
                                    clientContext.ExecuteQuery();
                                }
                                catch
                                {
                                    // After a failed commit the staged values are cleared and the
                                    // item reloaded, so the rejected value is not resent with the
                                    // next field. The failure is then counted and rethrown to the
                                    // per-attribute catch.
                                    _listItem.FieldValues.Clear();
                                    clientContext.Load(_listItem);
                                    clientContext.ExecuteQuery();
                                    _suppressedFields++;
                                    throw;
                                }
                            }
                        }
                        catch (Exception _eAttr)
                        {
                            // In batch mode any attribute error aborts the loop and goes to the
                            // outer handler; in one-by-one mode it is only logged and the loop
                            // continues.
                            if (!inCreateIfAbsent)
                                throw;
                            if (Debugger.DebuggingIsActive)
                            {
                                if (debugger != null) debugger.Error(@"Can't resolve attribute: " + _colVal.Key, _eAttr);
                            }
                        }
                    }

                    // Batch mode sends every staged field in a single Update and ExecuteQuery.
                    if (!inCreateIfAbsent)
                    {
                        _listItem.Update();
                        clientContext.Load(_listItem);
                        clientContext.ExecuteQuery();
                    }

                    // Example: with 5 attributes of which 2 failed, the message reports "5
                    // attributes, 2 suppresed".
                    if (_suppressedFields > 0)
                        return @"Attributes were be updated in SharePoint Server. (" + inAlAttributes.Count + @" attributes, " + _suppressedFields + @" suppresed. See log file for details.)";

                    else return @"All Attributes were been updated in SharePoint Server.";
                }
                catch (Exception _ex)
                {
                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null) debugger.Error(@"ERROR, Couldn't update the item.", _ex);
                    }

                    // A failed batch of two or more attributes is retried by this same method in
                    // one-by-one mode after clearing the staged values. The retry passes true, so
                    // this branch cannot recurse a second time.
                    if (inAlAttributes.Count > 1 && !inCreateIfAbsent)
                    {
                        _listItem.FieldValues.Clear();
                        clientContext.Load(_listItem);
                        clientContext.ExecuteQuery();

                        if (Debugger.DebuggingIsActive)
                        {
                            if (debugger != null) debugger.Information(@"Retrying to update the attributes one by one.");
                        }

                        try
                        {
                            // If the retry itself throws, the error is logged and the original
                            // batch error message is returned below.
                            return SaveAttributes(inFullFileName, inAlAttributes, inGuid, true);
                        }
                        catch
                        {
                            if (Debugger.DebuggingIsActive)
                            {
                                if (debugger != null) debugger.Error(@"Failed updating second attempt.", _ex);
                            }
                        }
                    }

                    if (Debugger.DebuggingIsActive)
                    {
                        if (debugger != null) debugger.Information(@"The following fields were unchanged:");
                        // Logs the field values still held on the item after the failure.
                        foreach (var _fv in _listItem.FieldValues)
                            if (debugger != null) debugger.Information(@"Field, Value: " + _fv.Value);
                    }

                    // The inner exception's message is appended directly, with no separator.
                    string _msg = _ex.Message;
                    if (_ex.InnerException != null)
                        _msg += _ex.InnerException.Message;

                    return _msg;
                }
            }
            catch (Exception _exc)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(_exc);
					for (Exception _innerEx = _exc.InnerException; _innerEx != null; _innerEx = _innerEx.InnerException)
						debugger.InnerError(_innerEx);

					debugger.LastException = _exc;
				}
				if (Debugger.ThrowOnException)
					throw;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.StopMemberDebugging();
			}
			// Null is returned only when a failure outside the update block, such as loading the
			// file, was swallowed.
			return null;
		}

		/// <summary>
		/// Save item with Attributes that are defined in the SharePoint list.
		/// </summary>
		/// <param name="inFullFileName">Uploaded FullFileName path. Source type specify whether the file located on the sharepoint server or on the CRM server, if on CRM then the value is the file name</param>
		/// <param name="inXml">Xml holding attribute elements with key and value children</param>
		/// <param name="inGuid">A unique identifier used to track activity on SharePoint from set of a transactions </param>
		/// <param name="inCreateIfAbsent">Update the attributes one by one, skipping those that fail</param>
		/// <returns>An altered file xml</returns>
		public Dictionary<string, string> SaveAttributes(string inFullFileName, string inXml, Guid? inGuid = null, bool inCreateIfAbsent = false)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (!inGuid.HasValue || (Guid)inGuid == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					debugger = Debugger.PluginDebugger((Guid)inGuid).StartMemberDebugging();
			}
			try
			{
				inFullFileName = ApplyRedirects(inFullFileName);
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information(@"inFullFileName : " + inFullFileName);
					debugger.Information(@"inXml : " + inXml);
					debugger.Information(@"inGuid : " + inGuid);
					debugger.Information(@"inCreateIfAbsent : " + inCreateIfAbsent);
				}

				Dictionary<string, string> _returnVal = new Dictionary<string, string>();
				// Empty or null XML returns an empty dictionary without contacting SharePoint.
				if (string.IsNullOrEmpty(inXml))
				{
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(@"inXml parameter is null (Not updating any attribute).");
					return _returnVal;
				}

				Dictionary<string, object> _alAttributes = new Dictionary<string, object>();

				XmlDocument _doc = new XmlDocument();
				// Malformed XML also yields an empty dictionary and is never rethrown, even with
				// ThrowOnException.
				try { _doc.LoadXml(inXml); }
				catch
				{
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(@"Xml could't loaded for update parameter.");

					return new Dictionary<string, string>();
				}
				// Each attribute element contributes its trimmed key and untrimmed value. For
				// example, <attribute><key> Title </key><value>Report</value></attribute> becomes
				// "Title" → "Report". Elements lacking key or value are skipped, and a repeated
				// key makes Add throw into the outer catch.
				foreach (XmlNode _attr in XmlHelper.FindNodes(@"attribute", _doc.ChildNodes, true))
				{
					XmlNode _key = XmlHelper.FindNode(@"key", _attr.ChildNodes);
					XmlNode _value = XmlHelper.FindNode(@"value", _attr.ChildNodes);

					if (_key != null && _value != null)
						_alAttributes.Add(_key.InnerText.Trim(), _value.InnerText);
				}
				// The parsed pairs go to the five-argument SaveAttributes overload, whose
				// dictionary result is returned unchanged.
				return SaveAttributes(inFullFileName, _alAttributes, inGuid, inCreateIfAbsent, true);
			}
			catch (Exception _exc)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(_exc);
					for (Exception _innerEx = _exc.InnerException; _innerEx != null; _innerEx = _innerEx.InnerException)
						debugger.InnerError(_innerEx);

					debugger.LastException = _exc;
				}
				if (Debugger.ThrowOnException)
					throw;

				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information(@"An unknown eror occured while performing list test");
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.StopMemberDebugging();
			}

			// Reached only after a swallowed failure; callers get an empty dictionary rather than
			// null.
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// Runs before each client context request. A bearer token takes precedence and returns
		/// early. Otherwise ADFS cookies are attached, or, when neither is available, the request's
		/// credentials are left unchanged. The proxy is applied in every path where SPProxy is set.
		/// </summary>
		public void OnClientContextExecutingWebRequest(object sender, WebRequestEventArgs e)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
			}			
			
			if (AdalDesktopConnection != null)
			{
				// The header value is BearerToken exactly as the ADAL connection supplies it.
				e.WebRequestExecutor.RequestHeaders[@"Authorization"] = AdalDesktopConnection.BearerToken;
				if (SPProxy != null)
					e.WebRequestExecutor.WebRequest.Proxy = SPProxy;

				return;
			}

			else if (_ADFSCookieController != null)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information(@"Request to be submitted with ADFS cookies.. " + _ADFSCookieController);
				
				// Each request gets the SharePoint cookie container from the ADFS controller,
				// replacing any container already on the request.
				e.WebRequestExecutor.WebRequest.CookieContainer = _ADFSCookieController.GetCookies(eCookieType.SharePoint);
			}
			else if (Debugger.DebuggingIsActive && debugger != null)
				debugger.Information(@"Request to be submitted with Win 2012 service principle credentials used as NetworkCredential.");

			if (SPProxy != null)
				e.WebRequestExecutor.WebRequest.Proxy = SPProxy;

		}
		/// <summary>
		/// Alternative request handler for forms-based setups: it adds the
		/// X-FORMS_BASED_AUTH_ACCEPTED header with value "f" and applies the proxy.
		/// </summary>
		public void OnClientContextExecutingWebRequestFormsSupport(object sender, WebRequestEventArgs e)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
			}
			e.WebRequestExecutor.RequestHeaders.Add(@"X-FORMS_BASED_AUTH_ACCEPTED", @"f");
			
			if (Debugger.DebuggingIsActive && debugger != null)
				debugger.Information(@"Request to be submitted with FormsSupport over ClientContext.");

			if (SPProxy != null)
				e.WebRequestExecutor.WebRequest.Proxy = SPProxy;
		}

		/// <summary>
		/// Attaches the cookie handler when the ADFS controller reports a cookie scenario, or the
		/// forms handler when inUpgradeToFedAuthIfNTLMUnauthorized is set, and returns true in
		/// either case. It returns false when neither handler was attached.
		/// </summary>
		private bool ToggleTokenHandlingMode(ClientContext inClientContext, bool inUpgradeToFedAuthIfNTLMUnauthorized)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				if (contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging();
				else
					debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging();
			}
			bool _isSecondAuthAttempt = false;

			if (_ADFSCookieController != null)
				_isSecondAuthAttempt = _ADFSCookieController.IsCookieEnabledScenario;

			if (Debugger.DebuggingIsActive && debugger != null)
				debugger.Information(@"Is cookie enabled = " + _isSecondAuthAttempt.ToString());

			if (_ADFSCookieController != null && _isSecondAuthAttempt)
			{
				// Only the cookie branch falls back to the shared clientContext; the forms branch
				// needs a non-null inClientContext.
				if (inClientContext == null)
					inClientContext = clientContext;

				if (inClientContext != null)
				{
					// Unsubscribing first keeps the handler from running twice per request when
					// this method is called repeatedly; removing a handler that was never added is
					// a no-op.
					try { inClientContext.ExecutingWebRequest -= OnClientContextExecutingWebRequest; }
					catch { }

					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(@"Enabling ADFS cookie authentication");
					
					inClientContext.ExecutingWebRequest += OnClientContextExecutingWebRequest;

					return true;
				}
			}
			else
			{
				if (Debugger.DebuggingIsActive && debugger != null)
					debugger.Information(@"Using client credentials.. cookie auth is disabled.");

				if (inUpgradeToFedAuthIfNTLMUnauthorized)
				{
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(@"Forms authentication forced by configuration.");

					// The same unsubscribe-then-subscribe order keeps exactly one forms handler
					// attached.
					try { inClientContext.ExecutingWebRequest -= OnClientContextExecutingWebRequestFormsSupport; }
					catch { }
					if (Debugger.DebuggingIsActive && debugger != null)
						debugger.Information(@"Adding new feature wants to use OnClientContextExecutingWebRequestFormsSupport.");

					inClientContext.ExecutingWebRequest += OnClientContextExecutingWebRequestFormsSupport;
					return true;
				}
			}

			return false;
		}
	}
}

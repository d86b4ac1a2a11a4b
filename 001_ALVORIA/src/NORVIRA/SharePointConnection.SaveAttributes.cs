/*
 * Writes metadata values onto a SharePoint file and lists a folder's subfolders, folder names and
 * files, all through the clientContext shared by this partial class. Each method first passes its
 * URL through ApplyRedirects and then converts between absolute and server-relative forms as the
 * client object model needs. SaveAttributes gets a type name for each key, has
 * VerifyOrCreateAttributes resolve the matching fields, and converts each value by the field's
 * kind. It then writes the values either one per call or in one batched call to another
 * SaveAttributes overload. Errors are logged when debugging is active and usually end in an empty
 * or null result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Client;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace NORVIRA
{
	public partial class SharePointConnection
	{
		/// <summary>
		/// Returns one report string per input key, plus one extra entry when values are batched. A
		/// non-empty inGuid selects the plugin debugger and is also passed on to the field checks
		/// and the writes. bulkAssign chooses between one write per field and a single write at the
		/// end.
		/// </summary>
		public Dictionary<string, string> SaveAttributes(string inFullFileName, Dictionary<string, object> inAttributes, Guid? inGuid = null, Boolean inCreateIfAbsent = false, bool bulkAssign = true)
		{
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				// A null or empty Guid falls back to the user-level debugger, so logging still
				// works without a plugin context.
				if (!inGuid.HasValue || inGuid.Value == Guid.Empty) debugger = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1283051049), null);
				else debugger = Debugger.PluginDebugger(inGuid.Value).StartMemberDebugging(dx.ars(-1283051049), null);
			}
			try
			{
				// Redirects are applied first, so the log output, the URL prefixing and the
				// connection setup all see the redirected path.
				inFullFileName = ApplyRedirects(inFullFileName);
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Information(dx.ars(-1283051096) + inFullFileName);
					debugger.Information(dx.ars(-1283051136) + inAttributes.Count);
					debugger.Information(dx.ars(-1283049135) + inGuid);
					debugger.Information(dx.ars(-1283051110) + inCreateIfAbsent.ToString());
				}
				if (!inFullFileName.Like(dx.ars(-1282886345)) && !inFullFileName.Like(dx.ars(-1282886394))) // Prefix the SharePoint server part for relative paths
				{
					if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283051408));
					try
					{
						// Only the scheme, host and port of SharepointServerURL are kept, joined
						// to the path without its leading slash. If that URL cannot be parsed, the
						// error is logged and the path stays relative.
						inFullFileName = new Uri(SharepointServerURL).GetLeftPart(UriPartial.Authority).TrimEnd('/') + dx.ars(-1282655899) + inFullFileName.TrimStart('/');
						if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283051469) + inFullFileName);
					}
					catch (Exception ex)
					{
						if (Debugger.DebuggingIsActive && debugger != null) debugger.Error(dx.ars(-1283051501), ex);
					}
				}
				// The connection is opened lazily from the stored init parameters, with the file
				// URL as the Uri. A path that is still relative makes new Uri throw, and the outer
				// catch then handles it.
				if (clientContext == null)
				{
					if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283048341));
					InitializeConnection(SharePointUser, SharePointPassword, SharePointDomain, new Uri(inFullFileName), _persitantInitParameters.inGuid, _persitantInitParameters.inServerNameWithSites, _persitantInitParameters.inRelativeUrl, null, _persitantInitParameters.inHomeRealmAdfs, _persitantInitParameters.inAuthAdfs, _persitantInitParameters.inRelyingPartyTrustIdentifiersCrm, _persitantInitParameters.inRelyingPartyTrustIdentifiersSP, _persitantInitParameters.inAlternativeSPConfiguration, _persitantInitParameters.inURLExceptionList, true, null, false, true, _persitantInitParameters.inEnableFormsAuthentication, _persitantInitParameters.inAdalEnabled, _persitantInitParameters.inAdalConnection);
				}
				Dictionary<string, string> result = new Dictionary<string, string>();
				Dictionary<string, object> attributesForBulkAssign = new Dictionary<string, object>();
				Dictionary<string, string> attributeMapping = new Dictionary<string, string>();
				if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283051266));
				if (Debugger.DebuggingIsActive && debugger != null && OnGetAttributeType != null) debugger.Information(dx.ars(-1283051302));
				foreach (string key in inAttributes.Keys)
				{
					// Each key gets a type name from the OnGetAttributeType handler, or one fixed
					// default when no handler is attached. The keys come from a dictionary, so Add
					// cannot meet a duplicate here.
					attributeMapping.Add(key, OnGetAttributeType != null ? OnGetAttributeType(key) : dx.ars(-1282485623));
					if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283051329) + key + dx.ars(-1283051369) + attributeMapping[key] + dx.ars(-1282657632));
				}
				// dgt maps each caller key to a pair of a usable flag and a Field. Only pairs with
				// a true flag and a non-null Field are converted and written.
				Dictionary<string, Tuple<bool, Field>> dgt = VerifyOrCreateAttributes(inFullFileName, attributeMapping, inGuid, inCreateIfAbsent);
				if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283049621) + dgt.Count);
				foreach (KeyValuePair<string, object> pair in inAttributes)
				{
					try
					{
						if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283049664) + pair.Key + dx.ars(-1282655965) + pair.Value);
						// A null value gets a report entry and is never written.
						if (pair.Value == null)
						{
							if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(pair.Key + dx.ars(-1283049648));
							result.Add(pair.Key, dx.ars(-1283049666));
							continue;
						}
						// A key missing from dgt keeps the (false, null) default and falls through
						// to the failure message further down.
						Tuple<bool, Field> fieldOrNull = new Tuple<bool, Field>(false, null);
						if (dgt.ContainsKey(pair.Key)) fieldOrNull = dgt[pair.Key];
						if ((fieldOrNull.Item1 == true) && (fieldOrNull.Item2 != null))
						{
							if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283049498) + pair.Key + dx.ars(-1283049533));
							object value = null;
							bool isAllowed = false;
							try
							{
								if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283049561) + fieldOrNull.Item2.FieldTypeKind);
								switch (fieldOrNull.Item2.FieldTypeKind)
								{
									case FieldType.Computed:
										// Computed fields are accepted only when their schema XML
										// contains the given marker; otherwise isAllowed stays
										// false and a rejection is reported. Computed and
										// ContentTypeId values are passed on as a tuple of the
										// text and its Field, not as a plain string.
										if (fieldOrNull.Item2.SchemaXml.Contains(dx.ars(-1283049541)))
										{
											value = new Tuple<string, Field>(pair.Value.ToString(), fieldOrNull.Item2);
											isAllowed = true;
										}
										break;
									case FieldType.ContentTypeId:
										value = new Tuple<string, Field>(pair.Value.ToString(), fieldOrNull.Item2);
										isAllowed = true;
										break;
									case FieldType.Boolean:
										// TryParseToType<T> converts the value into value and returns false
										// when it cannot; a failed conversion is reported as not
										// allowed instead of throwing.
										isAllowed = TryParseToType<bool>(pair.Value, ref value);
										break;
									case FieldType.DateTime:
										isAllowed = TryParseToType<DateTime>(pair.Value, ref value);
										break;
									case FieldType.Currency:
										isAllowed = TryParseToType<decimal>(pair.Value, ref value);
										break;
									case FieldType.Guid:
										isAllowed = TryParseToType<Guid>(pair.Value, ref value);
										break;
									case FieldType.Integer:
										isAllowed = TryParseToType<int>(pair.Value, ref value);
										break;
									case FieldType.Number:
										isAllowed = TryParseToType<double>(pair.Value, ref value);
										break;
									case FieldType.Text:
									case FieldType.URL:
										value = pair.Value.ToString();
										// Text and URL values longer than 255 characters are cut.
										// For example, a 300-character value keeps its first 255
										// characters and the report records 300. isAllowed stays
										// true, so the shortened value is still written.
										if (((string)value).Length > 255)
										{
											int strlen = ((string)value).Length;
											value = ((string)value).Substring(0, 255);
											result.Add(pair.Key, dx.ars(-1283049575) + pair.Value + dx.ars(-1283049878) + strlen);
										}
										isAllowed = true;
										break;
									// Note values are not shortened; the report only records their
									// length. Because that entry already exists, the ContainsKey
									// checks below keep it in place of the generic message.
									case FieldType.Note:
										value = pair.Value.ToString();
										int strlength = ((string)value).Length;
										result.Add(pair.Key, dx.ars(-1283049899) + strlength);
										isAllowed = true;
										break;
									case FieldType.Choice:
									case FieldType.OutcomeChoice:
										value = pair.Value.ToString();
										isAllowed = true;
										break;
									case FieldType.MultiChoice:
										// A pipe-separated string becomes an array, and empty
										// entries are dropped, so "A||B|" gives {"A","B"}.
										value = pair.Value.ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
										isAllowed = true;
										break;
									// These kinds leave isAllowed false, so their values are
									// reported as rejected and never written.
									case FieldType.Counter:
									case FieldType.Lookup:
									case FieldType.Threading:
									case FieldType.GridChoice:
									case FieldType.Calculated:
									case FieldType.File:
									case FieldType.Attachments:
									case FieldType.User:
									case FieldType.Recurrence:
									case FieldType.CrossProjectLink:
									case FieldType.ModStat:
									case FieldType.Error:
										break;
								}
								if (isAllowed)
								{
									if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1283049935));
									// Without batching, each value is written at once through the
									// per-field overload. Its result is appended on a new line to
									// that key's report entry.
									if (!bulkAssign)
									{
										if (result.ContainsKey(pair.Key) == false) result.Add(pair.Key, dx.ars(-1283049575) + pair.Value + dx.ars(-1283049753) + fieldOrNull.Item2.FieldTypeKind + dx.ars(-1283049782) + value);
										result[pair.Key] = String.Concat(result[pair.Key], Environment.NewLine, dx.ars(-1282668594), SaveAttributes(inFullFileName, fieldOrNull.Item2.InternalName, value, inGuid));
									}
									else
									{
										if (result.ContainsKey(pair.Key) == false) result.Add(pair.Key, dx.ars(-1283049575) + pair.Value + dx.ars(-1283049753) + fieldOrNull.Item2.FieldTypeKind + dx.ars(-1283049782) + value);
										// Values are collected under the field's internal name,
										// not the caller's key. If two keys resolve to the same
										// internal name, Add throws, and the catch below only logs
										// the second key.
										attributesForBulkAssign.Add(fieldOrNull.Item2.InternalName, value);
									}
								}
								else
								{
									result.Add(pair.Key, dx.ars(-1283049821) + pair.Value + dx.ars(-1283049795) + fieldOrNull.Item2.FieldTypeKind + dx.ars(-1282607920));
								}
							}
							catch (Exception ex)
							{
								// A conversion or write error is only logged. The key may then
								// have no entry in result, or only the entry added before the
								// failure.
								if (Debugger.DebuggingIsActive && debugger != null) debugger.Error(pair.Key + dx.ars(-1283049832) + pair.Value, ex);
							}
						}
						else
						{
							result.Add(pair.Key, dx.ars(-1283050174));
						}
					}
					catch (Exception ex)
					{
						if (Debugger.DebuggingIsActive && debugger != null) debugger.Error(pair.Key + dx.ars(-1283050193) + pair.Value, ex);
					}
				}
				// The whole batch goes to the SaveAttributes overload that takes a dictionary of
				// internal names. Its string result is stored under one fixed key, so the caller
				// can tell it apart from the per-key entries.
				if (bulkAssign && attributesForBulkAssign.Count > 0) result.Add(dx.ars(-1283050235), SaveAttributes(inFullFileName, attributesForBulkAssign, inGuid, false));
				return result;
			}
			catch (Exception ex)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(ex);
					// Every inner exception in the chain is logged, not only the outer one.
					for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
					{
						debugger.InnerError(innerEx);
					}
					debugger.LastException = ex;
				}
				// With ThrowOnException set, the original exception propagates after logging.
				// Otherwise the method falls through to the empty dictionary below.
				if (Debugger.ThrowOnException) throw;
				if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1282656023));
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
			}
			return new Dictionary<string, string>();
		}
		public IEnumerable<string> GetFolderNames(string inCompleteLibraryUri)
		{
			// Returns the subfolder names, leaving out the one name that the QzC lookup yields.
			// EnumerateSubItems returns an empty list on failure, so this then yields no names.
			return EnumerateSubItems(inCompleteLibraryUri).Where(o => o.Name != EncryptDecrypt.QzC<string>(434437731)).Select(o => o.Name);
		}
		/// <summary>
		/// Enumerates the sub folders of a folder
		/// </summary>
		/// <param name="inCompleteUrl">Complete Url for Folder</param>
		[MethodName("EnumerateSubItems")]
		public List<Microsoft.SharePoint.Client.Folder> EnumerateSubItems(string inCompleteUrl)
		{
			IDebugger debugger = null;
			// The debugger is chosen by contextInstanceId, the same way SaveAttributes chooses it
			// by inGuid.
			if (Debugger.DebuggingIsActive)
				if (contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1283050214), null);
				else
					debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(dx.ars(-1283050214), null);
			try
			{
				inCompleteUrl = ApplyRedirects(inCompleteUrl);
				string relativeFolderPath = inCompleteUrl;
				if (inCompleteUrl.Like(dx.ars(-1282886345)) || inCompleteUrl.Like(dx.ars(-1282886394))) // Cutoff SharePointServer part since this is used in ClientContext
				{
					relativeFolderPath = inCompleteUrl.Substring(new Uri(inCompleteUrl).GetLeftPart(UriPartial.Authority).Length);
				}
				Microsoft.SharePoint.Client.Folder list = clientContext.Web.GetFolderByServerRelativeUrl(relativeFolderPath);
				clientContext.Load(list);
				clientContext.ExecuteQuery();
				// The Folders collection is loaded and the query executed before ToList reads it.
				// Reading an unloaded client collection throws.
				clientContext.Load(list.Folders);
				clientContext.ExecuteQuery();
				return list.Folders.ToList();
			}
			catch (System.Exception ex)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(ex);
					for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
					{
						debugger.InnerError(innerEx);
					}
					debugger.LastException = ex;
				}
				if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1282656023));
				// On any error an empty list is returned rather than null, so callers can
				// enumerate the result without a check.
				return new List<Microsoft.SharePoint.Client.Folder>();
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
			}
		}
		/// <summary>
		/// Enumerates the Files of a folder
		/// </summary>
		/// <param name="inCompleteUrl">Complete Url for Folder</param>
		/// <param name="qry">CamlQuery to run against the list; when supplied no files are returned. Otherwise leave null</param>
		/// <param name="inApplyCamlToListName">Must be supplied along with Caml Query! Add the name of the List the file lives in for ex "Documenten"</param>
		[MethodName("EnumerateFiles")]
		public FileCollection EnumerateFiles(string inCompleteUrl, CamlQuery qry = null, string inApplyCamlToListName = null)
		{
			IDebugger debugger = null;
			// The debugger is selected the same way as in EnumerateSubItems.
			if (Debugger.DebuggingIsActive)
				if (contextInstanceId == Guid.Empty)
					debugger = Debugger.UserDebugger.StartMemberDebugging(dx.ars(-1283049998), null);
				else
					debugger = Debugger.PluginDebugger(contextInstanceId).StartMemberDebugging(dx.ars(-1283049998), null);
			try
			{
				inCompleteUrl = ApplyRedirects(inCompleteUrl);
				string relativeFolderPath = inCompleteUrl;
				if (inCompleteUrl.Like(dx.ars(-1282886345)) || inCompleteUrl.Like(dx.ars(-1282886394))) // Cutoff SharePointServer part since this is used in ClientContext
				{
					relativeFolderPath = inCompleteUrl.Substring(new Uri(inCompleteUrl).GetLeftPart(UriPartial.Authority).Length);
				}
				Microsoft.SharePoint.Client.Folder list = clientContext.Web.GetFolderByServerRelativeUrl(relativeFolderPath);
				clientContext.Load(list);
				clientContext.ExecuteQuery();
				// With a query, the folder's server-relative URL, loaded by the ExecuteQuery
				// above, limits the CAML query to this folder. The query then runs against the
				// list titled inApplyCamlToListName. This branch returns null in every case, so
				// files come back only when qry is null.
				if (qry != null)
				{
					qry.FolderServerRelativeUrl = list.ServerRelativeUrl;
					var webAndItemId = clientContext.Web;
					clientContext.Load(webAndItemId);
					clientContext.Load(webAndItemId.Lists);
					clientContext.Load(webAndItemId, w => w.ServerRelativeUrl);
					clientContext.ExecuteQuery();
					// A title that matches no list fails at the next ExecuteQuery, and the catch
					// returns null.
					List itemList = webAndItemId.Lists.GetByTitle(inApplyCamlToListName);
					clientContext.Load(itemList);
					clientContext.ExecuteQuery();
					var items = itemList.GetItems(qry);
					clientContext.Load(items);
					clientContext.ExecuteQuery();
					foreach (ListItem item in items)
					{
					}
					return null;
				}
				else
				{
					// The returned FileCollection stays bound to clientContext; loading further
					// properties on it needs that same context.
					clientContext.Load(list.Files);
					clientContext.ExecuteQuery();
					return list.Files;
				}
			}
			catch (System.Exception ex)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(ex);
					for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
					{
						debugger.InnerError(innerEx);
					}
					debugger.LastException = ex;
				}
				if (Debugger.DebuggingIsActive && debugger != null) debugger.Information(dx.ars(-1282656023));
				// Errors return null here, unlike the empty list from EnumerateSubItems, so
				// callers must check for null.
				return null;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null) debugger.StopMemberDebugging();
			}
		}
	}
}

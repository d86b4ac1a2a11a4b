/*
 * Mirrors the phone fields of CRM records into irvsd_telefonnyie_nomera rows, one row per source
 * record and field, and answers a custom irvsd_gentb_changed message that either re-syncs listed
 * records or schedules a bulk delete of phone rows chosen by a predicate. Execute hands control to
 * DefaultWorker with ExecutePlugin as the callback, and ExecutePlugin dispatches on the lowercased
 * message name. Create and update run the per-record sync in AddNumbersFailed, which reads the
 * field list from the irvsd_settings XML through a per-worker cache and normalizes each number
 * before writing. Delete removes the record's phone rows. Replies to the custom message are
 * written as a returnxml string into the first entity of the BusinessEntityCollection output
 * parameter, and state shared between the methods lives in inWP.Tag.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using ALVORIA.CrmDataProvider.PluginBase;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.Plugins.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;

namespace ALVORIA.Plugins
{
	public class PhoneNumberPlugin : Microsoft.Xrm.Sdk.IPlugin
	{
		private static object dg = new object();

		[MethodName("ExecuteCL.Execute")]
		public void Execute(IServiceProvider serviceProvider)
		{
			// ExecutePlugin is passed as the callback together with the name used for this plugin;
			// the worker object is not kept after construction.
			new DefaultWorker<PluginDataTI>(serviceProvider, ExecutePlugin, "PhoneNumberPlugin");
		}

		/// <summary>
		/// Flag values are distinct powers of two so they can be OR-combined, e.g. Create | Update
		/// gives 5 and Assign | Close gives 0x18.
		/// </summary>
		[Flags]
		public enum eRegisterForMessageName
		{
			Create = 1,
			Delete = 2,
			Update = 4,
			Assign = 8,
			Close = 0x10
		}

		/// <summary>
		/// Dispatches on the message name. The custom irvsd_gentb_changed message runs a
		/// CorrectNumbers or DeleteWrongNumbers action described by an XML document. Create, update
		/// and delete keep the phone-number rows of the target record in step. Any other message
		/// name, including a missing one, is only logged.
		/// </summary>
		public void ExecutePlugin(DefaultWorker<PluginDataTI> inWP)
		{
			// Must run first: SearchFields, AddNumbersFailed, PreProcessPhoneNumber and the retry
			// loop all read inWP.Tag for the field cache, dial-out strings and retry count.
			inWP.Tag = new PluginDataTI(inWP);
			// Stays false for the custom message, so its exceptions are logged and swallowed by
			// the outer catch; only the create, update and delete path can rethrow.
			bool bError = false;
			try
			{
				inWP.Debugger?.Information("PhoneNumberPlugin Start");
				// Lowercased so the comparisons below are case-insensitive; a null message name
				// stays null and ends in the final else branch.
				string lMessageName = inWP.PluginManager.Context.MessageName?.ToLower();
				inWP.Debugger?.Information("inWP.PluginManager.Context.MessageName=" + lMessageName);
				if (lMessageName == "irvsd_gentb_changed")
				{
					// The condition helpers fill lConditions, and the action XML is taken from the
					// returnxml entry; nothing runs unless both the fetchxml and returnxml entries
					// report found.
					Dictionary<string, Common.strConditions> lConditions = Common.FetchAnalysis.GetConditions("<condition attribute=\"ownerid\" operator=\"eq-userid\"/>", false);
					Common.FetchAnalysis.FindCondition(inWP, lConditions, a => a.LinkEntities.Count == 1);
					if ((lConditions["fetchxml"].found && lConditions["returnxml"].found))
					{
						string lCrmReturn = lConditions["returnxml"].returnXML;
						inWP.Debugger?.Information("returnXML=" + lCrmReturn);
						if (!string.IsNullOrEmpty(lCrmReturn))
						{
							try
							{
								// Errors from here down, including a missing element read through
								// an indexer, land in the catch that writes General Error into
								// returnxml and rethrows.
								XmlDocument lPluginAction = new XmlDocument();
								try
								{
									lPluginAction.LoadXml(lCrmReturn);
								}
								catch (Exception ex)
								{
									inWP.Debugger?.Error("Error loading XML String of CRM return", ex);
									throw;
								}
								// Only the first ID element is read; if none exists the indexer
								// yields null and the InnerText access throws into the action
								// catch.
								string lPluginActionName = lPluginAction.GetElementsByTagName("ID")[0].InnerText;
								if (string.Equals(lPluginActionName, "CorrectNumbers", StringComparison.OrdinalIgnoreCase))
								{
									inWP.Debugger?.Information("If lPluginActionName=\"CorrectNumbers\"");
									// Пока нигде не используется - хардкод
									_ = lPluginAction.GetElementsByTagName("PhoneFieldName")[0].InnerText;
									string lPrimaryEntityName = lPluginAction.GetElementsByTagName("PrimaryEntityName")[0].InnerText;
									if (string.IsNullOrWhiteSpace(lPrimaryEntityName))
									{
										throw new Exception("Invalid PrimaryEntityName: "+ lPrimaryEntityName);
									}
									List<Guid> lPrimaryEntityIds = new List<Guid>();
									// Each child of the first PrimaryEntityIds element must parse
									// as a Guid; a single bad value aborts the whole action before
									// any record is touched.
									foreach (XmlNode lPrimaryEntityIdNode in lPluginAction.GetElementsByTagName("PrimaryEntityIds")[0].ChildNodes)
									{
										try
										{
											lPrimaryEntityIds.Add(new Guid(lPrimaryEntityIdNode.InnerText));
										}
										catch (Exception ex)
										{
											inWP.Debugger?.Error("PrimaryEntityId="+ lPrimaryEntityIdNode.InnerText ?? string.Empty, ex);
											throw new Exception("PrimaryEntityId=" + lPrimaryEntityIdNode.InnerText ?? string.Empty, ex);
										}
									}
									inWP.Debugger?.Information("lPrimaryEntityIds.Count=" + lPrimaryEntityIds.Count);
									// Keyed by record id, so an id listed twice is processed twice
									// but reported once, with the message from its first failure.
									Dictionary<Guid, string> lFailIds = new Dictionary<Guid, string>();
									int lCounter = 0;
									foreach (Guid lPrimaryEntityId in lPrimaryEntityIds)
									{
										Tuple<bool, string> lResult = null;
										// Retries AddNumbersFailed up to RetryOnErrorCounter
										// times. A result whose Item1 is not true ends the loop as
										// success, while a failure tuple or an exception, turned
										// into a failure tuple, tries again. Example: with a
										// counter of 3, two failures followed by a success leave
										// the record counted as updated.
										for (int i = 0; i < inWP.Tag.RetryOnErrorCounter; i++)
										{
											try
											{
												lResult = AddNumbersFailed(inWP, lPrimaryEntityName, lPrimaryEntityId);
												if (lResult?.Item1 != true)
												{
													break;
												}
											}
											catch (Exception ex)
											{
												lResult = new Tuple<bool, string>(true, ex.Message);
											}
										}
										// Item1 true means the last attempt still failed, and its
										// message is recorded against the id.
										if (lResult?.Item1 == true)
										{
											string lFailMessage = null;
											if (lResult != null)
											{
												lFailMessage = lResult.Item2;
											}
											if (!lFailIds.ContainsKey(lPrimaryEntityId))
											{
												lFailIds.Add(lPrimaryEntityId, lFailMessage);
											}
											inWP.Debugger?.Information("Record with id " + lPrimaryEntityId + " cannot to update due to: " + lFailMessage);
										}
										else
										{
											inWP.Debugger?.Information("Record with id " + lPrimaryEntityId + " has been updated");
										}
										lCounter++;
									}
									inWP.Debugger?.Information("lFailIds.Count=" + lFailIds.Count);
									// Builds the reply as a string: status ok when no id failed,
									// otherwise status fail, a message taken from the last entry
									// enumerated, and one fail element per failed id. Example:
									// three ids with one failure give status fail and a single
									// fail element.
									lCrmReturn = "<returnxml>";
									if (lFailIds.Count == 0)
									{
										lCrmReturn += "<status>ok</status>";
									}
									else
									{
										lCrmReturn += "<status>fail</status>";
										lCrmReturn += $"<message>{General.GetXmlEncodedString(lFailIds.Last().Value)}</message>";
										lCrmReturn += "<fails>";
										foreach (KeyValuePair<Guid, string> lFail in lFailIds)
										{
											lCrmReturn += $"<fail><PrimaryEntityId>{ lFail.Key }</PrimaryEntityId><FailMessage>{ lFail.Value }</FailMessage></fail>";
										}
										lCrmReturn += "</fails>";
									}
									lCrmReturn += "</returnxml>";
									try
									{
										// Expects the output collection to hold at least one
										// entity; if writing fails the error is only logged and
										// the plugin continues.
										inWP.PluginManager.OutputParameter<EntityCollection>("BusinessEntityCollection").Entities[0].Attributes["returnxml"] = lCrmReturn;
									}
									catch (Exception ex)
									{
										inWP.Debugger?.Error("inWP.OutputParameter<EntityCollection>(\"BusinessEntityCollection\").Entities[0].Attributes[\"returnxml\"] Error", ex);
									}
								}
								else if (lPluginActionName.ToLower() == "DeleteWrongNumbers".ToLower())
								{
									// Parses one predicate from the action XML, turns it into a
									// query on irvsd_telefonnyie_nomera, and submits a bulk delete
									// job only when that query matches at least one row.
									inWP.Debugger?.Information("If lPluginActionName=\"DeleteWrongNumbers\"");
									string lResultMessage = null;
									// Starts at -1; it becomes 0 or 1 after the existence check,
									// and stays -1 when no predicate was built.
									int lCountOfDeleteRows = -1;
									// GetElementsByTagName returns an empty list rather than null
									// when nothing matches, so the Count checks below decide which
									// predicate is used.
									var lPhoneNumberNode = lPluginAction.GetElementsByTagName("PhoneNumber");
									var lFullMatchingNode = lPluginAction.GetElementsByTagName("FullMatching");
									var lInconsistentMatchingNode = lPluginAction.GetElementsByTagName("InconsistentMatching");
									var lStartWithsNode = lPluginAction.GetElementsByTagName("StartWiths");
									var lEndWithsNode = lPluginAction.GetElementsByTagName("EndWiths");
									Dictionary<string, List<string>> lInconsistentMatching = new Dictionary<string, List<string>>();
									Dictionary<string, List<string>> lFullMatching = new Dictionary<string, List<string>>();
									List<string> lStartWiths = new List<string>();
									List<string> lEndWiths = new List<string>();
									bool lAllowAll = false;
									// Predicates are exclusive and checked in this order:
									// InconsistentMatching, FullMatching, StartWiths, EndWiths,
									// then PhoneNumber. Only the first present element is parsed,
									// even if it yields nothing.
									if (lInconsistentMatchingNode != null && lInconsistentMatchingNode.Count > 0)
									{
										inWP.Debugger?.Information("FindInconsistentMatching");
										// Each Subset element under the first InconsistentMatching
										// names an entity in its PrimaryEntityName attribute and
										// lists ids as comma-separated text; a missing attribute
										// throws a null reference.
										var lChildNodes = ((XmlElement) lInconsistentMatchingNode[0]).GetElementsByTagName("Subset");
										if (lChildNodes != null && lChildNodes.Count > 0)
										{
											foreach (XmlNode lChildNode in lChildNodes)
											{
												string lKeyPrimaryEntityName = lChildNode.Attributes["PrimaryEntityName"].InnerText.Trim();
												// Entity names are trimmed and must have at least
												// three characters; a shorter name throws and ends
												// the action.
												if (string.IsNullOrWhiteSpace(lKeyPrimaryEntityName) || lKeyPrimaryEntityName.Length<3)
												{
													throw new Exception("Invalid PrimaryEntityName: " + lKeyPrimaryEntityName);
												}
												if (!string.IsNullOrWhiteSpace(lChildNode.InnerText) && lChildNode.InnerText.Length>=3)
												{
													List<string> lInconsistentMatchingPrimaryEntityIds = new List<string>();
													// Each comma-separated piece must be non-blank with
													// at least three characters after trimming, but it
													// is stored as split, untrimmed; for example "id1,
													// id2" stores "id1" and " id2".
													foreach (string lInconsistentMatchingPrimaryEntityId in lChildNode.InnerText.Split(','))
													{
														if (string.IsNullOrWhiteSpace(lInconsistentMatchingPrimaryEntityId) || lInconsistentMatchingPrimaryEntityId.Trim().Length < 3)
														{
															throw new Exception("Invalid PrimaryEntityId: " + lInconsistentMatchingPrimaryEntityId);
														}
														lInconsistentMatchingPrimaryEntityIds.Add(lInconsistentMatchingPrimaryEntityId);
													}
													if (lInconsistentMatchingPrimaryEntityIds.Count == 0)
													{
														throw new Exception("Invalid PrimaryEntityIds: " + lChildNode.InnerText);
													}
													// Dictionary.Add throws on a second Subset with the
													// same entity name, which aborts the action.
													lInconsistentMatching.Add(lKeyPrimaryEntityName, lInconsistentMatchingPrimaryEntityIds);
												}
												else
												{
													throw new Exception("Invalid PrimaryEntityIds for the EntityName " + lKeyPrimaryEntityName);
												}
											}
										}
									}
									else if (lFullMatchingNode != null && lFullMatchingNode.Count > 0)
									{
										inWP.Debugger?.Information("FindFullMatching");
										var lChildNodes = ((XmlElement) lFullMatchingNode[0]).GetElementsByTagName("Subset");
										if (lChildNodes != null && lChildNodes.Count > 0)
										{
											foreach (XmlNode lChildNode in lChildNodes)
											{
												string lKeyPrimaryEntityName = lChildNode.Attributes["PrimaryEntityName"].InnerText.Trim();
												if (string.IsNullOrWhiteSpace(lKeyPrimaryEntityName) || lKeyPrimaryEntityName.Length < 3)
												{
													throw new Exception("Invalid PrimaryEntityName: " + lKeyPrimaryEntityName);
												}
												// SelectAllPrimaryEntityIds must be exactly "true";
												// it stores an empty id list, which the query
												// builder turns into a condition on the entity name
												// alone.
												if (lChildNode.Attributes["SelectAllPrimaryEntityIds"] != null && lChildNode.Attributes["SelectAllPrimaryEntityIds"].InnerText == "true")
												{
													lFullMatching.Add(lKeyPrimaryEntityName, new List<string>());
												}
												else if (!string.IsNullOrWhiteSpace(lChildNode.InnerText) && lChildNode.InnerText.Length >= 3)
												{
													List<string> lFullMatchingPrimaryEntityIds = new List<string>();
													foreach (string lFullMatchingPrimaryEntityId in lChildNode.InnerText.Split(','))
													{
														if (string.IsNullOrWhiteSpace(lFullMatchingPrimaryEntityId) || lFullMatchingPrimaryEntityId.Trim().Length < 3)
														{
															throw new Exception("Invalid PrimaryEntityId: " + lFullMatchingPrimaryEntityId);
														}
														lFullMatchingPrimaryEntityIds.Add(lFullMatchingPrimaryEntityId);
													}
													if (lFullMatchingPrimaryEntityIds.Count == 0)
													{
														throw new Exception("Invalid PrimaryEntityIds: " + lChildNode.InnerText);
													}
													lFullMatching.Add(lKeyPrimaryEntityName, lFullMatchingPrimaryEntityIds);
												}
												else
												{
													throw new Exception("Invalid PrimaryEntityIds for the EntityName " + lKeyPrimaryEntityName);
												}
											}
										}
									}
									else if (lStartWithsNode != null && lStartWithsNode.Count > 0)
									{
										inWP.Debugger?.Information("FindStartWiths");
										// Pieces that are blank or shorter than two characters are
										// dropped silently; if every piece is dropped the list
										// stays empty and the request ends with a predicate error.
										foreach (string lStartWith in lStartWithsNode[0].InnerText.Split(','))
										{
											if (!string.IsNullOrWhiteSpace(lStartWith) && lStartWith.Length >= 2)
											{
												lStartWiths.Add(lStartWith);
											}
										}
									}
									else if (lEndWithsNode != null && lEndWithsNode.Count > 0)
									{
										inWP.Debugger?.Information("FindEndWiths");
										// Same filtering as StartWiths, applied to the first
										// EndWiths element.
										foreach (string lEndWith in lEndWithsNode[0].InnerText.Split(','))
										{
											if (!string.IsNullOrWhiteSpace(lEndWith) && lEndWith.Length >= 2)
											{
												lEndWiths.Add(lEndWith);
											}
										}
									}
									else if (lPhoneNumberNode != null && lPhoneNumberNode.Count > 0)
									{
										inWP.Debugger?.Information("AllowAll");
										// Only the exact text "%" enables deleting every row that
										// has an entity name; any other PhoneNumber text leaves no
										// predicate.
										if (lPhoneNumberNode[0].InnerText == "%")
										{
											lAllowAll = true;
										}
									}
									// Set once a filter has been attached; it gates the
									// conversion, the existence check and the bulk delete below.
									bool lMFETCH = false;
									var lQuery = new QueryExpression("irvsd_telefonnyie_nomera");
									if (lInconsistentMatching.Count > 0)
									{
										inWP.Debugger?.Information("lInconsistentMatching=" + lInconsistentMatching.ToString());
										// Builds an OR of one AND group requiring the entity name
										// to differ from every listed name, plus one group per
										// listed name requiring that name and an id different from
										// each listed id. Example: {account: [a, b]} matches rows
										// whose name is not account, or whose name is account and
										// whose id is neither a nor b.
										FilterExpression lInconsistentPrimaryEntityNameFilter = new FilterExpression(LogicalOperator.Or);
										// AddFilter with an operator creates the AND child inside
										// the OR filter and returns it, so the loop adds its
										// not-equal name conditions there.
										var lInconsistentPrimaryEntityNameFilterFilterA = lInconsistentPrimaryEntityNameFilter.AddFilter(LogicalOperator.And);
										foreach (KeyValuePair<string, List<string>> Container in lInconsistentMatching)
										{
											lInconsistentPrimaryEntityNameFilterFilterA.AddCondition("irvsd_entitynaimenovaniie", ConditionOperator.NotEqual, Container.Key);
											FilterExpression lInconsistentPrimaryEntityIdFilter = new FilterExpression(LogicalOperator.And);
											lInconsistentPrimaryEntityIdFilter.AddCondition("irvsd_entitynaimenovaniie", ConditionOperator.Equal, Container.Key);
											if (Container.Value.Count > 0)
											{
												foreach (string lPrimaryEntityId in Container.Value)
												{
													lInconsistentPrimaryEntityIdFilter.AddCondition("irvsd_entityid", ConditionOperator.NotEqual, lPrimaryEntityId);
												}
											}
											else
											{
												throw new Exception("Invalid lPrimaryEntityIds");
											}
											lInconsistentPrimaryEntityNameFilter.AddFilter(lInconsistentPrimaryEntityIdFilter);
										}
										lQuery.Criteria.AddFilter(lInconsistentPrimaryEntityNameFilter);
										lMFETCH = true;
									}
									else if (lFullMatching.Count > 0)
									{
										inWP.Debugger?.Information("lFullMatching=" + lFullMatching.ToString());
										// One AND group per listed entity name, joined by OR; each
										// group requires that name and, when ids are given, one of
										// them. Example: {contact: [c1, c2], lead: []} matches
										// contact rows with id c1 or c2 plus every lead row.
										FilterExpression lFullPrimaryEntityNameFilter = new FilterExpression(LogicalOperator.Or);
										foreach (KeyValuePair<string, List<string>> lContainer in lFullMatching)
										{
											FilterExpression lFullPrimaryEntityIdFilter = new FilterExpression(LogicalOperator.And);
											lFullPrimaryEntityIdFilter.AddCondition("irvsd_entitynaimenovaniie", ConditionOperator.Equal, lContainer.Key);
											if (lContainer.Value.Count > 0)
											{
												FilterExpression lFullPrimaryEntityIds = new FilterExpression(LogicalOperator.Or);
												foreach (string lPrimaryEntityId in lContainer.Value)
												{
													lFullPrimaryEntityIds.AddCondition("irvsd_entityid", ConditionOperator.Equal, lPrimaryEntityId);
												}
												lFullPrimaryEntityIdFilter.AddFilter(lFullPrimaryEntityIds);
											}
											lFullPrimaryEntityNameFilter.AddFilter(lFullPrimaryEntityIdFilter);
										}
										lQuery.Criteria.AddFilter(lFullPrimaryEntityNameFilter);
										lMFETCH = true;
									}
									else if (lStartWiths.Count > 0)
									{
										inWP.Debugger?.Information("lStartWiths=" + lStartWiths.ToString());
										FilterExpression lStartWithsFilter = new FilterExpression(LogicalOperator.Or);
										foreach (string lStartWith in lStartWiths)
										{
											// Entity names are compared lowered, with BeginsWith.
											lStartWithsFilter.AddCondition("irvsd_entitynaimenovaniie", ConditionOperator.BeginsWith, lStartWith.ToLower());
										}
										lQuery.Criteria.AddFilter(lStartWithsFilter);
										lMFETCH = true;
									}
									else if (lEndWiths.Count > 0)
									{
										inWP.Debugger?.Information("lEndWiths=" + lEndWiths.ToString());
										// Mirrors the StartWiths filter, using EndsWith against
										// the lowered suffix.
										FilterExpression lEndWithsFilter = new FilterExpression(LogicalOperator.Or);
										foreach (string lEndWith in lEndWiths)
										{
											lEndWithsFilter.AddCondition("irvsd_entitynaimenovaniie", ConditionOperator.EndsWith, lEndWith.ToLower());
										}
										lQuery.Criteria.AddFilter(lEndWithsFilter);
										lMFETCH = true;
									}
									else if (lAllowAll)
									{
										inWP.Debugger?.Information("AllowAll=true");
										// Matches every row whose entity name is set.
										lQuery.Criteria.AddCondition("irvsd_entitynaimenovaniie", conditionOperator : ConditionOperator.NotNull);
										lMFETCH = true;
									}
									else
									{
										// With no predicate lMFETCH stays false, so this message
										// is later replaced by "QueryPredicate uninitialized"
										// before the reply is built.
										string lMessage = "Uninitialized predicate";
										inWP.Debugger?.Error(lMessage);
										lResultMessage = lMessage;
									}

									BulkDeleteResponse lBulkDeleteResponse = null;
									if (lMFETCH)
									{
										inWP.Debugger?.Information("If lMFETCH ==> Start");
										// Формируем fetch XML запроса
										var lRequest = new QueryExpressionToFetchXmlRequest
										{
											Query = lQuery
										};
										// The platform converts the QueryExpression to FetchXML; a
										// conversion failure is rethrown to the action catch.
										QueryExpressionToFetchXmlResponse lResponse = null;
										try
										{
											lResponse = (QueryExpressionToFetchXmlResponse)inWP.PluginManager.Service.Execute(lRequest);
										}
										catch (Exception ex)
										{
											inWP.Debugger?.Error("QueryExpressionToFetchXmlRequest Error", ex);
											throw;
										}
										inWP.Debugger?.Information("lResponse.FetchXml.IdentifierTwo=" + lCountOfDeleteRows);
										// Модифицируем его для того чтобы получить количество записей
										int lFetchXmlResultCount = ModifyFetchXml(lResponse.FetchXml, inWP);
										// The aggregate count from ModifyFetchXml is used only in
										// the bulk delete job name, e.g. "FetchXml count: 12".
										string lJobName = string.Empty;
										if (lFetchXmlResultCount >= 0)
										{
											lJobName = lFetchXmlResultCount == int.MaxValue ? "Cannot to calculate result count of FetchXml request" : "FetchXml count: " + lFetchXmlResultCount.ToString();
										}
										// Выполняем запрос для подсчёта очищенных телефонных номеров
										var lExecuteFetchRequest = new ExecuteFetchRequest
										{
											FetchXml = lResponse.FetchXml
										};
										// Runs the unmodified FetchXML to decide whether any row
										// matches; lCountOfDeleteRows ends up as a 0 or 1 flag
										// rather than a count.
										try
										{
											var lExecuteFetchResponse = (ExecuteFetchResponse)inWP.PluginManager.Service.Execute(lExecuteFetchRequest);
											// The result counts as empty when it equals this
											// literal text or contains no result element;
											// otherwise at least one row is assumed.
											if (lExecuteFetchResponse.FetchXmlResult == "<fetch aggregate=\"true\"><entity name=\"irvsd_telefonnyie_nomera\"><attribute name=\"irvsd_telefonnogo_nomeraid\" alias=\"count\" aggregate=\"count\" /></entity></fetch>"
												|| !lExecuteFetchResponse.FetchXmlResult.Contains("<result>"))
											{
												lCountOfDeleteRows = 0;
											}
											else
											{
												lCountOfDeleteRows = 1;
											}
										}
										catch (Exception ex)
										{
											inWP.Debugger?.Error("ExecuteFetchResponse Error", ex);
											throw;
										}
										inWP.Debugger?.Information("lCountOfDeleteRows==" + lCountOfDeleteRows);
										// Guards before deletion: the query must target
										// irvsd_telefonnyie_nomera and carry no link entities, so
										// the bulk delete can only touch phone-number rows; a
										// failed guard throws to the action catch.
										if (lQuery == null)
										{
											throw new Exception("QueryExpression == null");
										}
										if (lQuery.EntityName != "irvsd_telefonnyie_nomera")
										{
											throw new Exception("QueryExpression EntityName != irvsd_telefonnyie_nomera, EntityName:" + lQuery.EntityName);
										}
										if (lQuery.LinkEntities != null && lQuery.LinkEntities.Count > 0)
										{
											throw new Exception("QueryExpression contains LinkEntities");
										}
										if (lCountOfDeleteRows > 0)
										{
											// A bulk delete request only schedules an asynchronous
											// job, here starting now in UTC, with no recurrence,
											// no email and empty recipient lists; the response
											// carries the job id.
											var lBulkDeleteRequest = new BulkDeleteRequest();
											lBulkDeleteRequest.JobName = "Delete wrong numbers, " + lJobName;
											lBulkDeleteRequest.QuerySet = new[] { lQuery };
											lBulkDeleteRequest.StartDateTime = DateTime.Now.ToUniversalTime();
											lBulkDeleteRequest.RecurrencePattern = string.Empty;
											lBulkDeleteRequest.SendEmailNotification = false;
											lBulkDeleteRequest.ToRecipients = new Guid[0];
											lBulkDeleteRequest.CCRecipients = new Guid[0];
											BulkDeleteRequest lBulkDeleteRequestBulkDelete = lBulkDeleteRequest;
											try
											{
												inWP.Debugger?.Information("BulkDeleteRequest Execute");
												lBulkDeleteResponse = (BulkDeleteResponse)inWP.PluginManager.Service.Execute(lBulkDeleteRequestBulkDelete);
												if (inWP.Debugger != null)
												{
													string lDebugMessage = "BulkDelete Execute";
													if (lBulkDeleteResponse.ResponseName != null)
													{
														lDebugMessage += " ResponceName=" + lBulkDeleteResponse.ResponseName + ",";
													}
													if (lBulkDeleteResponse.JobId != null)
													{
														lDebugMessage += " JobId=" + lBulkDeleteResponse.JobId;
													}
													inWP.Debugger?.Information(lDebugMessage);
												}
												lResultMessage = null;
											}
											catch (Exception ex)
											{
												// A failed submission is reported in the reply
												// instead of being thrown.
												inWP.Debugger?.Error("Cannot execute Metadata Bulk Delete", ex);
												lResultMessage = "Cannot execute Metadata Bulk Delete:" + ex.Message;
											}
										}
										else
										{
											// Nothing matched, so the reply is ok with no job.
											lResultMessage = null;
										}
									}
									else
									{
										lResultMessage = "QueryPredicate uninitialized";
									}

									// Reply shapes: ok with jobid and an optional message after a
									// job was submitted, ok with a fixed message when nothing
									// matched, and fail with the encoded message otherwise.
									lCrmReturn = "<returnxml>";
									if (lResultMessage == null)
									{
										lCrmReturn += "<status>ok</status>";
										if (lCountOfDeleteRows > 0)
										{
											lCrmReturn += $"<jobid>{ lBulkDeleteResponse.JobId }</jobid>";
											if (lBulkDeleteResponse.ResponseName != null)
											{
												lCrmReturn += $"<message>{General.GetXmlEncodedString(lBulkDeleteResponse.ResponseName)}</message>";
											}

										}
										else
										{
											lCrmReturn += $"<message>There are no wrong phonenumbers</message>";
										}
									}
									else
									{
										lCrmReturn += "<status>fail</status>";
										lCrmReturn += $"<message>{ General.GetXmlEncodedString(lResultMessage) }</message>";
									}
									lCrmReturn += "</returnxml>";
									try
									{
										inWP.PluginManager.OutputParameter<EntityCollection>("BusinessEntityCollection").Entities[0].Attributes["returnxml"] = lCrmReturn;
									}
									catch (Exception ex)
									{
										inWP.Debugger?.Error("inWP.OutputParameter<EntityCollection>(\"BusinessEntityCollection\").Entities[0].Attributes[\"returnxml\"] Error", ex);
									}
								}
								else
								{
									// Unknown action names produce no reply and leave returnxml
									// unchanged.
									inWP.Debugger?.Information("Unknown lPluginActionName");
								}
							}
							catch (Exception ex)
							{
								// Writes the full exception text into returnxml, ignoring any
								// failure to do so, then rethrows; the outer catch logs it and,
								// because bError is false here, does not rethrow.
								inWP.Debugger?.Error("PhoneNumberPlugin action error", ex);
								try
								{
									inWP.PluginManager.OutputParameter<EntityCollection>("BusinessEntityCollection").Entities[0].Attributes["returnxml"] = "General Error:" + ex;
								}
								catch { }
								throw;
							}
						}
					}
					else
					{
						// Without both conditions found, the message passes through unchanged.
						inWP.Debugger?.Information("Condition not found");
					}
				}
				// 05.10.2017 Добавлена обработка удаления
				else if (lMessageName == "update" || lMessageName == "create" || lMessageName == "delete")
				{
					// From here on a failure may be rethrown to the platform by the outer catch.
					bError = true;
					var lEntity = inWP.PluginManager.InputParameter<Entity>("Target");
					if (lEntity == null)
					{
						inWP.Debugger?.Information("lEntity == null");
					}
					#region Debug
					// Logs every input parameter and the values of its public properties through
					// reflection; any error is swallowed so diagnostics cannot stop the sync.
					try
					{
						if (inWP.Debugger != null)
						{
							foreach (var InputParameter in inWP.PluginManager.Context.InputParameters)
							{
								inWP.Debugger.Information("InputParameter:");
								inWP.Debugger?.Information($"{InputParameter.Key}/{InputParameter.Value?.GetType()}");
								if (InputParameter.Value != null)
								{
									foreach (var lProperty in InputParameter.Value.GetType().GetProperties())
									{
										inWP.Debugger?.Information($"Parameter[{ lProperty.Name }]={ lProperty.GetValue(InputParameter.Value) }");
									}
								}
								inWP.Debugger?.Information("InputParameter;");
							}
						}
					}
					catch { }
					#endregion
					// Create and update sync the target's phone rows; CreateNumbersFailed throws
					// when the sync reports a failure.
					if (lMessageName != "delete" && lEntity != null)
					{
						CreateNumbersFailed(inWP, lEntity);
					}
					else if (lMessageName == "delete")
					{
						// For delete the Target is read as an EntityReference, and every phone row
						// pointing at that record is removed.
						var lEntityReference = inWP.PluginManager.InputParameter<EntityReference>("Target");
						if (lEntityReference == null)
						{
							inWP.Debugger?.Information("lEntityReference == null");
							return;
						}
						DeleteNumbers(inWP, lEntityReference);
					}
				}
				else
				{
					inWP.Debugger?.Error("inWP.PluginManager.Context.MessageName==" + lMessageName);
				}
			}
			catch (Exception ex)
			{
				// Rethrows only for create, update or delete when Context.Mode equals 1 and the
				// BatchProcess setting is not "true"; every other failure is logged and swallowed.
				// A failure while reading BatchProcess is ignored and leads to the rethrow.
				inWP.Debugger?.Error(ex);
				if (bError)
				{
					inWP.Debugger?.Information("PhoneNumberPlugin on error");
					if (inWP?.PluginManager?.Context?.Mode == 1)
					{
						inWP.Debugger?.Information("If-1");
						try
						{
							if (inWP?.PluginManager?["BatchProcess"]?.Equals("true",StringComparison.OrdinalIgnoreCase) ?? false)
							{
								return;
							}
						}
						catch (Exception )
						{
						}
						inWP.Debugger?.Information("If-2");
						throw ex;
					}
				}
			}
		}

		/// <summary>
		/// Method finds FetchXml attribute and calculate count of result, after itvreate count of all rows with FetchXml filters
		/// </summary>
		private int ModifyFetchXml(string inFetchXml, DefaultWorker<PluginDataTI> inWP)
		{
			// Rewrites the FetchXML into an aggregate count query and runs it. Example:
			// <fetch><entity name="irvsd_telefonnyie_nomera"><attribute
			// name="a"/><filter/></entity></fetch> becomes <fetch aggregate="true"><entity
			// name="irvsd_telefonnyie_nomera"><filter/><attribute
			// name="irvsd_telefonnogo_nomeraid" alias="count"
			// aggregate="count"/></entity></fetch>.
			inWP.Debugger?.Information("BEGIN OF ModifyFetchXml");
            XmlDocument lFetchXmlDocument = new XmlDocument();
			try
			{
				lFetchXmlDocument.LoadXml(inFetchXml);
			}
			catch (Exception ex)
			{
				inWP.Debugger?.Error("Error loading FetchXml string", ex);
				throw;
			}
			try
			{
				// Добавляем аттрибут aggregate, чтобы получить количество записей
				var lAggregateAttribute = lFetchXmlDocument.CreateAttribute("aggregate");
				lAggregateAttribute.Value = "true";
				lFetchXmlDocument.GetElementsByTagName("fetch")[0].Attributes.Append(lAggregateAttribute);
				// Удаляем имеющиеся атрибуты первого entity
				while (lFetchXmlDocument.GetElementsByTagName("attribute").Count > 0)
				{
					// The list is fetched again on each pass because removing a node changes it;
					// attribute elements are removed anywhere in the document, not only under the
					// first entity.
					var node = lFetchXmlDocument.GetElementsByTagName("attribute")[0];
					node.ParentNode.RemoveChild(node);
				}
				// Создаём новый атрибут
				var lNameAttribute = lFetchXmlDocument.CreateAttribute("name");
				lNameAttribute.Value = "irvsd_telefonnogo_nomeraid";
				var lAliasAttribute = lFetchXmlDocument.CreateAttribute("alias");
				lAliasAttribute.Value = "count";
				var lCountAggregateAttribute = lFetchXmlDocument.CreateAttribute("aggregate");
				lCountAggregateAttribute.Value = "count";
				// The count attribute is appended to the first entity element inside the first
				// fetch element.
				var newElement = lFetchXmlDocument.CreateElement("attribute");
				newElement.Attributes.Append(lNameAttribute);
				newElement.Attributes.Append(lAliasAttribute);
				newElement.Attributes.Append(lCountAggregateAttribute);
				((XmlElement)lFetchXmlDocument.GetElementsByTagName("fetch")[0]).GetElementsByTagName("entity")[0].AppendChild(newElement);
			}
			catch (Exception ex)
			{
				inWP.Debugger?.Error("Error rebuilding FetchXml string", ex);
				throw;
			}
			var lNewFetchXml = lFetchXmlDocument.OuterXml;
			inWP.Debugger?.Information("lNewFetchXml: " + lNewFetchXml);

			var lFetchExpressionRequest = new ExecuteFetchRequest();
			lFetchExpressionRequest.FetchXml = lNewFetchXml;
			ExecuteFetchResponse lResponse = null;
			try
			{
				lResponse = (ExecuteFetchResponse)inWP.PluginManager.Service.Execute(lFetchExpressionRequest);
				inWP.Debugger?.Information("FetchXmlResult==" + lResponse.FetchXmlResult);
			}
			catch (Exception ex)
			{
				// A failure whose message contains this text yields 50000 instead of a count, so
				// the caller still gets a job name; any other execution failure is wrapped and
				// thrown.
				if (ex.Message != null && ex.Message.Contains("No type-description available for aggregate attributes"))
				{
					inWP.Debugger?.Information("No type-description available for aggregate attributes==true");
					return 50000;
				}
				inWP.Debugger?.Error("Error executing XML string ==>Throw ex", ex);
				throw new Exception("Error executing XML string", ex);
			}
			var lXmlDoc = new XmlDocument();
			try
			{
				lXmlDoc.LoadXml(lResponse.FetchXmlResult);
			}
			catch (Exception ex)
			{
				inWP.Debugger?.Error("Error loading XML string of response FetchXml-attribute", ex);
				throw;
			}
			string lCount;
			try
			{
				// Reads the first count element of the result; a missing element throws here, and
				// non-numeric text throws a FormatException from Convert.ToInt32, which is not
				// caught.
				lCount = lXmlDoc.GetElementsByTagName("count")[0].InnerText;
				inWP.Debugger?.Information("Response FetchXml lCount=" + lCount);
			}
			catch (Exception ex)
			{
				inWP.Debugger?.Error("Error reading XML string of response FetchXml-attribute", ex);
				throw;
			}
			inWP.Debugger?.Information("END OF ModifyFetchXml return: " + lCount);
			return System.Convert.ToInt32(lCount);
		}

		[MethodName("PreProcessPhoneNumber")]
		string PreProcessPhoneNumber(DefaultWorker<PluginDataTI> inWP, string inPhoneNumber)
		{
			// Blank input becomes an empty string and input starting with a letter is returned as
			// is; otherwise configured dial-out strings and fixed markers are stripped before a
			// leading 9 is rewritten.
			inWP.Debugger?.Information("BEGIN OF PreProcessPhoneNumber");
			try
			{
                if (string.IsNullOrWhiteSpace(inPhoneNumber))
                {
                    inWP.Debugger?.Information("Empty phonenumberheader (null or empty string)");
                    return string.Empty;
                }
                if (!string.IsNullOrEmpty(inPhoneNumber) && char.IsLetter(inPhoneNumber[0]))
                {
                    inWP.Debugger?.Information("phonenumber contains letters");
                    return inPhoneNumber;
                }
                // Dial-out strings from inWP.Tag are removed first, in list order, wherever they
                // occur, not just as a prefix.
                foreach (string lDialOutString in inWP.Tag.OptionalDialOutStrings)
                {
                    inPhoneNumber = inPhoneNumber.Replace(lDialOutString, string.Empty);
                }
				inPhoneNumber = inPhoneNumber.Replace("x12", string.Empty);
				// Order matters: "Start!!!!!!" is removed before "Start", or its exclamation marks
				// would remain.
				inPhoneNumber = inPhoneNumber.Replace("Start!!!!!!", string.Empty);
				inPhoneNumber = inPhoneNumber.Replace("Start", string.Empty);
				inPhoneNumber = inPhoneNumber.Replace("***", string.Empty);   // Телефонный установки Samsung
				inPhoneNumber = inPhoneNumber.Replace("8~10", string.Empty);  // Телефонный установки Samsung
				inPhoneNumber = inPhoneNumber.Replace("*", string.Empty);
				// Removes non-breaking spaces; ordinary spaces, dashes and brackets are kept.
				inPhoneNumber = inPhoneNumber.Replace("\u00A0", string.Empty);
				// Для исходящих звонков через транк (9 - префикс)
				if (inPhoneNumber.StartsWith("9"))
				{
					// Example: "9123*45" loses the asterisk to give "912345", and the leading 9
					// makes it "7912345".
					inPhoneNumber = "79" + inPhoneNumber.Substring(1);
				}
				return inPhoneNumber;
			}
			catch (Exception ex)
			{
				// Logs the failure and records it on inWP.LastException; unless
				// Debugger.ThrowOnException is set, the partly cleaned number is returned.
				inWP.Debugger?.Error(ex);
				inWP.LastException = ex;
				if (Debugger.ThrowOnException)
				{
					throw ex;
				}
				else
				{
					inWP.Debugger?.Information("END OF PreProcessPhoneNumber");
					return inPhoneNumber;
				}
			}
			finally
			{
				// Runs on every exit, including the early returns above.
				inWP.Debugger?.StopMemberDebugging();
			}
		}

		/// <summary>
		/// Method CreateNumbersFailed - Add new Phone numbers from 1C to Phone numbers entity
		/// </summary>
		private void CreateNumbersFailed(DefaultWorker<PluginDataTI> inWP, Entity inEntity)
		{
			// Turns a failure tuple into an exception so ExecutePlugin's outer catch decides
			// whether to rethrow; a blank message is replaced by a fixed text.
			Tuple<bool, string> lTuple = AddNumbersFailed(inWP, inEntity.LogicalName, inEntity.Id);
			if (lTuple.Item1)
			{
                throw new Exception(string.IsNullOrWhiteSpace(lTuple.Item2) ? "Has thrown null or empty exception!!" : lTuple.Item2 );
			}
		}

		public List<string> SearchFields(DefaultWorker<PluginDataTI> inWP, string inPrimaryEntityName)
		{
			// Caches the field list per entity name in inWP.Tag for the worker's lifetime; an
			// empty list returned after a settings failure is cached too, so later calls for that
			// name skip the lookup.
			if (!inWP.Tag.searchFields.ContainsKey(inPrimaryEntityName))
			{
				inWP.Tag.searchFields.Add(inPrimaryEntityName, FindSearchPhoneFields(inWP, inPrimaryEntityName));
			}
			return inWP.Tag.searchFields[inPrimaryEntityName];
		}

		public Tuple<bool, string> AddNumbersFailed(DefaultWorker<PluginDataTI> inWP, string inPrimaryEntityName, Guid inPrimaryEntityId)
		{
			// Returns (true, message) on failure and (false, null) on success. For each configured
			// phone field it normalizes the record's value, then updates, creates or deletes the
			// phone row keyed by entity name, record id and field name.
			inWP.Debugger?.Information("BEGIN OF CreateNumbers");
			try
			{
				inWP.Debugger?.Information("inPrimaryEntityName=" + inPrimaryEntityName + "; inPrimaryEntityId=" + inPrimaryEntityId);
				List<string> lSearchPhoneFields = SearchFields(inWP, inPrimaryEntityName);
				inWP.Debugger?.Information("Entity " + inPrimaryEntityName + " has " + lSearchPhoneFields.Count + " phone fields");
				string lFailMessage = null;
				// With no configured fields the record is left alone and the call succeeds.
				if (lSearchPhoneFields.Count > 0)
				{
					var lEntity = (Entity)null;
					try
					{
						inWP.Debugger?.Information("Retrieve() lSearchPhoneFieldsNames==" + string.Join(",", lSearchPhoneFields.ToArray()));
						// Retrieves only the phone fields; if that throws, all columns are
						// retrieved, and if that also fails the exception goes to the outer catch.
						lEntity = inWP.PluginManager.Service.Retrieve(inPrimaryEntityName, inPrimaryEntityId, new ColumnSet(lSearchPhoneFields.ToArray()));
					}
					catch
					{
						try
						{
							lEntity = inWP.PluginManager.Service.Retrieve(inPrimaryEntityName, inPrimaryEntityId, new ColumnSet(true));
						}
						catch (Exception ex)
						{
							inWP.Debugger?.Error("Error retrieving all columns", ex);
							lFailMessage = "Error querying entity.    " + ex.Message;
							throw new Exception("Error querying entity." + ex.Message);
						}
					}
					inWP.Debugger?.Information("Retrieve() ExecuteMethod");
					foreach (string lSearchPhoneField in lSearchPhoneFields)
					{
						// GetAttributeValue returns null for a field absent from the entity, which
						// is then handled like a blank number.
						string lPhoneNumber = lEntity.GetAttributeValue<string>(lSearchPhoneField);
						inWP.Debugger?.Information("searchField[]=" + lSearchPhoneField + ";phone=" + (lPhoneNumber ?? "NULL"));
						if (!string.IsNullOrWhiteSpace(lPhoneNumber))
						{
							lPhoneNumber = PreProcessPhoneNumber(inWP, lPhoneNumber);
							inWP.Debugger?.Information("phone:" + (lPhoneNumber ?? "NULL"));
						}
						inWP.Debugger?.Information("QueryExpression()");
						// Looks up the existing phone row for this record and field;
						// irvsd_entityid is compared against the Guid's default string form, the
						// same form used when rows are created below.
						var lQueryExpression = new QueryExpression("irvsd_telefonnyie_nomera");
						lQueryExpression.ColumnSet = new ColumnSet("irvsd_entitynaimenovaniie", "irvsd_entityid", "irvsd_entitynaimenovaniie", "irvsd_name", "irvsd_phonenumber", "irvsd_tiid");
						var lQueryExpressionCriteria = lQueryExpression.Criteria.AddFilter(LogicalOperator.And);
						lQueryExpressionCriteria.AddCondition("irvsd_entitynaimenovaniie", ConditionOperator.Equal, inPrimaryEntityName);
						lQueryExpressionCriteria.AddCondition("irvsd_entityid", ConditionOperator.Equal, inPrimaryEntityId.ToString());
						lQueryExpressionCriteria.AddCondition("irvsd_tiid", ConditionOperator.Equal, lSearchPhoneField);
						inWP.Debugger?.Information("RetrieveMultiple()");
						// Initialized so that, if RetrieveMultiple fails, the code below sees an
						// empty collection and carries on while the failure message is kept.
						var lEntityCollection = new EntityCollection();
						try
						{
							lEntityCollection = inWP.PluginManager.Service.RetrieveMultiple(lQueryExpression);
						}
						catch (Exception ex)
						{
							inWP.Debugger?.Information("New query Error, RetrieveMultiple(),Ex=" + ex.Message);
							lFailMessage = "SDK RetrieveMultiple error. " + ex.Message;
						}

						// A non-blank number updates the first matching row or creates one; a
						// blank number deletes the first matching row. When several rows match,
						// only the first is used.
						if (!string.IsNullOrWhiteSpace(lPhoneNumber))
						{
							Entity lTelephoneNumb = null;
							if (lEntityCollection.Entities.Count > 0)
							{
								inWP.Debugger?.Information("There is already record in the database");
								if (lEntityCollection.Entities[0].Id == Guid.Empty)
								{
									inWP.Debugger?.Information("RetrieveMultiple returned empty guid");
									lFailMessage = "Database returned empty phone entity's guid";
								}
								else
								{
									lTelephoneNumb = new Entity("irvsd_telefonnyie_nomera");
									lTelephoneNumb.Id = lEntityCollection.Entities[0].Id;
									// Only irvsd_phonenumber is sent in the update; the key
									// columns of the row stay as they are.
									lTelephoneNumb.Attributes.Add("irvsd_phonenumber", lPhoneNumber);
									try
									{
										inWP.PluginManager.Service.Update(lTelephoneNumb);
									}
									catch (Exception ex)
									{
										inWP.Debugger?.Information("Update error," + ex.Message);
										lFailMessage = "SDK service update error. " + ex.Message;
									}
								}
							}
							else
							{
								if (inWP.Debugger != null)
								{
									inWP.Debugger.Information("There is no record in the database==>New service.Create()"
										+ " inPrimaryEntityName=" + inPrimaryEntityName + "; inPrimaryEntityId=" + inPrimaryEntityId.ToString() + "; lSearchPhoneField=" + lSearchPhoneField + "; lPhoneNumber=" + lPhoneNumber);
								}
								lTelephoneNumb = new Entity("irvsd_telefonnyie_nomera");
								lTelephoneNumb.Attributes.Add("irvsd_entitynaimenovaniie", inPrimaryEntityName);
								lTelephoneNumb.Attributes.Add("irvsd_entityid", inPrimaryEntityId.ToString());
								lTelephoneNumb.Attributes.Add("irvsd_tiid", lSearchPhoneField);
								lTelephoneNumb.Attributes.Add("irvsd_phonenumber", lPhoneNumber);
								// irvsd_name joins entity name, id and field with dashes, e.g.
								// account-<guid>-telephone1.
								lTelephoneNumb.Attributes.Add("irvsd_name", inPrimaryEntityName + "-" + inPrimaryEntityId.ToString() + "-" + lSearchPhoneField);
								try
								{
									inWP.PluginManager.Service.Create(lTelephoneNumb);
								}
								catch (Exception ex)
								{
									inWP.Debugger?.Information("PhoneNumber with Primary Entity Create Exception:" + ex.Message);
									lFailMessage = "SDK service.Create() error. " + ex.Message;
								}
							}
						}
						else
						{
							if (lEntityCollection.Entities.Count > 0)
							{
								var lEntityPhone = lEntityCollection.Entities[0];
								try
								{
									// Refuses to delete anything that is not a phone-number row;
									// the check throws inside the try, so it is recorded as a
									// failure message.
									if (lEntityPhone.LogicalName != "irvsd_telefonnyie_nomera")
									{
										throw new Exception("Invalid LogicalName. It must be irvsd_telefonnyie_nomera not " + lEntityPhone.LogicalName);
									}
									inWP.PluginManager.Service.Delete(lEntityPhone.LogicalName, lEntityPhone.Id);
								}
								catch (Exception ex)
								{
									inWP.Debugger?.Information("CreateNumbers Error Delete," + ex.Message);
									lFailMessage = "CreateNumbers Error Delete," + ex.Message;
								}
							}
						}
					}
				}
				// Per-field errors do not stop the loop; only the last recorded message is
				// returned.
				if (lFailMessage == null)
				{
					inWP.Debugger?.Information("END OF CreateNumbers Success");
				}
				else
				{
					inWP.Debugger?.Information("END OF CreateNumbers Exception==>" + lFailMessage);
				}
				if (lFailMessage != null)
				{
					return new Tuple<bool, string>(true, lFailMessage);
				}
				return new Tuple<bool, string>(false, null);
			}
			catch (Exception ex)
			{
				inWP.Debugger?.Error(ex);
				// Unless Debugger.ThrowOnException is set, an exception becomes a failure tuple
				// carrying the full exception text.
				if (Debugger.ThrowOnException)
				{
					throw ex;
				}
				else
				{
					inWP.Debugger?.Information("END OF CreateNumbers Exception");
					return new Tuple<bool, string>(true, ex.ToString());
				}
			}
			finally
			{
				inWP.Debugger?.StopMemberDebugging();
			}
		}

		[MethodName("DeleteNumbers")]
		private void DeleteNumbers(DefaultWorker<PluginDataTI> inWP, EntityReference inEntity)
		{
			try
			{
				// Removes every phone row whose entity name and id string match the deleted
				// record; unlike AddNumbersFailed it does not filter by field, so all of the
				// record's rows are selected.
				inWP.Debugger?.Information("BEGIN OF DeleteNumbers :" + inEntity.LogicalName + ":" + inEntity.Id.ToString());
				var lQueryExpression = new QueryExpression("irvsd_telefonnyie_nomera");
				lQueryExpression.ColumnSet = new ColumnSet("irvsd_entitynaimenovaniie");
				var lQueryExpressionCriteria = lQueryExpression.Criteria.AddFilter(LogicalOperator.And);
				lQueryExpressionCriteria.AddCondition("irvsd_entitynaimenovaniie", ConditionOperator.Equal, inEntity.LogicalName);
				lQueryExpressionCriteria.AddCondition("irvsd_entityid", ConditionOperator.Equal, inEntity.Id.ToString());
				var lTelephoneNumbsCollection = inWP.PluginManager.Service.RetrieveMultiple(lQueryExpression);
				foreach (var lEntityPhone in lTelephoneNumbsCollection.Entities)
				{
					// Rows are deleted one request at a time; a failure stops the loop and leaves
					// the remaining rows in place.
					inWP.PluginManager.Service.Delete("irvsd_telefonnyie_nomera", lEntityPhone.Id);
				}
				inWP.Debugger?.Information("END OF DeleteNumbers. Success");
			}
			catch (Exception ex)
			{
				// Errors are logged and stored on inWP.LastException; they propagate only when
				// Debugger.ThrowOnException is set.
				inWP.Debugger?.Error(ex);
				inWP.LastException = ex;
				if (Debugger.ThrowOnException)
				{
					throw ex;
				}
				else
				{
					inWP.Debugger?.Information("END OF CreateNumbers Exception");
				}
			}
			finally
			{
				inWP.Debugger?.StopMemberDebugging();
			}
		}

		private List<string> FindSearchPhoneFields(DefaultWorker<PluginDataTI> inWP, string inEntityName)
		{
			// Reads the comma-separated searchPhoneFields list for an entity from the
			// irvsd_settings XML.
			inWP.Debugger?.Information("BEGIN OF FindSearchPhoneFields");
			try
			{
				List<string> rPhoneFields = new List<string>();
				inWP.Debugger?.Information("Get irvsd_settings  Entity=" + inEntityName);
				// An empty or missing setting throws, and the catch below either rethrows it or
				// turns it into an empty list.
				string lSettings = inWP.PluginManager["irvsd_settings"];
				inWP.Debugger?.Information("irvsd_settings=" + lSettings);
				if (string.IsNullOrWhiteSpace(lSettings))
				{
					throw new Exception("settings parameter is empty");
				}
				XmlDocument lSettingsDocument = new XmlDocument();
				try
				{
					lSettingsDocument.LoadXml(lSettings);
				}
				catch (Exception ex)
				{
					// A load failure is rethrown as a new exception carrying the parser message.
					throw new Exception($"Error loading settings: {ex.Message}");
				}
				inWP.Debugger?.Information("Get SearchPhoneFields");
				// The node is located by the lowercased entity name through General.FindNode; when
				// nothing is found the list stays empty.
				XmlNode lNode = General.FindNode(inEntityName.ToLower(), lSettingsDocument.ChildNodes);
				if (lNode != null)
				{
					inWP.Debugger?.Information("Parse");
					foreach (XmlNode lChildNode in lNode.ChildNodes)
					{
						inWP.Debugger?.Information("N=" + lChildNode.Name);
						// Only the first child named searchPhoneFields, in any letter case, is
						// used.
						if (lChildNode.Name.ToLower() == "searchphonefields")
						{
							inWP.Debugger?.Information("searchPhoneFields=" + lChildNode.InnerText);
							// Empty entries are dropped but entries are not trimmed:
							// "telephone1,,mobilephone" gives two names, while "telephone1,
							// mobilephone" keeps a leading space on the second.
							string[] searchFields = lChildNode.InnerText.Split(new char[1]
							{
								','
							}, StringSplitOptions.RemoveEmptyEntries);
							rPhoneFields.AddRange(searchFields);
							break;
						}
					}
				}
				return rPhoneFields;
			}
			catch (Exception ex)
			{
				inWP.Debugger?.Error(ex);
				inWP.LastException = ex;
				// Without ThrowOnException the caller gets an empty list, which SearchFields then
				// caches.
				if (Debugger.ThrowOnException)
				{
					throw ex;
				}
				else
				{
					inWP.Debugger?.Information("END OF CreateNumbers Exception");
					return new List<string>();
				}
			}
			finally
			{
				inWP.Debugger?.StopMemberDebugging();
			}
		}
	}
}

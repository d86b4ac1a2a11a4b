/*
 * Checks whether the query criteria a plugin receives hold expected attribute conditions, and
 * writes the plugin execution context to the debugger. GetConditions builds a dictionary of
 * expected entries keyed by attribute name. FindCondition turns each query input parameter into a
 * QueryExpression and passes its Criteria to GoThruFilters, which walks nested filters and hands
 * each condition list to GoThruCondition. GoThruCondition sets found and returnXML on the
 * dictionary's own strConditions objects, so the caller reads results from the dictionary it
 * passed in. AnalyseALVORIAName is separate: it logs images, output collections, input parameters
 * and shared variables, and hands per-item detail to caller callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Crm.Sdk.Messages;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.PluginBase;

namespace ALVORIA.Plugins.Common
{
	/// <summary>
	/// FetchAnalysis
	/// </summary>
	public class FetchAnalysis
	{


		//
		// ## CUSTOMIZED AREA 2 #################################################################
		// **********************************************************************************
		//

		private static KeyValuePair<string, strConditions> checkingSearchConditionXML = new KeyValuePair<string, strConditions>(Languages.l.br(-843744126), new strConditions { op = Languages.l.br(-843744112), value = Languages.l.br(-843744112), found = false });

		/// <summary>
		/// Both customized entries are static templates; GetConditions copies their op and value
		/// into a new strConditions for every dictionary it builds, so found and returnXML start
		/// clear on each run.
		/// </summary>
		private static KeyValuePair<string, strConditions> checkingSearchConditionFromWParameter = new KeyValuePair<string, strConditions>(Languages.l.br(-843744091), new strConditions { op = Languages.l.br(-843744075), value = Languages.l.br(-843744071), found = false });




		//
		// **********************************************************************************
		// ## CUSTOMIZED AREA 2 #################################################################
		//


		public static Dictionary<string, strConditions> GetConditions(string inNameValue, bool includeDebugCondition = true)
		{

			//
			// Create dictionary
			//
		    var dicConditions = new Dictionary<string, strConditions>
		    {
		        {Languages.l.br(-843744051), new strConditions {op = Languages.l.br(-843744075), value = inNameValue, found = false}},
		        {checkingSearchConditionXML.Key, new strConditions {op = checkingSearchConditionXML.Value.op, value = checkingSearchConditionXML.Value.value, found = false}}
		    };

		    //
			// Include custom search condition from web parameters
			//
			if ( includeDebugCondition )
			{
			    // With includeDebugCondition false the dictionary keeps only the first two
			    // entries, so GoThruCondition skips conditions on this key. Dictionary.Add throws
			    // ArgumentException if this key equals one already added.
			    dicConditions.Add(checkingSearchConditionFromWParameter.Key, new strConditions { op = checkingSearchConditionFromWParameter.Value.op, value = checkingSearchConditionFromWParameter.Value.value, found = false });
			}



			//
			// Return result
			//
			return dicConditions;

		}




		/// <summary>
		/// Walks the filters depth first. The recursive call passes no flag, so recurseFilters
		/// defaults to true there; the flag only matters on the outermost call, where false limits
		/// the scan to the given filters' own conditions.
		/// </summary>
		[MethodName("GoThruFilters")]
		public static void GoThruFilters<T>(IEnumerable<Microsoft.Xrm.Sdk.Query.FilterExpression> dataCollection, DefaultWorker<T> inWP, Dictionary<string, strConditions> inDicConditions, bool recurseFilters = true)
		{

			inWP.Debugger?.Information(Languages.l.br(-843744036));
			try
			{


                // Each filter's own conditions are checked before its child filters, but the order
                // does not change the result: found is only ever set to true.
                foreach (Microsoft.Xrm.Sdk.Query.FilterExpression filter in dataCollection)
                {


                    //
                    // Handle conditions
                    GoThruCondition(filter.Conditions, inWP, inDicConditions);


                    //
                    // Recursive filter items
                    if (recurseFilters)
                        GoThruFilters(filter.Filters, inWP, inDicConditions);

                }


                inWP.Debugger?.Information(Languages.l.br(-843744024));


            }
			catch (Exception ex)
			{

				inWP.Debugger?.Error(Languages.l.br(-843744005), ex);

			    // ThrowOnException is a static setting, so it applies to every call. When it is
			    // true, an error in a nested call is logged at each recursion level on its way
			    // out. When it is false, the error is swallowed and whatever the dictionary
			    // received so far stays.
			    if (Debugger.ThrowOnException ) throw;

			}
			finally
			{

				inWP.Debugger?.Information(Languages.l.br(-843744226));

			}

		}




		[MethodName("GoThruCondition")]
		public static void GoThruCondition<T>(Microsoft.Xrm.Sdk.DataCollection<Microsoft.Xrm.Sdk.Query.ConditionExpression> inConditions, DefaultWorker<T> inWP, Dictionary<string, strConditions> inDicConditions)
		{


			inWP.Debugger?.Information(Languages.l.br(-843744205));
			try
			{
				inWP.Debugger?.Information(Languages.l.br(-843744179));


				// Only conditions whose AttributeName is a key are read, and the key lookup uses
				// the dictionary's default case-sensitive comparer.
				foreach (Microsoft.Xrm.Sdk.Query.ConditionExpression condition in inConditions.Where(inXON => inDicConditions.ContainsKey(inXON.AttributeName)))
				{


					inWP.Debugger?.Information(Languages.l.br(-843744175) + condition.AttributeName + Languages.l.br(-843744132)  + condition.Operator + Languages.l.br(-843744132) + condition.Values.Count.ToString());



					//
					// Look thru condition
                    foreach (string conditionValue in condition.Values.Where(inVO => inVO is string))
                    {

                        // strConditions is a class, so cons refers to the dictionary entry itself.
                        // Setting found here changes what the caller sees. Values that are not
                        // strings, such as Guids or numbers, were already filtered out above.
                        strConditions cons = inDicConditions[condition.AttributeName];


						//
						// Check if condition is the same
                        if (cons.op.Equals(condition.Operator.ToString(), StringComparison.OrdinalIgnoreCase) && cons.value.Equals(conditionValue, StringComparison.OrdinalIgnoreCase))
                            cons.found = true;

						//
						// Check result for OP=XML
						else if (cons.op.Equals(Languages.l.br(-843744112), StringComparison.OrdinalIgnoreCase) && cons.value.Equals(Languages.l.br(-843744112), StringComparison.OrdinalIgnoreCase))
						{
                            // This branch handles an entry whose op and value both equal the same
                            // marker text. It takes any string value of a matching attribute, and
                            // a later value replaces an earlier one, so the last string wins. For
                            // a normal entry, Operator.ToString() gives the enum name, so an entry
                            // with op "like" and value "ABC" matches a Like condition on "abc"
                            // because both comparisons ignore case.
                            cons.returnXML = conditionValue.ToString();
                            cons.found = true;
                        }

					}


				}


				inWP.Debugger?.Information(Languages.l.br(-843744024));


			}
			catch (Exception ex)
			{

				inWP.Debugger?.Error(Languages.l.br(-843744005), ex);

			    if (Debugger.ThrowOnException) throw;

			}
			finally
			{

				inWP.Debugger?.Information(Languages.l.br(-843744226));

			}


		}






		/// <summary>
		/// Only non-null input parameters are read. A QueryExpression is used as is, a
		/// FetchExpression is translated on the server, and any other type is skipped. A filter
		/// that returns true means the query is skipped, not analysed. Each parameter has its own
		/// try block, so a failure, including an exception GoThruFilters rethrows, is logged and
		/// the next parameter is still scanned.
		/// </summary>
		public static void FindCondition<T>(DefaultWorker<T> inWP, Dictionary<string, strConditions> dicConditions, Func<Microsoft.Xrm.Sdk.Query.QueryExpression, bool> inFilterQuery = null)
		{


			//
			// Look thru input parameters
			//
			foreach (var item in inWP.PluginManager.Context.InputParameters.Where(inParam => inParam.Value != null))
			{
				try
				{  


					inWP.Debugger?.Information(item.Key + Languages.l.br(-843744132) + item.Value);
					Microsoft.Xrm.Sdk.Query.QueryExpression fetchindData = item.Value as Microsoft.Xrm.Sdk.Query.QueryExpression;
					// The as cast yields null for any value that is not a QueryExpression, which
					// is what sends FetchExpression values into the translation.
					if (fetchindData == null && item.Value is Microsoft.Xrm.Sdk.Query.FetchExpression)
					{

						//
						// Transform it to a QueryExpression
						Microsoft.Xrm.Sdk.IOrganizationService serv = inWP.PluginManager.Service;
						FetchXmlToQueryExpressionRequest translateFetchQueryRequest = new FetchXmlToQueryExpressionRequest
						{
							FetchXml = ((Microsoft.Xrm.Sdk.Query.FetchExpression)item.Value).Query
						};
						// Each translation is a round trip to the organization service. If the
						// response has another type, the cast and ?. leave fetchindData null, and
						// the check below skips this parameter.
						FetchXmlToQueryExpressionResponse translatefetchQueryResponse = serv.Execute(translateFetchQueryRequest) as FetchXmlToQueryExpressionResponse;
						fetchindData = translatefetchQueryResponse?.Query;

					}
					if (fetchindData == null)
					{
						inWP.Debugger?.Information(Languages.l.br(-843743868));
						continue;
					}

					// Counts only the top-level conditions; conditions in nested filters are not
					// included.
					inWP.Debugger?.Information(Languages.l.br(-843743837) + fetchindData.Criteria.Conditions.Count());


					//
					// Allow a custom check if we need to analyse this QueryExpression
					//
					if (inFilterQuery != null)
						if (inFilterQuery(fetchindData))
							continue;




					// Criteria is wrapped in a one-item list because GoThruFilters takes a
					// sequence. Its own conditions and all nested filters are then scanned.
					GoThruFilters(new List<Microsoft.Xrm.Sdk.Query.FilterExpression>() { fetchindData.Criteria }, inWP, dicConditions);

				}
				catch (System.Exception ex)
				{
					inWP.Debugger?.Error(Languages.l.br(-843743807), ex);
				}

			}


		}







		/// <summary>
		/// Logs in a fixed order: image counts, output parameters, one named output collection,
		/// input parameters, then shared variables. Each stage has its own try block, so a failure
		/// in one stage does not skip the stages after it. Attribute text is cut to
		/// inDebugMaxLength characters.
		/// </summary>
		public static void AnalyseALVORIAName(DefaultWorker<ManagedConnection> inWP, Action<DefaultWorker<ManagedConnection>, KeyValuePair<string, object>> customDebug, Action<DefaultWorker<ManagedConnection>, KeyValuePair<string, object>> customDebugSV, int inDebugMaxLength = 200)
		{


			inWP.Debugger?.Information(Languages.l.br(-843743777));


			if (inWP.PluginManager.Context.PostEntityImages != null)
				inWP.Debugger?.Information(Languages.l.br(-843743980) + inWP.PluginManager.Context.PostEntityImages.Count.ToString());
			else
				inWP.Debugger?.Information(Languages.l.br(-843743945));


			if (inWP.PluginManager.Context.PreEntityImages != null)
				inWP.Debugger?.Information(Languages.l.br(-843743913) + inWP.PluginManager.Context.PreEntityImages.Count.ToString());
			else
				inWP.Debugger?.Information(Languages.l.br(-843743895));


			inWP.Debugger?.Information(Languages.l.br(-843743608) + inWP.PluginManager.Context.OutputParameters.ToString());
			inWP.Debugger?.Information(Languages.l.br(-843743608) + inWP.PluginManager.Context.OutputParameters.Count.ToString());


			try
			{


				//
				// Look thru output
				//
				foreach (var outputParameter in inWP.PluginManager.Context.OutputParameters)
				{


					inWP.Debugger?.Information(Languages.l.br(-843743582) + outputParameter.Key.ToString());
					inWP.Debugger?.Information(Languages.l.br(-843743560) + outputParameter.Value.ToString());
					// The direct cast throws InvalidCastException for an output value that is not
					// an EntityCollection. The outer catch then ends the loop, and later output
					// parameters are not logged. A null value already throws one line earlier, at
					// ToString.
					Microsoft.Xrm.Sdk.EntityCollection values = (Microsoft.Xrm.Sdk.EntityCollection)outputParameter.Value;
					inWP.Debugger?.Information(Languages.l.br(-843743524) + values.EntityName.ToString());
					inWP.Debugger?.Information(Languages.l.br(-843743510) + values.TotalRecordCount.ToString());


					foreach (Microsoft.Xrm.Sdk.Entity record in values.Entities)
					{


						inWP.Debugger?.Information(Languages.l.br(-843743742) + record.LogicalName);


						foreach (var e in record.Attributes)
						{


							// A null attribute value throws here and also ends the output stage.
							// Example: a 350-character value with the default limit of 200 is
							// logged as its first 200 characters.
							string valueText = e.Value.ToString();
							if (valueText.Length > inDebugMaxLength)
								valueText = valueText.Substring(0, inDebugMaxLength);
							inWP.Debugger?.Information(Languages.l.br(-843743728) + e.Key + Languages.l.br(-843744132) + valueText);


						}


					}


				}


				inWP.Debugger?.Information(Languages.l.br(-843743699));
				inWP.Debugger?.Information(Languages.l.br(-843743666) + ((Microsoft.Xrm.Sdk.EntityCollection)inWP.PluginManager.Context.OutputParameters[Languages.l.br(-843743638)]).Entities.Count.ToString());
				// Casts and counts the same named output collection again, now for the test; the
				// two extra lines are logged only when it holds records.
				if (((Microsoft.Xrm.Sdk.EntityCollection)inWP.PluginManager.Context.OutputParameters[Languages.l.br(-843743638)]).Entities.Count != 0)
				{
					inWP.Debugger?.Information(Languages.l.br(-843743347));
					inWP.Debugger?.Information(Languages.l.br(-843743312));
				}


			}
			catch (Exception ex)
			{

				// Output-stage errors are logged as information with the message only, not the
				// exception.
				inWP.Debugger?.Information(Languages.l.br(-843743267) + ex.Message);

			}






			inWP.Debugger?.Information(Languages.l.br(-843743247) + inWP.PluginManager.Context.InputParameters.ToString());
			inWP.Debugger?.Information(Languages.l.br(-843743247) + inWP.PluginManager.Context.InputParameters.Count.ToString());
			try
			{

				//
				// Look thru filter
				//
				foreach (var item in inWP.PluginManager.Context.InputParameters)
				{
					// The inner try makes a failing customDebug callback, or a null value at
					// ToString, skip only that parameter.
					try
					{


						inWP.Debugger?.Information(Languages.l.br(-843743472) + item.Key);
						inWP.Debugger?.Information(Languages.l.br(-843743447) + item.Value.ToString());


						//
						// Customized area
						//
				           customDebug(inWP, item);


						


					}
					catch (Exception ex)
					{
						inWP.Debugger?.Information(Languages.l.br(-843743412) + ex.Message);
					}
				}


			}
			catch (Exception ex)
			{

				inWP.Debugger?.Information(Languages.l.br(-843743370) + ex.Message);

			}






			//
			// Look thru shared variables
			//
			try
			{


				// Shared variables follow the same per-item pattern, but errors here are logged
				// through Error with the full exception.
				foreach (var item in inWP.PluginManager.Context.SharedVariables)
				{
					try
					{


						inWP.Debugger?.Information(Languages.l.br(-843745136) + item.Key);
						inWP.Debugger?.Information(Languages.l.br(-843745089) + item.Value.ToString());


						//
						// Customized area
						//
						customDebugSV(inWP, item);

					
					}
					catch (Exception ex)
					{
						inWP.Debugger?.Error(ex);
					}
				}


			}
			catch (Exception ex)
			{

				inWP.Debugger?.Error(ex);

			}


			//
			// DEBUG
			inWP.Debugger?.Information(Languages.l.br(-843745064) + inWP.PluginManager.Context.SharedVariables.ToString());
			inWP.Debugger?.Information(Languages.l.br(-843745064) + inWP.PluginManager.Context.SharedVariables.Count.ToString());



		}


	}


	/// <summary>
	/// A mutable reference type on purpose of how it is used: GoThruCondition updates entries in
	/// place, so results reach the caller without being returned.
	/// </summary>
	public class strConditions
	{
		/// <summary>
		/// Compared, ignoring case, with the name of the condition's ConditionOperator enum value.
		/// </summary>
		public string op;
		public string value;
		/// <summary>
		/// Only GoThruCondition sets this, and only to true; nothing here clears it. GetConditions
		/// gives each new dictionary a fresh false.
		/// </summary>
		public bool found;
		/// <summary>
		/// Starts empty and is filled only by the marker branch in GoThruCondition.
		/// </summary>
		public string returnXML = string.Empty;
	}

}

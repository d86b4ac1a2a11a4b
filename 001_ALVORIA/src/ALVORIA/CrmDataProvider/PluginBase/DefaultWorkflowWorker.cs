/*
 * Runs a custom workflow activity through a caller-supplied delegate, then may save the debug text
 * it collected as records. The base constructor builds the manager and checks depth first. This
 * constructor then stores the delegate and calls ExecuteWorkflow, which passes this object to it.
 * The class also acts as its own debugger by forwarding Error and Information calls to the
 * manager, whose DebugInfo text is what gets saved in the finally step.
 */
using System;
using System.Activities;
using Debugger = ALVORIA.CrmDataProvider.PerfectCoding.IDebugger;
using System.Linq;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.PluginBase
{
	public class DefaultWorkflowWorker<TypedTag> : ExecuteWorkflowHandler<WorkFlowDefaultManager>, Debugger
	{
		public Exception LastException { get { return lastException; } set { lastException = value; } }

		public event PerfectCoding.Debugger.WriteLogLine OnWriteLogLine;

		public event PerfectCoding.Debugger.WriteLogLineExtension OnWriteLogLineExtension;

		public event PerfectCoding.Debugger.WriteLogLineSource OnWriteLogLineSource;

		/// <summary>
		/// Active mirrors the manager's DebugIsEnabled flag; the Debugger property uses it to
		/// decide whether this object serves as its own debugger.
		/// </summary>
		bool Debugger.Active
		{
			get
			{
				return PluginManager.DebugIsEnabled;
			}
		}

		public DefaultWorkflowWorker(CodeActivityContext context, Action<DefaultWorkflowWorker<TypedTag>> inExecuteWorkerPlugin,
			string inProductName = "Plugin")
			: base(context, inProductName)
		{
			PluginManager.Information(dx.ars(-1282923441) + ExecutePluginHandler);
			// The handler must be stored before ExecuteWorkflow runs, because ExecuteWorkflow
			// reads it back through ExecutePluginHandler; a null handler just means nothing runs.
			SetExecutePluginHandler(inExecuteWorkerPlugin);
			// Only failures from the handler are wrapped here; exceptions from the base
			// constructor happen before this try and reach the caller unchanged.
			try
			{
				ExecuteWorkflow();
			}
			catch (Exception ex)
			{
				throw new InvalidPluginExecutionException(ex.Message, ex);
			}
			finally
			{
				// The whole cleanup sits inside a catch-all, so a failure while saving debug
				// records never replaces the handler's outcome; such a failure also stops any
				// remaining pages.
				try
				{
					PluginManager.Information(dx.ars(-1282923480));
					// Debugger is null when none was assigned and debugging is not active, and
					// then nothing is saved.
					if (Debugger != null)
					{
						// When the manager's flag already equals DebugToEntityEnabledFlag, saving
						// is on without a query; otherwise the setting is read from a record whose
						// linked entity matches ProductName.
						var debugEnabled = PluginManager.DebugEnabledFlag == DebugToEntityEnabledFlag;
						if (!debugEnabled)
						{
							// load debug setting
							var query = new QueryExpression(dx.ars(-1282548236));
							query.AddLink(dx.ars(-1282551206), dx.ars(-1282548650), dx.ars(-1282548650))
								.LinkCriteria.AddCondition(dx.ars(-1282548681), ConditionOperator.Equal, ProductName);
							query.Criteria.AddCondition(dx.ars(-1282548681), ConditionOperator.Equal, DebugToEntityEnabledFlag);
							query.ColumnSet = new ColumnSet(dx.ars(-1282548300));
							// Only the first matching record counts. If none is found or its value
							// is null, a default text is used, so debugStatus is never null at the
							// case-insensitive comparison.
							string debugStatus = PluginManager.Service.RetrieveMultiple(query).Entities.FirstOrDefault()?.GetAttributeValue<string>(dx.ars(-1282548300));
							if (debugStatus == null) debugStatus = dx.ars(-1282629533);
							debugEnabled = debugStatus.Equals(dx.ars(-1282649315), StringComparison.OrdinalIgnoreCase);
						}
						if (debugEnabled)
						{
							// Debug text is split into pages of at most 100000 characters, with
							// one record per page.
							var maxMemoSize = 100000;
							var entityName = DebugEntityName ?? ProductName;
							var typeDescription = dx.ars(-1282923512);
							var executeTime = DateTime.UtcNow;
							// The id combines the entity name, a type text and the UTC ticks; each
							// page then appends its own page number.
							var executeUniqueId = entityName + typeDescription + executeTime.Ticks.ToString() + dx.ars(-1282657705);
							string debugMemo = PluginManager.DebugInfo?.ToString();
							if (!string.IsNullOrWhiteSpace(debugMemo))
							{
								var pageNumber = 1;
								// Worked example: 250000 characters give three records with ids
								// ending 1, 2 and 3, holding 100000, 100000 and 50000 characters.
								// The loop ends when the last piece sets debugMemo to null.
								while (debugMemo != null)
								{
									var entity = new Entity(dx.ars(-1282551113));
									entity.Attributes.Add(dx.ars(-1282548681), executeUniqueId + pageNumber);
									entity.Attributes.Add(dx.ars(-1282551320), ProductName ?? dx.ars(-1282923182));

									if (debugMemo.Length <= maxMemoSize)
									{
										entity.Attributes.Add(dx.ars(-1282550930), debugMemo);
										debugMemo = null;
									}
									else
									{
										entity.Attributes.Add(dx.ars(-1282550930), debugMemo.Substring(0, maxMemoSize));
										debugMemo = debugMemo.Substring(maxMemoSize);
										// pageNumber grows only after the current record's id has
										// been added, so the next record gets the next number.
										pageNumber++;
									}
									try
									{
										PluginManager.Service.Create(entity);
									}
									catch (Exception)
									{
										// After a failed create, the record is retried once with
										// characters 2, 3 and 5 removed; if the text is empty or
										// whitespace, no retry is made.
										try
										{
											if (entity.Attributes[dx.ars(-1282550930)] != null && !string.IsNullOrWhiteSpace((string)entity.Attributes[dx.ars(-1282550930)]))
											{
												entity.Attributes[dx.ars(-1282550930)] = ((string)entity.Attributes[dx.ars(-1282550930)])
													.Replace(((char)2).ToString(), string.Empty)
													.Replace(((char)3).ToString(), string.Empty)
													.Replace(((char)5).ToString(), string.Empty);
												PluginManager.Service.Create(entity);
											}
										}
										catch (Exception retryEx)
										{
											// If the retry also fails, the text is replaced by a
											// prefix plus the retry's message and created a third
											// time; a failure here falls to the outer catch and
											// ends the loop.
											entity.Attributes[dx.ars(-1282550930)] = (dx.ars(-1282923494) + retryEx?.Message);
											PluginManager.Service.Create(entity);
										}
									}
								}
							}
						}
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Uses the exception's type name as the message.
		/// </summary>
		public void Error(Exception ex) { PluginManager.Error(ex.GetType().ToString(), ex); }

		public void Error(string errorMessage) { PluginManager.Error(errorMessage, null); }

		public void Error(string Information, Exception ex)
		{
			PluginManager.Error(Information, ex);
		}

		public void Information(string msg)
		{
			PluginManager.Information(msg);
		}

		public void InnerError(Exception ex) { Error(ex); }

		public void Parameters(params object[] prm)
		{
			Information(dx.ars(-1282923267));
		}

		public void StopMemberDebugging()
		{
			Information(dx.ars(-1282656226));
		}

		public void StopMemberDebugging(string dbgFinallyMsg)
		{
			Information(dx.ars(-1282770039) + dbgFinallyMsg);
		}

		public void Write(PerfectCoding.DebugLine msg)
		{
			Information(msg.ToString());
		}
		public override bool IsConfiguration
		{
			get
			{
				return false;
			}
		}

		public Action<DefaultWorkflowWorker<TypedTag>> ExecutePluginHandler { get { return executePluginHandler; } }

		private void SetExecutePluginHandler(Action<DefaultWorkflowWorker<TypedTag>> handler) { executePluginHandler = handler; }

		public TypedTag Tag { get { return tag; } set { tag = value; } }

		public string DebugToEntityEnabledFlag { get { return debugToEntityEnabledFlag; } set { debugToEntityEnabledFlag = value; } }

		/// <summary>
		/// Called from the constructor after the handler is set; it passes this worker so the
		/// handler can reach PluginManager, Tag and the logging methods.
		/// </summary>
		public override void ExecuteWorkflow()
		{
			PluginManager.Information(dx.ars(-1282923300) + ExecutePluginHandler);
			if (ExecutePluginHandler != null) ExecutePluginHandler(this);
		}
		/// <summary>
		/// An assigned debugger wins; otherwise this object is returned when Active is true, and
		/// null when it is not.
		/// </summary>
		public Debugger Debugger { get { return debugger != null ? debugger : (((Debugger)this).Active ? (this) : null); } set { debugger = value; } }
		Exception lastException;
		Action<DefaultWorkflowWorker<TypedTag>> executePluginHandler;
		TypedTag tag;
		string debugToEntityEnabledFlag = dx.ars(-1282923399);
		Debugger debugger;
	}
}

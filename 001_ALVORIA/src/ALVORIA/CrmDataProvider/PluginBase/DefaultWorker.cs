/*
 * Runs a plugin body supplied as a delegate and, when debugging is on, stores the collected trace
 * as debug records in the organization. The IServiceProvider constructor does all of this at once.
 * It keeps the delegate, runs it through ExecutePlugin and turns any failure into
 * InvalidPluginExecutionException. Then, in a finally block, it writes PluginManager.DebugInfo
 * into alvoria_entitydebug records in pieces of up to 100,000 characters. The IOrganizationService
 * constructor only keeps the delegate, so the caller must invoke ExecutePlugin itself. The
 * IDebugger members forward every message to PluginManager, so the worker can serve as its own
 * debugger.
 */
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Workflow;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using static ALVORIA.CrmDataProvider.PerfectCoding.Debugger;
using ALVORIA.CrmDataProvider.PluginBase;
using System;
using System.Activities;
using System.Linq;
using System.ServiceModel;

namespace ALVORIA.CrmDataProvider.PluginBase
{
	#region DefaultWorker
	public class DefaultWorker<TypedTag> : ExecuteHandler<PluginDefaultManager>, IDebugger
    {
        /// <param name="context">Поставщик служб</param>
        /// <param name="inExecuteWorkerPlugin">Обработчик событий по отработки Плагина</param>
        /// <param name="inProductName">Наименоание продукта для конфигурации</param>
        public DefaultWorker(IOrganizationService context, Action<DefaultWorker<TypedTag>> inExecuteWorkerPlugin, string inProductName = "Plugin")
            : base(context, inProductName)
        {

            // The null-conditional call skips this log line when PluginManager is null; unlike the
            // other constructor, nothing is executed and no debug records are written here.
            PluginManager?.Information("Constructor with IOrganizationService was started" + ExecutePluginHandler);

            SetExecuteHandler(inExecuteWorkerPlugin);
        }

        public DefaultWorker(IServiceProvider context, Action<DefaultWorker<TypedTag>> inExecuteWorkerPlugin, string inProductName = "Plugin")
            : base(context, inProductName)
        {
            PluginManager.Information("Constructor with IOrganizationService was started" + ExecutePluginHandler);

            SetExecuteHandler(inExecuteWorkerPlugin);
            try
            {
                // The handler runs inside the constructor, so by the time the object is returned
                // both the plugin work and the debug-record writing are finished.
                ExecutePlugin();
            }
            catch (Exception ex)
            {
                // The original message is kept, and the original exception travels along as the
                // inner exception.
                Exception innerEx = ex; throw new InvalidPluginExecutionException(innerEx.Message, innerEx);
            }
            finally
            {
                // This block runs after success and failure alike. Its empty catch at the end
                // stops a failure while writing debug records from replacing the exception thrown
                // by the plugin body.
                try
                {
                    PluginManager.Information("Entering in DEBUG info section");
                    // Debugger is non-null when a custom debugger was assigned or when
                    // PluginManager.DebugIsEnabled is true, so either one opens the record-writing
                    // path.
                    if (Debugger != null)
                    {
                        bool debugFlag = false;

                        // When the flag name equals PluginManager.DebugEnabledFlag, record writing
                        // is switched on without reading any configuration.
                        if (DebugToEntityEnabledFlag == PluginManager.DebugEnabledFlag)
                        {
                            debugFlag = true;
                        }
                        else
                        {
                            // Otherwise the switch is looked up: an alvoria_configuration record
                            // named by DebugToEntityEnabledFlag whose linked alvoria_configgroup
                            // is named after ProductName; if several match, the first returned is
                            // used.
                            var query = new QueryExpression("alvoria_configuration");

                            query.AddLink("alvoria_configgroup", "alvoria_configgroupid", "alvoria_configgroupid")
                                .LinkCriteria.AddCondition("alvoria_name", ConditionOperator.Equal, new[] { ProductName });


                            query.Criteria.AddCondition("alvoria_name", ConditionOperator.Equal, new[] { DebugToEntityEnabledFlag });

                            query.ColumnSet = new ColumnSet(new[] { "alvoria_configvalue" });

                            var configuration = PluginManager.Service.RetrieveMultiple(query).Entities.FirstOrDefault();

                            // A missing record or value counts as "false". Only a value equal to
                            // TRUE, ignoring case, turns writing on, so "true" works but "1" or
                            // "yes" do not.
                            string flag = configuration?.GetAttributeValue<string>("alvoria_configvalue") ?? "false";

                            if (flag.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                            {
                                debugFlag = true;
                            }
                        }
                        if (debugFlag)
                        {
                            int maxStringLength = 100000;
                            // Each record name is the debug entity or product name, the fixed
                            // middle part, the current UTC ticks and the piece number appended
                            // below, so all pieces of one run share one prefix.
                            string logName = (DebugEntityName ?? ProductName) + ExecutePluginAppendName + DateTime.UtcNow.Ticks + "_";
                            string restMessage = PluginManager.DebugInfo?.ToString();

                            if (!string.IsNullOrWhiteSpace(restMessage))
                            {
                                // Pieces are numbered from 1. Example: a 250,000-character trace
                                // gives pieces 1 and 2 of 100,000 characters and piece 3 of
                                // 50,000. A trace of exactly 100,000 characters gives only piece
                                // 1, because splitting happens only above the limit.
                                int count = 1;

                                while (restMessage != null)
                                {
                                    var logEntity = new Entity("alvoria_entitydebug");
                                    logEntity.Attributes.Add("alvoria_name", logName + count);
                                    logEntity.Attributes.Add("alvoria_plugin", ProductName ?? "?");
                                    if (restMessage.Length > maxStringLength)
                                    {
                                        logEntity.Attributes.Add("alvoria_context", restMessage.Substring(0, maxStringLength));
                                        // count is raised only after the current piece has taken
                                        // its name. The loop ends once restMessage is set to null
                                        // after the last piece.
                                        restMessage = restMessage.Substring(maxStringLength); count++;
                                    }
                                    else
                                    {
                                        logEntity.Attributes.Add("alvoria_context", restMessage);
                                        restMessage = null;
                                    }

                                    try
                                    {
                                        PluginManager.Service.Create(logEntity);
                                    }
                                    catch
                                    {
                                        // On a failed create, the control characters 2, 3 and 5
                                        // are removed and the same record is created again. A
                                        // piece whose text is empty or whitespace is not retried.
                                        try
                                        {
                                            if (logEntity.Attributes["alvoria_context"] != null &&
                                                !string.IsNullOrWhiteSpace((string)logEntity.Attributes["alvoria_context"]))
                                            {
                                                logEntity.Attributes["alvoria_context"] =
                                                    ((string)logEntity.Attributes["alvoria_context"])
                                                    .Replace(((char)2).ToString(), string.Empty)
                                                    .Replace(((char)3).ToString(), string.Empty)
                                                    .Replace(((char)5).ToString(), string.Empty);

                                                PluginManager.Service.Create(logEntity);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // If the retry fails too, the text is replaced by the
                                            // error message, so a record with this piece's name
                                            // can still be written. An exception from this last
                                            // create leaves the loop and is swallowed by the outer
                                            // catch, so later pieces are not written.
                                            logEntity.Attributes["alvoria_context"] = "(Error!" +
                                                                                  ex?.Message + ")";

                                            PluginManager.Service.Create(logEntity);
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

        #region IDebugger

        /// <summary>
        /// The worker counts as active only while PluginManager.DebugIsEnabled is true; the
        /// Debugger property relies on this.
        /// </summary>
        bool IDebugger.Active => PluginManager.DebugIsEnabled;

        /// <summary>
        /// Ошибка последней операции по записи в лог или удалению лога.
        /// </summary>
        public Exception LastException { get; set; }

        /// <summary>
        /// Раздается при системной операции вывода в лог.
        /// </summary>
        public event WriteLogLine OnWriteLogLine;

        /// <summary>
        /// Раздается при системной операции вывода в лог. Включает объект источника лога.
        /// </summary>
        public event WriteLogLineExtension OnWriteLogLineExtension;
        /// <summary>
        /// Раздается при системной операции вывода в лог. Включает объект источника лога и объект запроса из CrmDataProvider.
        /// </summary>
        public event WriteLogLineSource OnWriteLogLineSource;
        /// <summary>
        /// The full type name of the exception serves as the message text.
        /// </summary>
        public void Error(Exception ex)
        {
            PluginManager.Error(ex.GetType().ToString(), ex);
        }

        public void Error(string errorMessage)
        {
            PluginManager.Error(errorMessage, null);
        }

        public void Error(string Information, Exception ex)
        {
            PluginManager.Error(Information, ex);
        }

        /// <summary>
        /// Запись в лог информационной строки.
        /// </summary>
        /// <param name="msg">сообщение для записи</param>
        public void Information(string msg)
        {
            PluginManager.Information(msg);
        }
        public void InnerError(Exception ex)
        {
            Error(ex);
        }

        /// <summary>
        /// Only a fixed message is written; the values in prm are not logged.
        /// </summary>
        public void Parameters(params object[] prm)
        {
            Information("Параметры запроса (потенциально нижний этаж)");
        }

        public void StopMemberDebugging()
        {
            Information("Окончание работы процедуры.");
        }

        public void StopMemberDebugging(string dbgFinallyMsg)
        {
            Information("Окончание работы процедуры: " + dbgFinallyMsg);
        }

        public void Write(DebugLine msg)
        {
            Information(msg.ToString());
        }

        #endregion

        #region Property
        public override bool IsConfiguration
        {
            get { return false; }
        }

        /// <summary>
        /// Обработчик событий по отработки Плагина
        /// </summary>
        public Action<DefaultWorker<TypedTag>> ExecutePluginHandler { get; private set; }

        /// <summary>
        /// ExecutePluginHandler has a private setter, and in this class it is assigned only here,
        /// from the constructors.
        /// </summary>
        void SetExecuteHandler(Action<DefaultWorker<TypedTag>> a)
        {
            this.ExecutePluginHandler = a;
        }

        public TypedTag Tag { get; set; }

        /// <summary>
        /// Текущее состояние отладки плагина.
        /// </summary>
        public string DebugToEntityEnabledFlag { get; set; } = SupportKeyDebugEntity;

        /// <summary>
        /// Default name of the configuration record that switches saving the trace as debug records on.
        /// </summary>
        public const string SupportKeyDebugEntity = "SupportKeyDebugEntity";

        /// <summary>
        /// Put between the product name and the time in the name of each debug record.
        /// </summary>
        public const string ExecutePluginAppendName = "_ExecutePlugin_";

        #endregion

        /// <summary>
        /// With no handler, only the log line is written. The handler receives this worker, which
        /// gives it access to Tag and Debugger.
        /// </summary>
        public override void ExecutePlugin()
        {
            PluginManager.Information("Run ExecutePlugin: " + ExecutePluginHandler);

            if (ExecutePluginHandler != null)
            {
                ExecutePluginHandler(this);


            }
        }
        /// <summary>
        /// Set through the Debugger setter; when non-null, it takes precedence over the worker's
        /// own debugging.
        /// </summary>
        private IDebugger customDebugger;


        /// <summary>
        /// Отладчик плагина.
        /// </summary>
        public IDebugger Debugger
        {

            get
            {

                // The order matters: a custom debugger is returned even while debugging is off.
                // Otherwise the worker serves as its own debugger only while IDebugger.Active is
                // true, and null means debugging is off.
                if (customDebugger != null)
                {
                    return customDebugger;
                }
                if (!((IDebugger)this).Active)
                {
                    return null;
                }

                return this;
            }
            set
            {
                customDebugger = value;
            }
        }
    }
    #endregion
}

/*
 * Singleton that holds two maps from entity name to a search entity and computes their differences
 * as a ChangeSet. CompareConfig first walks the first map to find entities or attributes absent
 * from the second, recording them as removals. It then walks the second map for entries absent
 * from the first, recording them as additions, which can be limited to entities flagged as search
 * targets. CurrentConfig is passed as the first map and TargetConfig as the second. When global
 * debugging is active, the work is logged; exceptions are rethrown or turned into a null result
 * depending on the debugger setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using alvoria = ALVORIA;
using cdp = ALVORIA.CrmDataProvider;
using pec = ALVORIA.CrmDataProvider.PerfectCoding;
using sysm = System;
using des = CallInfo4CRM.CommonUtilities;

namespace OutBoundCallConfig.Controller
{
    public sealed class ConfigurationChangerDataManager
    {
        #region singleton

        /// <summary>
        /// Created eagerly when the type initializes; the private constructor does nothing else.
        /// </summary>
        private static readonly ConfigurationChangerDataManager _Instance = new ConfigurationChangerDataManager();

        private ConfigurationChangerDataManager()
        {

        }

        public static ConfigurationChangerDataManager GetInstance()
        {
            return _Instance;
        }
        #endregion singleton

        #region variables and properties

        #region CurrentConfig

        private Dictionary<string, des.SearchEntity> _CrmEntitiesToSearchOn = null;

        /// <summary>
        /// Null until a caller sets it; comparing while it is null makes the foreach throw, which
        /// CompareConfig turns into a rethrow or a null result.
        /// </summary>
        public Dictionary<string, des.SearchEntity> CurrentConfig
        {
            get { return _CrmEntitiesToSearchOn; }
            set { this._CrmEntitiesToSearchOn = value; }
        }
        #endregion CurrentConfig



        #region TargetConfig

        private Dictionary<string,des.SearchEntity> _CrmEntitiesToSearchOnInDataProvider = null;

        public Dictionary<string, des.SearchEntity> TargetConfig
        {
            get { return _CrmEntitiesToSearchOnInDataProvider; }
            set { this._CrmEntitiesToSearchOnInDataProvider = value; }
        }
        #endregion TargetConfig

        #endregion variables and properties

        #region calls

        public ChangeSet CompareCurrentWithTarget()
        {
            // CurrentConfig is the removal source and TargetConfig the addition source; additions
            // are not filtered by IsSearchTarget.
            return this.CompareConfig(this.CurrentConfig, this.TargetConfig);
        }

        public ChangeSet CompareCurrentWithTarget(bool isForDefaultEntites)
        {
            return this.CompareConfig(this.CurrentConfig, this.TargetConfig, isForDefaultEntites);
        }


        public ChangeSet CompareConfig(Dictionary<string, des.SearchEntity> newEntitiesToSearchOn, Dictionary<string, des.SearchEntity> oldEntitiesToSearchOn)
        {
            // Passes false, so every missing entity or attribute from the second map becomes an
            // addition.
            return this.CompareConfig(newEntitiesToSearchOn, oldEntitiesToSearchOn, false);
        }

        [pec.MethodName("CompareConfig")]
        public ChangeSet CompareConfig(Dictionary<string, des.SearchEntity> newEntitiesToSearchOn, Dictionary<string, des.SearchEntity> oldEntitiesToSearchOn, bool isForDefaultEntites)
        {


            // A member debugger is started only when debugging is active, and every later log call
            // checks both the global flag and this local.
            pec.IDebugger _Debugger = null;
            if (pec.Debugger.DebuggingIsActive)
            {
                _Debugger = pec.Debugger.UserDebugger.StartMemberDebugging("CompareConfig");
            }

            string returnLogString = string.Empty;
            ChangeSet changes = null;

            try
            {
                ChangeSet returnData = new ChangeSet();

                #region check for removals

                // Example: first {account:[name,phone]}, second {account:[name]} gives
                // entitiesToRemove {account:[phone]}; a key present only in the first map is
                // removed with its full attribute list.
                foreach (var oldMapping in newEntitiesToSearchOn)
                {
                    if (oldEntitiesToSearchOn.ContainsKey(oldMapping.Key) == false)
                    {
                        // whole entity must be removed
                        if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                        {
                            _Debugger.Information("entity missing: " + oldMapping.Key + " => full entity will be removed!");
                        }
                        returnData.entitiesToRemove.Add(oldMapping.Key, oldMapping.Value.SearchAttributes);
                    }
                    else
                    {
                        List<string> attributeToBeRemoved = new List<string>();
                        des.SearchEntity newMapping = oldEntitiesToSearchOn[oldMapping.Key];
                        // check each column
                        foreach (string item in oldMapping.Value.SearchAttributes)
                        {
                            // Checked per list item, so a name listed twice in the first map and
                            // missing from the second is recorded twice.
                            if (newMapping.SearchAttributes.Contains(item) == false)
                            {
                                // this column must be removed
                                if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                                {
                                    _Debugger.Information("entity missing: " + oldMapping.Key + " => column will be removed: " + item);
                                }
                                attributeToBeRemoved.Add(item);
                            }
                        }
                        // Only entities with at least one missing attribute get an entry, so an
                        // unchanged entity does not appear; each key comes from a dictionary, so
                        // the Add cannot hit a duplicate.
                        if (attributeToBeRemoved.Count > 0)
                        {
                            returnData.entitiesToRemove.Add(oldMapping.Key, attributeToBeRemoved);
                        }
                    }
                }
                #endregion check for removals

                #region check for additions

                // Mirror of the removal pass. Example: first {account:[name]}, second
                // {account:[name,email], contact:[fullname]} gives entitiesToAdd {account:[email],
                // contact:[fullname]}.
                foreach (var newMapping in oldEntitiesToSearchOn)
                {
                    if (newEntitiesToSearchOn.ContainsKey(newMapping.Key) == false)
                    {
                        // whole entity must be added
                        if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                        {
                            _Debugger.Information("entity missing: " + newMapping.Key + " => full entity will be added!");
                        }
                        // With isForDefaultEntites, a new entity is added only when its
                        // IsSearchTarget is true; the removal pass is never filtered this way.
                        if (isForDefaultEntites)
                        {
                            if (newMapping.Value.IsSearchTarget)
                            {
                                returnData.entitiesToAdd.Add(newMapping.Key, newMapping.Value.SearchAttributes);
                            }
                        }
                        else
                        {
                            returnData.entitiesToAdd.Add(newMapping.Key, newMapping.Value.SearchAttributes);
                        }
                    }
                    else
                    {
                        // Despite its name, this list collects the attributes to add for an entity
                        // present in both maps.
                        List<string> attributeToBeRemoved = new List<string>();
                        des.SearchEntity oldMapping = newEntitiesToSearchOn[newMapping.Key];
                        // check each column
                        foreach (string item in newMapping.Value.SearchAttributes)
                        {
                            if (oldMapping.SearchAttributes.Contains(item) == false)
                            {
                                // this column must be added
                                if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                                {
                                    _Debugger.Information("entity missing: " + newMapping.Key + " => column will be added: " + item);
                                }
                                attributeToBeRemoved.Add(item);
                            }
                        }
                        if (attributeToBeRemoved.Count > 0)
                        {
                            if (isForDefaultEntites)
                            {
                                // For entities in both maps, the IsSearchTarget flag checked is
                                // the one on the second map's entry.
                                if (newMapping.Value.IsSearchTarget)
                                {
                                    returnData.entitiesToAdd.Add(newMapping.Key, attributeToBeRemoved);
                                }
                            }
                            else
                            {
                                returnData.entitiesToAdd.Add(newMapping.Key, attributeToBeRemoved);
                            }
                        }
                    }
                }

                #endregion check for additions

                // Assigned before logging, so the catch block can tell whether a result had
                // already been built.
                changes = returnData;

                if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                {
                    if (changes != null)
                    {
                        returnLogString = "return data:\n" + changes.ToString();
                    }
                    else
                    {
                        returnLogString = "no(!) return data";
                    }
                }

                // The finally block still runs and closes member debugging with the log string
                // prepared here.
                return changes;
            }
            catch (sysm.Exception exp)
            {
                if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                {
                    _Debugger.Error(exp);
                    sysm.Exception inner = exp.InnerException;
                    while (inner != null)
                    {
                        _Debugger.InnerError(inner);
                        inner = inner.InnerException;
                    }
                    _Debugger.LastException = exp;
                }

                // The global ThrowOnException setting decides between rethrowing and returning
                // null.
                if (cdp.PerfectCoding.Debugger.ThrowOnException)
                {
                    throw exp;
                }
                else
                {
                    if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                    {
                        if (changes != null)
                        {
                            returnLogString = "return data(maybe(!) not cmplete because of exception)";
                        }
                        else
                        {
                            returnLogString = "no(!) return data";
                        }
                    }
                }
                // With rethrowing off, callers must handle a null ChangeSet after any failure.
                return null;
            }
            finally
            {
                // Runs on success, on the null return and on rethrow, so member debugging is
                // always closed when it was started.
                if (cdp.PerfectCoding.Debugger.DebuggingIsActive && _Debugger != null)
                {
                    _Debugger.StopMemberDebugging(returnLogString);
                }
            }
        }


        [Serializable]
        public sealed class ChangeSet
        {
            /// <summary>
            /// Both maps start empty, so comparing two identical configurations returns an empty
            /// ChangeSet rather than null; keys are entity names and values are attribute names.
            /// </summary>
            public Dictionary<string, List<string>> entitiesToRemove = new Dictionary<string, List<string>>();
            public Dictionary<string, List<string>> entitiesToAdd = new Dictionary<string, List<string>>();
        }
        #endregion calls
    }
}

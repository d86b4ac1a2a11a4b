/*
 * Holds settings for one plugin worker: a tick-based id, a search-field map, a retry count, and
 * optional dial-out strings read from the worker's plugin manager. The worker given to the
 * constructor is needed before OptionalDialOutStrings is read.
 */
using ALVORIA.CrmDataProvider.Helper;
using ALVORIA.CrmDataProvider.PluginBase;
using ALVORIA.CrmDataProvider.Titan.Settings;
using System;
using System.Collections.Generic;

namespace ALVORIA.Plugins
{
    public class PluginDataTI
    {

        #region Helper variables

        private DefaultWorker<PluginDataTI> WP;


        /// <summary>
        /// The usual "id" of the worker
        /// </summary>
        public string startingtick = DateTime.Now.Ticks.ToString().PadLeft(20).Replace(' ', '0');
        #region searchfields

        /// <summary>
        /// Liste aller in diesem Plugin abrufbaren Suchfelder.
        /// </summary>
        public Dictionary<string, List<string>> searchFields = new Dictionary<string, List<string>>();


        #endregion

        #region workspace

        /// <summary>
        /// The numeber of retries, when an error occours
        /// </summary>
        public int RetryOnErrorCounter = 3;

        private IEnumerable<string> _optionalDialOutStrings;

        #endregion
        #endregion


        public PluginDataTI(DefaultWorker<PluginDataTI> inWP)
        {
            WP = inWP;
        }


        public IEnumerable<string> OptionalDialOutStrings
        {
            get
            {
                // The list is cached only once the setting was found; while it is missing, each
                // read queries the plugin manager again.
                if (_optionalDialOutStrings == null)
                {
                    // Splits on ';' and drops empty pieces, so "a;;b;" yields "a" and "b".
                    string[] strs = WP.PluginManager[nameof(OptionalDialOutStrings)]?.Split(new char[] { ';' },
                        StringSplitOptions.RemoveEmptyEntries);

                    if (strs != null)
                    {
                        _optionalDialOutStrings = new List<string>(strs);
                    }
                }

                // Callers never get null; a missing setting gives a fresh empty list.
                return _optionalDialOutStrings ?? new List<string>();
            }
        }
    }
}

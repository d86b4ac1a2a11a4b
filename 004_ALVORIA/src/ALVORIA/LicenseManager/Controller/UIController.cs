/*
 * Holds UI state for the license manager as one shared instance. It holds a CRM connection that
 * stays null until a caller assigns it, and a default debugger that is built on first read and
 * then reused.
 */
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.Licensing;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Titan.Settings;

namespace ALVORIA.LicenseManager.Controller
{
    public class UIController
    {
        // Controller singleton
        static readonly UIController instance = new UIController();
        private ALVORIA.CrmDataProvider.PerfectCoding.IDebugger _defaultDebugger;
        private ALVORIA.CrmDataProvider.ManagedConnection mcConnection;
        /// <summary>
        /// The explicit static constructor stops the type from being marked beforefieldinit, so the
        /// instance is created when the class is first used.
        /// </summary>
        static UIController() { }

        public static UIController Instance
        {
            get
            {
                return instance;
            }
        }

        public UserDebug Debugger
        {
            get
            {
                return ALVORIA.CrmDataProvider.PerfectCoding.Debugger.UserDebugger;
            }
        }
        public IDebugger DefaultDebugger
        {
            get
            {
                if (_defaultDebugger == null)
                {
                    _defaultDebugger = Debugger.StartMemberDebugging("");
                }
                return _defaultDebugger;
            }
        }
        public ALVORIA.CrmDataProvider.ManagedConnection CrmConnection
        {
            get
            {
                return mcConnection;
            }
            set
            {
                mcConnection = value;
            }
        }
    }
}

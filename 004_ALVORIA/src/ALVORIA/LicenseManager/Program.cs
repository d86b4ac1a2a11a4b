/*
 * Runs the license manager's main window, with logging around it. Debugging is switched on first
 * and given a log file named by the current day. The window is then run with the command-line
 * arguments. Any failure is logged together with its inner exceptions and may be rethrown, and the
 * debugging scope is closed at the end.
 */
using System;
using ALVORIA.CrmDataProvider.PerfectCoding;
using System.Windows.Forms;
using ALVORIA.LicenseManager.Controller;
using ALVORIA.LicenseManager.Forms;

namespace ALVORIA.LicenseManager
{
    /// <summary>
    ///     Application Entry Class
    /// </summary>
    public class Program
    {
        [STAThread]
        [MethodName("Main")]
        private static void Main(string[] args)
        {            
            Debugger.DebuggingIsActive = true;            
            // Using only the date gives one log file name per calendar day.
            Debugger.UserDebugger.DebugFileName = "ErrorMessage_" + DateTime.Now.Date.ToString("ddMMMyyyy") + ".txt";                  
                                            
            IDebugger _debugger = null;
            
            if (Debugger.DebuggingIsActive)
            {
                // Stays null when debugging is off, so every later use checks it first.
                _debugger = UIController.Instance.Debugger.StartMemberDebugging("Program");
            }

            try
            {                                
                // Both calls must run before the first window is created on the next line.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                              
                // Blocks until the main form closes.
                Application.Run(new FrmLicenseManager(args));
                if (Debugger.DebuggingIsActive && _debugger != null)
                {
                    _debugger.Information("Program Closed Successfully");
                }
            }
            catch (Exception exp)
            {
                if (Debugger.DebuggingIsActive && _debugger != null)
                {
                    _debugger.Error(exp);

                    var innerError = exp.InnerException;

                    // Logs each inner exception, outermost first, down to the end of the chain.
                    while (innerError != null)
                    {
                        _debugger.InnerError(innerError);

                        innerError = innerError.InnerException;
                    }
                }
                _debugger.LastException = exp;
                // When this is set, the exception leaves Main instead of ending quietly.
                if (Debugger.ThrowOnException)
                    throw exp;
                if (Debugger.DebuggingIsActive && _debugger != null)
                {
                    _debugger.Information("Cancelled at user's request");
                }
            }
            finally
            {
                if (Debugger.DebuggingIsActive && _debugger != null)
                {
                    // Runs after a normal close or a failure, closing the scope opened above.
                    _debugger.StopMemberDebugging();
                }
            }
        }
    }
}

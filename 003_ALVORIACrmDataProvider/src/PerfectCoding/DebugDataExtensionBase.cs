/*
 * Holds per-request debug data: a log file counter, a StringBuilder that collects debug text, and
 * a Guid made once per instance.
 */
using System;
using System.Text;

namespace ALVORIA.CrmDataProvider.PerfectCoding
{
	/// <summary>
	/// Base implementation of IDebugDataExtensionBase
	/// </summary>
	/// <remarks></remarks>
	public class DebugDataExtensionBase:IDebugDataExtensionBase
	{
		public int logfilecounter=0;
		public int LogFileCounter
		{
			get{return logfilecounter;}
			set{logfilecounter=value;}
		}

		public StringBuilder debugmessage = new StringBuilder();
		public StringBuilder DebugMessage
		{
			get{return debugmessage;}
		}

		/// <summary>
		/// Debugger.PluginDebuggerNoSandbox caches its debugger under Identity plus this Guid, so
		/// each instance gets its own entry.
		/// </summary>
		public Guid localRequestID=Guid.NewGuid();
		public Guid LocalRequestID
		{
			get{return localRequestID;}
		}

	}
}

/*
 * Base exception that carries a numeric ErrorCode taken from eSPException. Its constructors set
 * General, and derived classes then overwrite that code through the protected setter.
 * ThrowSpecialized reads the static PreferSharepointExceptions flag to choose between building the
 * subtype T and throwing a plain Exception.
 */
using System;
using System.Web;

namespace NORVIRA
{
	public class SPException : Exception
	{
		/// <summary>
		/// A static flag shared by the whole process, with no locking. It defaults to false, so
		/// until something sets it, ThrowSpecialized never creates T.
		/// </summary>
		public static bool PreferSharepointExceptions;


		public SPException(string message)
			: base(message)
		{
			ErrorCode = (int)eSPException.General;
		}

		public SPException(string message, Exception innerException) :
				base(message, innerException)
		{
			ErrorCode = (int)eSPException.General;
		}

		public static void ThrowSpecialized<T>(string inMsg, Exception ex)
		{
			if (PreferSharepointExceptions)
			{
				Type t = typeof(T);
				// T needs a public (string, Exception) constructor, or Activator throws
				// MissingMethodException before the intended exception is thrown.
				throw (Exception)Activator.CreateInstance(t, new object[] { inMsg, ex });
			}
			else
			{
				throw new Exception(inMsg, ex);
			}
		}

		public static void ThrowSpecialized<T>(Exception ex)
		{
			if (PreferSharepointExceptions)
			{
				Type t = typeof(T);
				// Builds the new exception from ex's Message and InnerException, so ex itself does
				// not become the inner exception.
				throw (Exception)Activator.CreateInstance(t, new object[] { ex.Message, ex.InnerException });
			}
			else
			{
				throw ex;
			}
		}

		public enum eSPException
		{
			General = 0,
			Authentication = 1000,
			FolderGeneration = 1001,
			Upload414 = 1002,
			FileCheckedOut = 1003,
			DeleteFile = 1004,
			ChangeOwner = 1005,
			Checkin = 1006,
			ServerContextMismatch = 1007,
			FileIsLocked = 1008
		}


		private int _ErrorCode;
		public int ErrorCode
		{
			get { return _ErrorCode; }
			// The protected setter is what lets each subclass replace the General code that the
			// base constructors assign.
			protected set { _ErrorCode = value; }
		}

	}
}

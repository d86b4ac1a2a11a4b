/*
 * SPException subtype whose two constructors both overwrite the base General code with DeleteFile.
 * Its (string, Exception) constructor makes it usable with ThrowSpecialized.
 */
using ALVORIA.CrmDataProvider.Exceptions;
using System;
using System.Web;

namespace NORVIRA
{
	public class SPDeleteFileException : SPException
	{

		public SPDeleteFileException(string message)
			: base(message)
		{
			this.ErrorCode = (int)eSPException.DeleteFile;
		}

		public SPDeleteFileException(string message, Exception innerException) :
				base(message, innerException)
		{
			this.ErrorCode = (int)eSPException.DeleteFile;
		}
	}
}

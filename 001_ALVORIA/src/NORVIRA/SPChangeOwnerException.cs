/*
 * SPException subtype whose two constructors both overwrite the base General code with
 * ChangeOwner. Its (string, Exception) constructor makes it usable as T in ThrowSpecialized.
 */
using ALVORIA.CrmDataProvider.Exceptions;
using System;
using System.Web;

namespace NORVIRA
{
	public class SPChangeOwnerException : SPException
	{

		public SPChangeOwnerException(string message)
			: base(message)
		{
			this.ErrorCode = (int)eSPException.ChangeOwner;
		}

		public SPChangeOwnerException(string message, Exception innerException) :
				base(message, innerException)
		{
			this.ErrorCode = (int)eSPException.ChangeOwner;
		}
	}
}

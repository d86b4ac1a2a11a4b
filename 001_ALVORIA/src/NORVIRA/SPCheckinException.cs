/*
 * SPException subtype whose two constructors both overwrite the base General code with Checkin, so
 * ErrorCode reports that value.
 */
using ALVORIA.CrmDataProvider.Exceptions;
using System;
using System.Web;

namespace NORVIRA
{
	public class SPCheckinException : SPException
	{

		public SPCheckinException(string message)
			: base(message)
		{
			this.ErrorCode = (int)eSPException.Checkin;
		}

		public SPCheckinException(string message, Exception innerException) :
				base(message, innerException)
		{
			this.ErrorCode = (int)eSPException.Checkin;
		}
	}
}

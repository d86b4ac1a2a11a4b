/*
 * SPException subtype whose two constructors both replace the base General code with Upload414, so
 * ErrorCode reports that value.
 */
using ALVORIA.CrmDataProvider.Exceptions;
using System;
using System.Web;

namespace NORVIRA
{
	public class SP414Exception : SPException
	{

		public SP414Exception(string message)
			: base(message)
		{
			this.ErrorCode = (int)eSPException.Upload414;
		}

		public SP414Exception(string message, Exception innerException) :
				base(message, innerException)
		{
			this.ErrorCode = (int)eSPException.Upload414;
		}
	}
}

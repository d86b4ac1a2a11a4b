/*
 * SPException subtype whose two constructors both overwrite the base General code with
 * FolderGeneration. Its (string, Exception) constructor makes it usable with ThrowSpecialized.
 */
using ALVORIA.CrmDataProvider.Exceptions;
using System;
using System.Web;

namespace NORVIRA
{
	public class SPCreateFolderException : SPException
	{

		public SPCreateFolderException(string message)
			: base(message)
		{
			this.ErrorCode = (int)eSPException.FolderGeneration;
		}

		public SPCreateFolderException(string message, Exception innerException) :
				base(message, innerException)
		{
			this.ErrorCode = (int)eSPException.FolderGeneration;
		}

	}
}

/*
 * JSONMsgException subtype that sets _pattern from a ResourceLookup entry in both constructors. It
 * also carries FileName and User, which are marked as data members and stay null until assigned.
 */
using ALVORIA.CrmDataProvider.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Web;
using ALVORIA.CrmDataProvider;

namespace NORVIRA
{
	public class SPJSONFileLockedException : JSONMsgException
	{

		public SPJSONFileLockedException(string message)
			: base(message)
		{
			// Both constructors assign the same lookup, so any change to the pattern must be made
			// in both places.
			_pattern = ResourceLookup.ars(-1283053788);
		}

		public SPJSONFileLockedException(string message, Exception innerException) :
				base(message, innerException)
		{
			_pattern = ResourceLookup.ars(-1283053788);
		}

		private string _FileName = null;
		/// <summary>
		/// [DataMember] marks this property for data-contract serialization. It stays null until
		/// assigned.
		/// </summary>
		[DataMember]
		public string FileName
		{
			get { return _FileName; }
			set { _FileName = value; }
		}

		private string _User = null;
		[DataMember]
		public string User
		{
			get { return _User; }
			set { _User = value; }
		}
	}
}

/*
 * Holds three output values. The server name is stored as given and decoded on every read through
 * SharePointConnection.ALVORIAUrlKeyValueDecode, while the other two values pass through
 * unchanged.
 */
using System.Web;

namespace NORVIRA
{
	public class SPInitDataExchange
	{
		private string _outServerNameWithSites;
		private string _outRelativeUrl;
		private string _outFilename;

		public string outServerNameWithSites
		{
			// Decoding happens on each read, so a value that is set and then read back can differ
			// from the value that was stored.
			get { return SharePointConnection.ALVORIAUrlKeyValueDecode(_outServerNameWithSites); }
			set { _outServerNameWithSites = value; }
		}

		public string outRelativeUrl
		{
			get { return _outRelativeUrl; }
			set { _outRelativeUrl = value; }
		}

		public string outFilename
		{
			get { return _outFilename; }
			set { _outFilename = value; }
		}
	}
}

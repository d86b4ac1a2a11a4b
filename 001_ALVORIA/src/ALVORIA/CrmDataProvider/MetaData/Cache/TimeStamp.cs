namespace ALVORIA.CrmDataProvider.MetaData.Cache
{
	/// <summary>
	/// A metadata version stamp as the server hands it out in ServerVersionStamp
	/// ("number!version"), kept by the metadata cache on disk and sent back as ClientVersionStamp.
	/// Two stamps are equal when their text is equal.
	/// </summary>
	public class TimeStamp
	{
		private readonly string stamp;

		public TimeStamp(string inStamp)
		{
			this.stamp = inStamp;
		}

		/// <summary>The stamp used while the CRM is offline; it names no server version.</summary>
		public static TimeStamp Offline()
		{
			return new TimeStamp("eOffline");
		}

		public static bool IsEmpty(TimeStamp inTimeStamp)
		{
			return ((object)inTimeStamp == null) || string.IsNullOrEmpty(inTimeStamp.stamp);
		}

		public string ToStampString()
		{
			return this.stamp;
		}

		/// <summary>The running number before the '!', or 0 when there is none.</summary>
		public long GetNumber()
		{
			long number;
			string text = this.stamp ?? string.Empty;
			int split = text.IndexOf('!');
			return long.TryParse(split < 0 ? text : text.Substring(0, split), out number) ? number : 0;
		}

		/// <summary>The part after the '!', or null when the stamp has none.</summary>
		public string GetVersionPart()
		{
			int split = (this.stamp ?? string.Empty).IndexOf('!');
			return split < 0 ? null : this.stamp.Substring(split + 1);
		}

		public static bool operator ==(TimeStamp a, TimeStamp b)
		{
			return string.Equals(IsEmpty(a) ? null : a.stamp, IsEmpty(b) ? null : b.stamp);
		}

		public static bool operator !=(TimeStamp a, TimeStamp b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as TimeStamp);
		}

		public override int GetHashCode()
		{
			return (this.stamp ?? string.Empty).GetHashCode();
		}
	}
}

namespace ALVORIA.CrmDataProvider.NetworkIO
{
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// The networks of one prefix length: an address matches when its bits under the mask equal a
	/// stored network address.
	/// </summary>
	public class SubnetFilter
	{
		private readonly uint mask;
		private readonly HashSet<uint> networks = new HashSet<uint>();

		public SubnetFilter(uint inMask)
		{
			mask = inMask;
		}

		public void AddMasked(uint ip)
		{
			networks.Add(ip & mask);
		}

		public bool ContainsMasked(uint ip)
		{
			return networks.Contains(ip & mask);
		}

		public void Clear()
		{
			networks.Clear();
		}

		/// <summary>
		/// The stored network addresses in dotted form, one a line.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			foreach (uint n in networks)
				builder.Append(n >> 24).Append('.').Append((n >> 16) & 0xFF).Append('.').Append((n >> 8) & 0xFF).Append('.').Append(n & 0xFF).AppendLine();
			return builder.ToString();
		}
	}
}

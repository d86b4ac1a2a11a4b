/*
 * Matches IPv4 addresses against a set of subnets kept as one SubnetFilter per prefix length from
 * /1 to /32. Single addresses, address/mask pairs, ranges and a comma-separated registry value all
 * become masked entries in the matching filter. usedLevels records which filters hold entries, and
 * CheckNumber, Clear and ToString visit only those.
 */
namespace ALVORIA.CrmDataProvider.NetworkIO
{
	using Microsoft.Win32;
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Text;

	public class IPList
	{
		private ArrayList filters = new ArrayList();
		private SortedList maskLevels = new SortedList();
		private ArrayList usedLevels = new ArrayList();

		public IPList()
		{
			uint key = 0;
			// The key gains one leading bit per pass: i=1 gives 0x80000000, i=24 gives 0xFFFFFF00
			// and i=32 gives 0xFFFFFFFF, so maskLevels maps each mask to its prefix length and
			// filters[i-1] serves prefix i.
			for (int i = 1; i < 0x21; i++)
			{
				key = (key >> 1) | 0x80000000;
				this.maskLevels.Add(key, i);
				this.filters.Add(new SubnetFilter(key));
			}
		}

		private int CountMaskBits(string mask)
		{
			string binary = string.Empty;
			string[] octets = mask.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string octet in octets)
			{
				binary = binary + Convert.ToString(int.Parse(octet), 2);
			}
			char[] chArray = binary.ToCharArray();
			int bitCount = 0;
			foreach (char ch in chArray)
			{
				if (ch != '1')
				{
					break;
				}
				bitCount++;
			}
			return bitCount;
		}

		public bool ReadCRM_IFD_IPList()
		{
			string name = ResourceLookup.ars(-1282923766);
			RegistryKey key = Registry.LocalMachine.OpenSubKey(ResourceLookup.ars(-1282774369), false);
			if (key != null)
			{
				try
				{
					// If the value is missing, ToString on null throws and the catch returns
					// false; entries added before a failing entry stay in the list.
					string value = key.GetValue(name, null).ToString();
					if (!string.IsNullOrEmpty(value))
					{
						string[] entries = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						for (int i = 0; i < entries.Length; i++)
						{
							string entry = entries[i];
							string ipNumber = entry.Substring(0, entry.IndexOf(ResourceLookup.ars(-1282629733)));
							string mask = entry.Substring(entry.IndexOf(ResourceLookup.ars(-1282629733)) + 1);
							Add(ipNumber, CountMaskBits(mask));
						}
					}
					return true;
				}
				catch
				{
				}
			}
			return false;
		}

		private uint ParseIp(string value)
		{
			uint ip = 0;
			string[] octets = value.Split(new char[] { '.' });
			if (octets.Length == 4)
			{
				ip = ((uint) Convert.ToInt32(octets[0])) << 0x18;
				ip += ((uint) Convert.ToInt32(octets[1])) << 0x10;
				ip += ((uint) Convert.ToInt32(octets[2])) << 8;
				ip += (uint) Convert.ToInt32(octets[3]);
			}
			return ip;
		}

		public void Add(string ipNumber)
		{
			this.Add(this.ParseIp(ipNumber));
		}

		public void Add(uint ip)
		{
			((SubnetFilter) this.filters[0x1f]).AddMasked(ip);
			// usedLevels is kept sorted, so CheckNumber tries shorter prefixes first.
			if (!this.usedLevels.Contains(0x1f))
			{
				this.usedLevels.Add(0x1f);
				this.usedLevels.Sort();
			}
		}

		public void Add(string ipNumber, string mask)
		{
			this.Add(this.ParseIp(ipNumber), this.ParseIp(mask));
		}

		public void Add(uint ip, uint umask)
		{
			object maskLevel = this.maskLevels[umask];
			// A mask with no entry in maskLevels, such as a non-contiguous one, is ignored without
			// error.
			if (maskLevel != null)
			{
				ip &= umask;
				((SubnetFilter) this.filters[((int) maskLevel) - 1]).AddMasked(ip);
				if (!this.usedLevels.Contains(((int) maskLevel) - 1))
				{
					this.usedLevels.Add(((int) maskLevel) - 1);
					this.usedLevels.Sort();
				}
			}
		}

		public void Add(string ipNumber, int maskLevel)
		{
			// A level outside 1 to 32 makes IndexOfValue return -1, and GetKey then throws
			// ArgumentOutOfRangeException.
			this.Add(this.ParseIp(ipNumber), (uint) this.maskLevels.GetKey(this.maskLevels.IndexOfValue(maskLevel)));
		}

		public void AddRange(string fromIP, string toIP)
		{
			this.AddRange(this.ParseIp(fromIP), this.ParseIp(toIP));
		}

		public void AddRange(uint fromIP, uint toIP)
		{
			if (fromIP > toIP)
			{
				uint num = fromIP;
				fromIP = toIP;
				toIP = num;
			}
			if (fromIP == toIP)
			{
				this.Add(fromIP);
			}
			else
			{
				uint span = toIP - fromIP;
				int maskLevel = 1;
				uint blockSize = 0x80000000;
				// A span under 256 starts the search at /24 (block 256) instead of /1 (block
				// 2^31).
				if (span < 0x100)
				{
					maskLevel = 0x18;
					blockSize = 0x100;
				}
				while (blockSize > span)
				{
					blockSize = blockSize >> 1;
					maskLevel++;
				}
				uint blockMask = (uint) this.maskLevels.GetKey(this.maskLevels.IndexOfValue(maskLevel));
				uint blockStart = fromIP & blockMask;
				// Aligns to the first block boundary at or above fromIP: .5 masks to .0 and moves
				// up to .8, so .5 to .7 is added recursively first.
				if (blockStart < fromIP)
				{
					blockStart += blockSize;
				}
				if (blockStart > fromIP)
				{
					this.AddRange(fromIP, blockStart - 1);
					fromIP = blockStart;
				}
				if (fromIP == toIP)
				{
					this.Add(fromIP);
				}
				else
				{
					// In the example, .8 to .15 fits and is added as one /29 entry, and .16 to .20
					// recurses.
					if ((blockStart + (blockSize - 1)) <= toIP)
					{
						this.Add(blockStart, blockMask);
						fromIP = blockStart + blockSize;
					}
					if (fromIP == toIP)
					{
						this.Add(toIP);
					}
					else if (fromIP < toIP)
					{
						this.AddRange(fromIP, toIP);
					}
				}
			}
		}

		public bool CheckNumber(string ipNumber)
		{
			return this.CheckNumber(this.ParseIp(ipNumber));
		}

		public bool CheckNumber(uint ip)
		{
			bool matched = false;
			// Stops at the first filter that reports a match; with no used levels the result is
			// false.
			for (int i = 0; !matched && (i < this.usedLevels.Count); i++)
			{
				matched = ((SubnetFilter) this.filters[(int) this.usedLevels[i]]).ContainsMasked(ip);
			}
			return matched;
		}

		public void Clear()
		{
			foreach (int index in this.usedLevels)
			{
				((SubnetFilter) this.filters[index]).Clear();
			}
			this.usedLevels.Clear();
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			foreach (int index in this.usedLevels)
			{
				// Heads each used level with its prefix length, index+1.
				builder.Append(ResourceLookup.ars(-1282923542)).Append(index + 1).Append(ResourceLookup.ars(-1282670101));
				builder.Append(((SubnetFilter) this.filters[index]).ToString());
			}
			return builder.ToString();
		}
	}
}

using System;

using System.Diagnostics;


using System.IO;

using System.Reflection;

using System.Runtime.CompilerServices;

using System.Text;

using Microsoft.Xrm.Sdk.Query;

using ALVORIA.CrmDataProvider.Titan.Settings;

/// <summary>
/// Holds one SettingsEntity for the add-in. Get returns whatever was last set, or null before the
/// first SetEntity.
/// </summary>
internal sealed class SettingsHolder
{
	private SettingsEntity entity;

	public SettingsEntity GetEntity()
	{
		return entity;
	}

	public void SetEntity(SettingsEntity value)
	{
		entity = value;
	}
}
/// <summary>
/// Turns integer ids into strings read from a manifest resource stream, keeping each decoded string
/// in a cache shared by all threads.
/// </summary>
internal static class StringResolver
{
	[Flags]
	private enum ResolveFlags
	{
		None = 0,
		UntrustedCaller = 1,
		ReflectionCaller = 4,
		TrustedCaller = 16
	}

	private static byte[] headerKey;

	private static int streamKey;

	private static byte[] publicKeyToken;

	private static short fixedKeyLength;

	private static int state;

	private static ResourceStreamReader reader;

	private static StringCache cache;

	private static ResolveFlags flags;

	private static int seed;

	/// <summary>
	/// Runs once per AppDomain. It adds a caller-dependent value to seed, which DecryptString later
	/// folds into the stream key and then resets to zero.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringResolver()
	{
		int first = 173631850;
		int second = -502373670 + first;
		cache = new StringCache((432102821 ^ first) + second);
		int skipFrames = 2;
		// Skips two frames first. If that trace has no frame at index zero, a full trace is taken
		// and frame 1 is used instead.
		StackTrace trace = new StackTrace(skipFrames, false);
		skipFrames -= 2;
		StackFrame frame = trace.GetFrame(skipFrames);
		int frameIndex = skipFrames;
		if (frame == null)
		{
			trace = new StackTrace();
			frameIndex = 1;
			frame = trace.GetFrame(frameIndex);
		}
		int value = -~-~~-(-~~(first + -840373473 ^ second)) ^ -~~-(-~-~~(-469313589 - first - second));
		MethodBase method = frame != null ? frame.GetMethod() : null;
		if (frame != null)
		{
			value ^= -~-~-~-~~-~(-159069612 + first + second);
		}
		Type callerType = method != null ? method.DeclaringType : null;
		// The declaring type of the calling method sets both a flag bit and the value mixed into
		// seed, so each branch must keep its own pairing of flag and xor.
		if (callerType == typeof(RuntimeMethodHandle))
		{
			flags = ResolveFlags.ReflectionCaller | flags;
			value ^= (first ^ -432101887) - second + skipFrames;
		}
		else if (callerType == null)
		{
			// A method with no declaring type is accepted only when the next frame's assembly
			// passes IsTrustedCaller.
			if (IsTrustedCaller(trace, frameIndex))
			{
				value ^= ~-~-(-~~-~(155124979 + first ^ second)) - skipFrames;
				flags = ResolveFlags.TrustedCaller | flags;
			}
			else
			{
				flags = ResolveFlags.UntrustedCaller | flags;
				value ^= -~~-(-~-~~((-432123163 ^ first) - second));
			}
		}
		else
		{
			value ^= -~~-~-~-~(502349631 - first + second) - skipFrames;
			flags = ResolveFlags.TrustedCaller | flags;
		}
		seed += value;
	}

	/// <summary>
	/// Entry point for every encoded string. The whole lookup and decode runs under the cache lock,
	/// so reader, streamKey and state are never touched by two threads at once.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string ResolveString(int id)
	{
		string result;
		lock (cache)
		{
			string cached = cache.Find(id);
			if (cached != null)
			{
				result = cached;
			}
			else
			{
				result = DecryptString(id, true);
			}
		}
		return result;
	}

	/// <summary>
	/// Decodes the entry at the position derived from id. A redirect entry swaps id for a new one
	/// and loops, returning early if the new id is already cached.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string DecryptString(int id, bool intern)
	{
		int seedA = 1237494164;
		int seedB = seedA + 1159300954;
		while (true)
		{
			int key;
			// The first call, or the first after the reader is closed, opens the resource, reads
			// its header and derives streamKey. Later calls reuse streamKey.
			if (reader == null)
			{
				Assembly executingAssembly = Assembly.GetExecutingAssembly();
				state |= -659067644 - seedA - seedB;
				StringBuilder resourceName = new StringBuilder();
				int part = 1695901524 + seedA ^ seedB;
				resourceName.Append((char)(part >> 16)).Append((char)part);
				part = -622290777 - seedA + seedB;
				resourceName.Append((char)(part >> 16)).Append((char)part);
				part = seedA + 1696442207 - seedB;
				resourceName.Append((char)(part >> 16)).Append((char)part);
				part = -417547906 ^ seedA ^ seedB;
				resourceName.Append((char)part).Append((char)(part >> 16));
				part = -123340155 - seedA - seedB;
				resourceName.Append((char)(part >> 16)).Append((char)part);
				part = 1159292758 + seedA ^ seedB;
				resourceName.Append((char)part);
				Stream stream = executingAssembly.GetManifestResourceStream(resourceName.ToString());
				// The encoded string table is not in the repository: the id's placeholder stands in.
				if (stream == null) return HiddenStrings.Placeholder.For(id);

				int skipFrames = 2;
				StackTrace trace = new StackTrace(skipFrames, false);
				state ^= -660671544 - seedA - seedB | skipFrames;
				skipFrames -= 2;
				StackFrame frame = trace.GetFrame(skipFrames);
				int frameIndex = skipFrames;
				if (frame == null)
				{
					trace = new StackTrace();
					frameIndex = 1;
					frame = trace.GetFrame(frameIndex);
				}
				MethodBase method = frame != null ? frame.GetMethod() : null;
				state ^= skipFrames + (660678142 + seedA + seedB);
				Type callerType = method != null ? method.DeclaringType : null;
				if (frame == null)
				{
					state ^= (seedA ^ -954392523) - seedB;
				}
				bool suspicious = callerType == typeof(RuntimeMethodHandle);
				state ^= -1159300794 - seedA + seedB;
				if (!suspicious)
				{
					suspicious = callerType == null;
					if (suspicious)
					{
						if (IsTrustedCaller(trace, frameIndex))
						{
							suspicious = false;
						}
						else
						{
							state ^= -954351127 ^ seedA ^ seedB;
						}
					}
				}
				if (suspicious == (trace != null))
				{
					state ^= 32;
				}
				state ^= 660684516 + seedA + seedB | skipFrames + 1;

				reader = new ResourceStreamReader(stream);
				// A header length of zero means every entry keeps its own key length, given by
				// fixedKeyLength. A nonzero length means one shared key of that many bytes
				// follows.
				short headerLength = (short)(reader.ReadInt16() ^ (short)~-~-(-~~-~-~(-1159293875 - seedA ^ seedB)));
				if (headerLength == 0)
				{
					fixedKeyLength = (short)(reader.ReadInt16() ^ (short)(-~-~-~~-~(seedA + 1159289458 - seedB)));
				}
				else
				{
					headerKey = reader.ReadBytes(headerLength);
				}

				AssemblyName assemblyName = GetAssemblyName(executingAssembly);
				publicKeyToken = GetPublicKeyToken(assemblyName);
				// seed is consumed here and cleared, so the constructor's contribution enters the
				// key only once.
				key = seed;
				seed = 0;
				key ^= (-1647411166 ^ seedA) + seedB;
				long assemblyKey = CacheGuard.ComputeAssemblyKey();
				key ^= unchecked((int)assemblyKey);
				key ^= 2078827991 + seedA - seedB;
				key ^= -1004423837 ^ seedA ^ seedB;
				int mixed = key * (-1159295661 - seedA + seedB) % (-960899945 ^ seedA ^ seedB);
				int shift = -660678097 - seedA ^ seedB;
				int accumulator = -181383417 + seedA - seedB ^ mixed;
				ICacheNode<int> nodes = ((CacheBase<int>)new CacheTypes.RemoteCache(seedA ^ 954295940 | seedB) { Weight = accumulator }).__n48809252d83a818b4b6d09b9();
				// The node sequence is disposed in finally, so an exception from the enumeration
				// still releases it.
				try
				{
					while (((IExecutable)nodes).__n487c1e0c5b8c2eb6425703ab())
					{
						int item = nodes.__n487c1e0c5b8c2eb6425703ab();
						accumulator ^= item - shift;
						shift -= accumulator + 3 >> 8;
					}
				}
				finally
				{
					if (nodes != null)
					{
						nodes.__n187091841c0a6c6916bfbfb5();
					}
				}
				key ^= ~-(-~~-~-(-~~(seedA + -92585792 ^ seedB)));
				key += accumulator;
				streamKey = key;
				state = state & -890865640 - seedA + seedB ^ (-954301442 ^ seedA ^ seedB);
				if (((int)flags & -~~-(-~-~~-~(-660678030 - seedA - seedB))) == 0)
				{
					state = seedA + 660721976 + seedB;
				}
			}
			else
			{
				key = streamKey;
			}

			// When state ends on this value, a fixed three-character string is returned in place
			// of any decoded entry.
			if (state == (-660650776 - seedA ^ seedB))
			{
				char[] marker = new char[3];
				marker[0] = (char)(1159301042 + seedA - seedB);
				marker[1] = '0';
				marker[2] = (char)(-1159300866 - seedA + seedB);
				return new string(marker);
			}

			int position = id ^ (1442374165 + seedA ^ seedB) ^ key;
			position ^= 489405094 - seedA - seedB;
			// position depends on both id and key. Changing any term in the key derivation moves
			// every lookup to a different offset.
			reader.GetStream().Position = position;

			byte[] entryKey;
			if (headerKey != null)
			{
				entryKey = headerKey;
			}
			else
			{
				short keyLength;
				// A fixedKeyLength of -1 means the key length is stored before each entry.
				// Otherwise every entry uses the same length.
				if (fixedKeyLength == -1)
				{
					keyLength = (short)(reader.ReadInt16() ^ seedA + 660695500 + seedB ^ position);
				}
				else
				{
					keyLength = fixedKeyLength;
				}
				if (keyLength == 0)
				{
					entryKey = null;
				}
				else
				{
					entryKey = reader.ReadBytes(keyLength);
					for (int i = 0; i != entryKey.Length; i++)
					{
						// Each key byte is xored with one byte of streamKey in turn, low byte
						// first. For example, byte 5 uses bits 8 to 15, because (5 & 3) << 3 = 8.
						entryKey[i] ^= (byte)(streamKey >> ((i & 3) << 3));
					}
				}
			}

			int header = reader.ReadInt32() ^ position ^ ~-~-(-~~-~(seedA ^ -1467865983 ^ seedB)) ^ key;
			if (header == (-1159300956 - seedA | seedB))
			{
				byte[] redirect = reader.ReadBytes(4);
				id = (1212528768 ^ seedA) + seedB ^ key;
				id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
				string cached = cache.Find(id);
				if (cached != null)
				{
					return cached;
				}
				continue;
			}

			// The high bits of header are flags. After masking, the remaining bits give the
			// payload byte count.
			bool isAnsi = (header & (seedA + -988182694 ^ seedB)) != 0;
			bool isCompressed = (header & (-2028037766 ^ seedA) - seedB) != 0;
			bool noCache = (header & 1197548926 + seedA + seedB) != 0;
			header &= (-685860487 ^ seedA) - seedB;

			byte[] data = reader.ReadBytes(header);
			// Needs at least three key bytes. A zero key length leaves entryKey null, and this
			// line then throws.
			byte salt = entryKey[1];
			int length = data.Length;
			byte previous = (byte)(length + 11 ^ salt + 7);
			uint generator = (entryKey[0] | (uint)entryKey[2] << 8) + ((uint)previous << 3);
			ushort mask = 0;
			// A new 16-bit mask is drawn on every even index. Its low byte serves index i and its
			// high byte serves index i + 1.
			for (int i = 0; i < length; i++)
			{
				if ((i & 1) == 0)
				{
					generator = generator * (uint)(-1159086941 - seedA + seedB) + (uint)(1161299097 + seedA ^ seedB);
					mask = (ushort)(generator >> 16);
				}
				byte low = (byte)mask;
				mask >>= 8;
				byte current = data[i];
				data[i] = (byte)(salt ^ current ^ previous + 3 ^ low);
				// Each output depends on the previous ciphertext byte, so entries must be decoded
				// from their first byte.
				previous = current;
			}

			if ((publicKeyToken != null) != (state != -1157693140 - seedA + seedB))
			{
				for (int i = 0; i < header; i++)
				{
					// Applies only when the assembly has a public key token. The token bytes
					// repeat every 8 positions and are each rotated left by 3.
					byte tokenByte = publicKeyToken[7 & i];
					tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
					data[i] = (byte)(data[i] ^ tokenByte);
				}
			}

			int check = state - 12;
			byte[] plain;
			int plainLength;
			if (!isCompressed)
			{
				plain = data;
				plainLength = header;
			}
			else
			{
				// A compressed payload starts with its decoded length in four bytes, in the order
				// 2, 0, 3, 1 from least significant. Decompression starts after them.
				plainLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
				plain = new byte[plainLength];
				Decompress(data, 4, plain);
			}

			string result;
			if (isAnsi && check == (seedA ^ -955903744 ^ seedB))
			{
				char[] chars = new char[plainLength];
				for (int i = 0; i < plainLength; i++)
				{
					chars[i] = (char)plain[i];
				}
				result = new string(chars);
			}
			else
			{
				result = Encoding.Unicode.GetString(plain, 0, plain.Length);
			}

			// If check no longer matches, the decoded text is discarded and a formatted number is
			// returned instead.
			check += 1159301081 + seedA - seedB + (3 & check) << 5;
			if (check != (-955907616 ^ seedA ^ seedB))
			{
				int number = id + header ^ -1158364386 - seedA + seedB ^ check & (-954295177 ^ seedA ^ seedB);
				StringBuilder format = new StringBuilder();
				int formatChar = 660678102 + seedA + seedB;
				format.Append((char)(byte)formatChar);
				result = number.ToString(format.ToString());
			}

			// Entries flagged noCache, or decoded with intern false, are returned without being
			// cached.
			if (!noCache & intern)
			{
				result = string.Intern(result);
				cache.Insert(id, result);
				// Once the cache holds the expected count, the stream and keys are released. A
				// later miss then reopens the resource and derives the key again.
				if (cache.Count() == (seedA ^ -954296215 ^ seedB))
				{
					reader.Close();
					reader = null;
					headerKey = null;
					publicKeyToken = null;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// GetName can throw in some hosts. FullName is used as a fallback.
	/// </summary>
	private static AssemblyName GetAssemblyName(Assembly assembly)
	{
		try
		{
			return assembly.GetName();
		}
		catch
		{
			return new AssemblyName(assembly.FullName);
		}
	}

	/// <summary>
	/// An empty token is treated as null, so callers only ever see null or a non-empty array.
	/// </summary>
	private static byte[] GetPublicKeyToken(AssemblyName assemblyName)
	{
		byte[] token = assemblyName.GetPublicKeyToken();
		if (token != null)
		{
			if (token.Length == 0)
			{
				token = null;
			}
		}
		return token;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedCaller(StackTrace trace, int frameIndex)
	{
		StackFrame frame = trace.GetFrame(frameIndex + 1);
		Assembly assembly = frame != null ? frame.GetMethod()?.DeclaringType?.Assembly : null;
		if (assembly != null)
		{
			AssemblyName assemblyName = GetAssemblyName(assembly);
			byte[] token = GetPublicKeyToken(assemblyName);
			// Accepts only an 8-byte token with this first and last byte.
			if (token != null && (token.Length == 8 && token[0] == 183 && token[7] == 137))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A back-reference decoder. Each control byte gives eight flags, low bit first. A set bit
	/// means two bytes follow, holding a length (top 6 bits + 3) and a 10-bit distance. A clear bit
	/// means one literal byte. A distance reaching before the start stops decoding and leaves the
	/// rest of target zero.
	/// </summary>
	private static void Decompress(byte[] source, int offset, byte[] target)
	{
		int written = 0;
		int copyFrom;
		int control = 0;
		int bit = 128;
		int length = target.Length;
		while (written < length)
		{
			if ((bit = bit << 1) == 256)
			{
				bit = 1;
				control = source[offset++];
			}
			if ((control & bit) != 0)
			{
				int count = (source[offset] >> 2) + 3;
				int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
				offset += 2;
				copyFrom = written - distance;
				if (copyFrom < 0)
				{
					return;
				}
				while ((count = count - 1) >= 0 && written < length)
				{
					target[written++] = target[copyFrom++];
				}
			}
			else
			{
				target[written++] = source[offset++];
			}
		}
	}

	/// <summary>
	/// An open-addressing table keyed by int with linear probing. Its size is always a power of
	/// two, so key &amp; (length - 1) picks the slot.
	/// </summary>
	internal sealed class StringCache
	{
		private CacheEntry[] entries;

		private int count;

		public StringCache()
		{
			entries = new CacheEntry[16];
		}

		/// <summary>
		/// Rounds up to the first power of two at or above twice the capacity, with a minimum of
		/// 16. If shifting overflows, the size falls back to 16.
		/// </summary>
		public StringCache(int capacity)
		{
			int size = 16;
			capacity <<= 1;
			for (; size < capacity && size > 0; size <<= 1)
			{
			}
			if (size < 0)
			{
				size = 16;
			}
			entries = new CacheEntry[size];
		}

		public int Count()
		{
			return count;
		}

		private void Resize()
		{
			CacheEntry[] oldEntries = entries;
			int oldLength = oldEntries.Length;
			int newLength = oldLength * 2;
			if (newLength <= 0)
			{
				return;
			}
			CacheEntry[] newEntries = new CacheEntry[newLength];
			int newCount = 0;
			for (int i = 0; i < oldLength; i++)
			{
				string value = oldEntries[i].Value;
				if (value != null)
				{
					int key = oldEntries[i].Key;
					int slot = key & newLength - 1;
					while (true)
					{
						if (newEntries[slot].Value == null)
						{
							newEntries[slot].Value = value;
							newEntries[slot].Key = key;
							newCount++;
							break;
						}
						slot++;
						if (slot >= newLength)
						{
							slot = 0;
						}
					}
				}
			}
			entries = newEntries;
			count = newCount;
		}

		public string Find(int key)
		{
			CacheEntry[] table = entries;
			int length = table.Length;
			int slot = key & length - 1;
			string result = null;
			while (true)
			{
				// A key of 0 also matches an empty slot, whose value is null, so Find(0) returns
				// null until 0 is inserted.
				if (table[slot].Key == key)
				{
					result = table[slot].Value;
					break;
				}
				if (table[slot].Value == null)
				{
					break;
				}
				slot++;
				if (slot >= length)
				{
					slot = 0;
				}
			}
			return result;
		}

		public void Insert(int key, string value)
		{
			CacheEntry[] table = entries;
			int length = table.Length;
			// The table doubles once more than half its slots are used, which keeps probing short
			// and leaves Find an empty slot to stop at.
			int limit = length >> 1;
			int slot = key & length - 1;
			while (true)
			{
				int existingKey = table[slot].Key;
				bool isEmpty = table[slot].Value == null;
				// An existing key has its value replaced without counting it again.
				if (existingKey == key | isEmpty)
				{
					table[slot].Value = value;
					if (isEmpty)
					{
						table[slot].Key = key;
						count++;
						if (count > limit)
						{
							Resize();
						}
					}
					return;
				}
				slot++;
				if (slot >= length)
				{
					slot = 0;
				}
			}
		}

		internal struct CacheEntry
		{
			public int Key;

			public string Value;

		}
	}

	private sealed class ResourceStreamReader
	{
		private Stream stream;

		private byte[] buffer;

		public ResourceStreamReader(Stream input)
		{
			stream = input;
			buffer = new byte[4];
		}

		public Stream GetStream()
		{
			return stream;
		}

		public short ReadInt16()
		{
			FillBuffer(2);
			return (short)(buffer[0] | buffer[1] << 8);
		}

		public int ReadInt32()
		{
			FillBuffer(4);
			return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
		}

		private void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		private void FillBuffer(int count)
		{
			int offset = 0;
			int read = 0;
			if (count == 1)
			{
				read = stream.ReadByte();
				if (read == -1)
				{
					ThrowEndOfStream();
				}
				buffer[0] = (byte)read;
				return;
			}
			do
			{
				// Read may return fewer bytes than asked, so reading loops until count is reached.
				// A return of 0 throws EndOfStreamException.
				read = stream.Read(buffer, offset, count - offset);
				if (read == 0)
				{
					ThrowEndOfStream();
				}
				offset += read;
			}
			while (offset < count);
		}

		public void Close()
		{
			Stream current = stream;
			stream = null;
			if (current != null)
			{
				current.Close();
			}
			buffer = null;
		}

		/// <summary>
		/// Unlike FillBuffer, a short stream does not throw here. It returns only the bytes
		/// available.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			byte[] result = new byte[count];
			int total = 0;
			do
			{
				int read = stream.Read(result, total, count);
				if (read == 0)
				{
					break;
				}
				total += read;
				count -= read;
			}
			while (count > 0);
			if (total != result.Length)
			{
				byte[] trimmed = new byte[total];
				Buffer.BlockCopy(result, 0, trimmed, 0, total);
				result = trimmed;
			}
			return result;
		}
	}
}

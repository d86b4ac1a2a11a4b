/*
 * Derives a 64-bit identity from this assembly's public key token and name and from metadata
 * tokens of its own nested types. It caches the result as an XTEA-encrypted pair of ints. The
 * first ComputeIdentity call hashes those bytes under a lock and stores the result through
 * XteaState.Encrypt. Later calls decrypt it, and a decrypted zero means nothing has been stored
 * yet. ComputeIdentity, Decrypt and Encrypt each check that the calling assembly, and the method
 * three stack frames up, belong to this assembly. The nested providers and MixFunctions combine
 * metadata tokens into the header value that is mixed into the hash.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Reflection.Emit;
using System.Security.Policy;
using System.Resources;

internal static class LicenseIdentity
{
	/// <summary>
	/// The constructor encrypts zero, so Decrypt yields 0 until ComputeIdentity stores a computed
	/// value.
	/// </summary>
	private static LicenseIdentity.XteaState identityState = new LicenseIdentity.XteaState();

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static long ComputeIdentity()
	{
		// Returns 0 unless the direct caller's assembly is this one and the stack check passes.
		// Zero is also the marker for "not yet computed".
		if (Assembly.GetCallingAssembly() != typeof(LicenseIdentity).Assembly || !IsTrustedCaller()) return 0;
		object state = identityState;
		// The lock makes concurrent first calls compute and store the value only once.
		lock (state)
		{
			long identity;
			if ((identity = identityState.Decrypt()) == 0)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				List<byte> bytes;
				bytes = new List<byte>();
				AssemblyName assemblyName;
				try
				{
					assemblyName = assembly.GetName();
				}
				catch
				{
					assemblyName = new AssemblyName(assembly.FullName);
				}

				byte[] token = assemblyName.GetPublicKeyToken();
				// An empty token is treated like a missing one, so an unsigned assembly
				// contributes only its name.
				if (token != null && token.Length == 0) token = null;
				if (token != null) bytes.AddRange(token);
				bytes.AddRange(Encoding.Unicode.GetBytes(assemblyName.Name));
				int typeToken = GetMetadataToken(typeof(LicenseIdentity));
				int header = HeaderProvider.ComputeHeader();
				// The bytes of the type token and the header are interleaved in a fixed order, and
				// changing that order changes every identity.
				bytes.Add((byte) (typeToken >> 8));
				bytes.Add((byte) (header >> 8));
				bytes.Add((byte) typeToken);
				bytes.Add((byte) (header >> 24));
				bytes.Add((byte) (typeToken >> 24));
				bytes.Add((byte) (header >> 16));
				bytes.Add((byte) (typeToken >> 16));
				bytes.Add((byte) header);
				int count = bytes.Count;
				ulong hash=0uL;
				// Each byte is added and then mixed with shift-add and shift-xor steps, and is
				// zeroed in the list afterwards. Three more steps after the loop finish the hash.
				for (int index = 0; index != count; index++)
				{
					hash += bytes[index];
					hash += hash << 20;
					hash ^= hash >> 12;
					bytes[index] = 0;
				}

				hash += hash << 6;
				hash ^= hash >> 22;
				hash += hash << 30;
				identity = (long)hash;
				identity ^= -5297064738882905705L;
				identityState.Encrypt(identity);
			}

			return identity;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsTrustedCaller()
	{
		if (!IsCallerInAssembly()) return false;
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsCallerInAssembly()
	{
		// Frame 0 is this method, frame 1 is IsTrustedCaller and frame 2 is the method that called
		// it, so frame 3 is that method's caller. NoInlining on these methods keeps the frame
		// count stable.
		StackTrace stackTrace = new StackTrace();
		StackFrame stackFrame = stackTrace.GetFrame(3);
		MethodBase methodName = stackFrame == null ? null : stackFrame.GetMethod();
		Type declaringType = methodName == null ? null : methodName.DeclaringType;
		// The check fails when the method in that frame is declared on RuntimeMethodHandle or has
		// no declaring type.
		if (declaringType == typeof(RuntimeMethodHandle))
		{
			return false;
		}

		if (declaringType == null)
		{
			return false;
		}

		if (declaringType.Assembly != typeof(LicenseIdentity).Assembly)
		{
			return false;
		}

		return true;
	}

	private static int GetMetadataToken(Type type)
	{
		Type targetType = type;
		int metadataToken = targetType.MetadataToken;
		return metadataToken;
	}

	private sealed class SeedProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeSeed()
		{
			// Uses only metadata tokens and mixes, so it ends the call chain that the header,
			// checksum, offset, flag and salt computations build on.
			return LicenseIdentity.MixFunctions.MixC(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.SeedProvider)), LicenseIdentity.MixFunctions.MixA(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.HeaderProvider)), LicenseIdentity.MixFunctions.MixB(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.SaltProvider)), LicenseIdentity.MixFunctions.MixC(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.FlagProvider)), LicenseIdentity.MixFunctions.MixA(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.OffsetProvider)), LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.ChecksumProvider)))))));
		}
	}

	/// <summary>
	/// Holds one 64-bit value as two encrypted 32-bit halves, using 32 rounds of XTEA with a fixed
	/// key. Decrypt exactly undoes Encrypt.
	/// </summary>
	private sealed class XteaState
	{
		private int lowWord;
		private int highWord;
		internal XteaState()
		{
			Encrypt(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal long Decrypt()
		{
			if (Assembly.GetCallingAssembly() != typeof(XteaState).Assembly)
			{
				// When the caller check fails, a fixed nonzero value is returned instead of the
				// stored one.
				return 2918384L;
			}

			if (!IsTrustedCaller())
			{
				return 2918384L;
			}

			int[] key = new int[4];
			key[3] = 0x44444444;
			key[1] = 0x22222222;
			key[2] = 0x33333333;
			key[0] = 0x11111111;
			int low = lowWord;
			int high = highWord;
			int sum;
			int index;
			int round;
			ulong result;
			int delta = unchecked((int) 0x9E3779B9);
			// Decryption starts the running sum at 32 times the delta, modulo 2^32, which is where
			// encryption ends. It then steps the sum down each round.
			sum = unchecked((int) 0xC6EF3720);
			for (round = 0; round != 32; round++)
			{
				// The rounds run in reverse of Encrypt: high is undone first using the key word
				// picked by sum >> 11, then sum decreases, then low is undone.
				high -= (((low << 4) ^ (low >> 5)) + low) ^ (sum + key[(sum >> 11) & 3]);
				sum -= delta;
				low -= (((high << 4) ^ (high >> 5)) + high) ^ (sum + key[sum & 3]);
			}

			for (index = 0; index != 4; index++)
			{
				key[index] = 0;
			}

			// high becomes the upper 32 bits. The uint cast keeps low's sign bit from filling
			// those upper bits.
			result = (ulong) high << 32;
			result |= unchecked((uint) low);
			return (long) result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Encrypt(long value)
		{
			if (Assembly.GetCallingAssembly() != typeof(XteaState).Assembly)
			{
				return;
			}

			if (!IsTrustedCaller())
			{
				return;
			}

			int[] key = new int[4];
			key[1] = 0x22222222;
			key[0] = 0x11111111;
			key[2] = 0x33333333;
			key[3] = 0x44444444;
			int low;
			int high;
			int sum;
			int index;
			int round;
			int delta = unchecked((int) 0x9E3779B9);
			// Splits the value into its low and high 32-bit halves, the inverse of how Decrypt
			// recombines them.
			low = (int) value;
			high = (int) (value >> 32);
			sum = 0;
			for (round = 0; round != 32; round++)
			{
				low += (((high << 4) ^ (high >> 5)) + high) ^ (sum + key[sum & 3]);
				sum += delta;
				high += (((low << 4) ^ (low >> 5)) + low) ^ (sum + key[(sum >> 11) & 3]);
			}

			for (index = 0; index != 4; index++)
			{
				key[index] = 0;
			}

			lowWord = low;
			highWord = high;
		}
	}

	private sealed class SaltProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeSalt()
		{
			return LicenseIdentity.MixFunctions.MixA(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.FlagProvider)), LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.SeedProvider)) ^ LicenseIdentity.MixFunctions.MixB(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.SaltProvider)), LicenseIdentity.MixFunctions.MixC(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.ChecksumProvider)), LicenseIdentity.SeedProvider.ComputeSeed())));
		}
	}

	private sealed class HeaderProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeHeader()
		{
			// Through ChecksumProvider, this depends on OffsetProvider, FlagProvider, SaltProvider
			// and SeedProvider, so the header changes if any of those types' metadata tokens
			// change.
			return LicenseIdentity.MixFunctions.MixC(LicenseIdentity.MixFunctions.MixB(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.SaltProvider)), LicenseIdentity.MixFunctions.MixC(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.HeaderProvider)), LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.OffsetProvider)))), LicenseIdentity.ChecksumProvider.ComputeChecksum());
		}
	}

	private static class MixFunctions
	{
		internal static int MixA(int left, int right)
		{
			int result = left ^ (right - 1278113461);
			return result;
		}

		internal static int MixB(int left, int right)
		{
			int shifted = left - (-2078478984);
			int result = shifted ^ (right + (-1195822475));
			return result;
		}

		internal static int MixC(int left, int right)
		{
			int shifted = right - 1275317918;
			int result = left ^ (shifted ^ (left - right));
			return result;
		}
	}

	private sealed class FlagProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeFlags()
		{
			return LicenseIdentity.MixFunctions.MixC(LicenseIdentity.MixFunctions.MixA(LicenseIdentity.SaltProvider.ComputeSalt() ^ 527758446, LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.SeedProvider))), LicenseIdentity.MixFunctions.MixB(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.HeaderProvider)) ^ LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.ChecksumProvider)), -1991158413));
		}
	}

	private sealed class OffsetProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeOffset()
		{
			return LicenseIdentity.MixFunctions.MixB(LicenseIdentity.MixFunctions.MixB(LicenseIdentity.FlagProvider.ComputeFlags(), LicenseIdentity.MixFunctions.MixA(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.OffsetProvider)), LicenseIdentity.SaltProvider.ComputeSalt())), LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.ChecksumProvider)));
		}
	}

	private sealed class ChecksumProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeChecksum()
		{
			return LicenseIdentity.MixFunctions.MixA(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.ChecksumProvider)), LicenseIdentity.MixFunctions.MixC(LicenseIdentity.MixFunctions.MixB(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.OffsetProvider)), LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.HeaderProvider))), LicenseIdentity.MixFunctions.MixC(LicenseIdentity.GetMetadataToken(typeof(LicenseIdentity.FlagProvider)) ^ -433871495, LicenseIdentity.OffsetProvider.ComputeOffset())));
		}
	}
}

/*
 * Helpers for token work: Unix time conversion, a BodyWriter for a WS-Trust RequestSecurityToken,
 * URL-safe base64, and HMAC-SHA256 or certificate RSA-SHA256 signing. AssemblyIntegrityGuard
 * derives a 64-bit value from this assembly's name, its public key token and the metadata tokens
 * of its nested types. It computes the value once under a lock and keeps it enciphered in a shared
 * XteaCipher. Its methods return fixed placeholder results unless the caller belongs to this
 * assembly, which is checked by GetCallingAssembly and again by inspecting a stack frame.
 */
using System;
using System.Globalization;
using System.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Xml;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using System.IdentityModel;
using System.ServiceModel;
using System.Collections.Concurrent;

internal static class UnixTimeConverter
{
    public static long ToUnixSeconds(DateTime current)
    {
        DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // The epoch has Kind Unspecified and subtraction ignores Kind, so the result counts
        // seconds in whatever clock current uses. The cast truncates fractions toward zero, e.g.
        // 1.9 seconds becomes 1.
        TimeSpan span = (current - dt1970);
        return (long)span.TotalSeconds;
    }
    public static DateTime FromUnixSeconds(long tks)
    {
        DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // Inverse of ToUnixSeconds, with the result marked as UTC. AddSeconds throws if the result
        // falls outside DateTime's range.
        return DateTime.SpecifyKind(dt1970.AddSeconds(tks), DateTimeKind.Utc);
    }
    public static string FormatTimestamp(DateTime date)
    {
        // Ten zero-padded characters: two-digit year, month, day, 24-hour hour and minute. Seconds
        // are dropped.
        return date.ToString("yyMMddHHmm", CultureInfo.InvariantCulture);
    }

}

/// <summary>
/// Message body that serializes a RequestSecurityToken through the given WSTrustRequestSerializer
/// at the time the message is written. base(false) declares the body as not buffered.
/// </summary>
internal sealed class RequestSecurityTokenBodyWriter : BodyWriter
{
    WSTrustRequestSerializer RequestSerializer;
    RequestSecurityToken Body;
    public RequestSecurityTokenBodyWriter(WSTrustRequestSerializer serializer, RequestSecurityToken token) : base(false)
    {
        if (serializer == null)
        {
            throw new ArgumentNullException("serializer");
        }
        RequestSerializer = serializer;
        Body = token;
    }

    protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
    {
        // A new serialization context is created on every write.
        RequestSerializer.WriteXml(Body, writer, new WSTrustSerializationContext());
    }
}
/// <summary>
/// Converts between bytes or strings and the URL-safe base64 form, which uses '-' and '_' and omits
/// '=' padding.
/// </summary>
internal static class Base64UrlCodec
{
    private static readonly Encoding encoding = Encoding.UTF8;

    private static readonly string base64EqualsPadding = String.Format(CultureInfo.InvariantCulture, "{0}", '=');

    public static string EncodeString(string arg)
    {
        if (arg == null)
        {
            throw new ArgumentNullException("arg");
        }

        // The text is encoded as UTF-8 before base64 encoding.
        return EncodeBytes(encoding.GetBytes(arg));
    }

    public static byte[] DecodeString(string arg)
    {
        string s = arg;

        s = s.Replace('-', '+');
        s = s.Replace('_', '/');

        // An unpadded length mod 4 is 0, 2 or 3. A remainder of 2 needs two '=' and 3 needs one,
        // e.g. "QQ" becomes "QQ==". A remainder of 1 cannot come from any byte count and is
        // rejected.
        switch (s.Length % 4)
        {
            case 2: s += base64EqualsPadding + base64EqualsPadding; goto case 0;
            case 3: s += "="; goto case 0;
            case 0:
                return Convert.FromBase64String(s);
            default:
                throw new ArgumentException("Illegal base64url string.", "arg");
        }
    }

    internal static string EncodeBytes(byte[] arg)
    {
        if (arg == null)
        {
            throw new ArgumentNullException("arg");
        }

        // Splitting at '=' keeps only the part before the padding, e.g. byte 0x41 encodes to
        // "QQ==" and leaves "QQ". Then '+' and '/' are swapped for '-' and '_'.
        return Convert.ToBase64String(arg).Split('=')[0].Replace('+', '-').Replace('/', '_');
    }
}
internal static class TokenSigner
{
    public static byte[] ComputeHmac(string body, byte[] key)
    {
        // Keyed HMAC-SHA256 over the UTF-8 bytes of body. The HMAC object is disposed after this
        // one use.
        using (HMAC hmac = HMAC.Create("HMACSHA256"))
        {
            hmac.Key = key;
            return hmac.ComputeHash(Encoding.UTF8.GetBytes(body));
        }

    }
    public static byte[] SignWithCertificate(string body, X509Certificate2 cert)
    {
        // Gets the certificate's private key for RSA-SHA256. The 'as' cast yields null if the
        // algorithm is not an RSACryptoServiceProvider.
        RSACryptoServiceProvider certProviderRSA = new X509AsymmetricSecurityKey(cert).GetAsymmetricAlgorithm("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", true) as RSACryptoServiceProvider;
        RSACryptoServiceProvider tempRSA = null;
        try
        {
            // May return a new provider opened on the same key container, or the original provider
            // unchanged.
            tempRSA = CryptProviderRSA(certProviderRSA);

            using (var hash = new SHA256Cng())
            {
                return tempRSA.SignData(Encoding.UTF8.GetBytes(body), hash);

            }
        } finally
        {
            // Only a provider created by CryptProviderRSA is disposed; the one taken from the
            // certificate is left alone. The object casts force a reference comparison.
            if (tempRSA != null && (Object)certProviderRSA != (Object)tempRSA)
            {
                tempRSA.Dispose();
            }
        }
    }
    private static RSACryptoServiceProvider CryptProviderRSA(RSACryptoServiceProvider providerRSA)
    {
        // A software key held by a provider of type 1 or 12 is reopened with provider type 24,
        // using the same container, key number and store. Hardware keys and other provider types
        // are returned as they are.
        if (providerRSA.CspKeyContainerInfo.ProviderType == 1 || providerRSA.CspKeyContainerInfo.ProviderType == 12)
        {
            if (!providerRSA.CspKeyContainerInfo.HardwareDevice)
            {
                var parameters = new CspParameters()
                {
                    ProviderType = 24,
                    KeyContainerName = providerRSA.CspKeyContainerInfo.KeyContainerName,
                    KeyNumber = (int)providerRSA.CspKeyContainerInfo.KeyNumber
                };
                if (providerRSA.CspKeyContainerInfo.MachineKeyStore)
                {
                    parameters.Flags = CspProviderFlags.UseMachineKeyStore;
                }
                // The |= keeps UseMachineKeyStore when it was set. UseExistingKey makes
                // construction fail instead of creating a new key if the container holds none.
                parameters.Flags |= CspProviderFlags.UseExistingKey;
                return new RSACryptoServiceProvider(parameters);
            }
        }
        return providerRSA;
    }
}

internal static class AssemblyIntegrityGuard
{
    /// <summary>
    /// Holds the cached value and also serves as the lock object. Its constructor stores an
    /// enciphered 0, and LoadState returning 0 is read as "not yet computed".
    /// </summary>
    private static XteaCipher secureKey = new XteaCipher();

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long ComputeIntegrityToken()
    {
        // Checks both the immediate calling assembly and, through IsTrustedCaller, the frame of
        // whoever called this method. If either check fails, the method returns 0 without touching
        // the cache.
        if (Assembly.GetCallingAssembly() != typeof(AssemblyIntegrityGuard).Assembly ||
            !IsTrustedCaller())
        {
            return 0;
        }

        // The lock makes the load, compute and store sequence run once even when calls are
        // concurrent.
        lock (secureKey)
        {
            long t = secureKey.LoadState();
            if (t == 0)
            {

                Assembly i = Assembly.GetExecutingAssembly();
                List<byte> s = new List<byte>();

                AssemblyName assm = null;
                // If GetName throws, the assembly name is parsed from FullName instead.
                try
                {
                    assm = i.GetName();
                }
                catch
                {
                    assm = new AssemblyName(i.FullName);
                }

                var publicKeyToken = assm.GetPublicKeyToken();
                // An empty token is treated like a missing one, so neither case adds any bytes.
                if (publicKeyToken != null && publicKeyToken.Length == 0)
                {
                    publicKeyToken = null;
                }

                if (publicKeyToken != null)
                {
                    s.AddRange(publicKeyToken);
                }
                // The name bytes are UTF-16 little-endian.
                s.AddRange(Encoding.Unicode.GetBytes(assm.Name));

                // A1 is this type's metadata token and A2 is mixed from nested types' tokens.
                // Their bytes are interleaved as: A1 bits 8-15, A2 8-15, A1 0-7, A2 24-31, A1
                // 24-31, A2 16-23, A1 16-23, A2 0-7.
                int A1 = GetMetadataToken(typeof(AssemblyIntegrityGuard));
                int A2 = DeviceIdProvider.ComputeDeviceSeed();
                s.Add((byte)(A1 >> 8));
                s.Add((byte)(A2 >> 8));
                s.Add((byte)A1);
                s.Add((byte)(A2 >> 24));
                s.Add((byte)(A1 >> 24));
                s.Add((byte)(A2 >> 16));
                s.Add((byte)(A1 >> 16));
                s.Add((byte)A2);

                int N = s.Count;
                ulong f = 0;
                // Each byte is added into a 64-bit accumulator, then mixed by a shift-add and a
                // shift-xor. The buffer is zeroed as it is read.
                for (int z = 0; z != N; z++)
                {
                    f += s[z];
                    f += (f << 20);
                    f ^= (f >> 12);

                    s[z] = 0;
                }
                // Final mixing steps. ulong additions wrap modulo 2^64 in the default unchecked
                // context.
                f += (f << 6);
                f ^= (f >> 22);
                f += (f << 30);

                t = (long)f;
                t ^= -6589260888984469783L;

                // The value is stored enciphered, so the plain value exists only in locals between
                // calls.
                secureKey.SaveState(t);
            }
            return t;
        }
    }

    #region private core
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller()
    {
        if (!IsCallerInAssembly())
        {
            return false;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCallerInAssembly()
    {
        StackTrace st = new StackTrace();
        // Frame 0 is this method, 1 is IsTrustedCaller and 2 is the guarded method, so frame 3 is
        // whoever called the guarded method. NoInlining on each of these keeps that count fixed.
        StackFrame s_fl = st.GetFrame(3);
        MethodBase mb = (s_fl == null ? null : s_fl.GetMethod());

        Type d_cl = mb == null ? null : mb.DeclaringType;
        // A frame declared by RuntimeMethodHandle is refused, and so is a missing frame or method.
        if (d_cl == typeof(RuntimeMethodHandle))
        {
            return false;
        }
        if (d_cl == null)
        {
            return false;
        }

        if (d_cl.Assembly != typeof(AssemblyIntegrityGuard).Assembly)
        {
            return false;
        }
        return true;
    }
    private static int GetMetadataToken(Type type)
    {
        return type.MetadataToken;
    }
    #endregion

    /// <summary>
    /// Keeps one 64-bit value as two enciphered 32-bit halves, using 32-round XTEA with the key
    /// parts below. SaveState and LoadState undo each other. Both use the arithmetic right shift of
    /// int the same way.
    /// </summary>
    private sealed class XteaCipher
    {
        private const int KeyPart0 = 0x00000000;
        private const int KeyPart1 = 0x00000000;
        private const int KeyPart2 = 0x00000000;
        private const int KeyPart3 = 0x00000000;

        /// <summary>
        /// _t1Protect holds the enciphered low half and _t2Protect the high half.
        /// </summary>
        int _t1Protect;
        int _t2Protect;

        internal XteaCipher()
        {
            SaveState(0);
        }

        /// <summary>
        /// XTEA decryption of the stored value
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal long LoadState()
        {
            if (Assembly.GetCallingAssembly() != typeof(XteaCipher).Assembly)
            {
                // Untrusted callers get a fixed nonzero value instead of the stored one.
                return 2918384L;
            }
            if (!IsTrustedCaller())
            {
                return 2918384L;
            }
            int[] key = { KeyPart0, KeyPart1, KeyPart2, KeyPart3 };
            const int DELTA = unchecked((int)0x9E3779B9U);
            const int rounds = 32;

            // Decryption starts from the sum reached after 32 encryption rounds (DELTA times 32,
            // modulo 2^32) and runs the round steps in reverse order.
            int sum = unchecked((int)0xC6EF3720U);

            int y = _t1Protect;
            int z = _t2Protect;
            for (int r = 0; r != rounds; r++)
            {
                z -= (((y << 4) ^ (y >> 5)) + y) ^ (sum + key[(sum >> 11) & 3]);
                sum -= DELTA;
                y -= (((z << 4) ^ (z >> 5)) + z) ^ (sum + key[sum & 3]);
            }

            for (int h = 0; h != 4; h++)
            {
                key[h] = 0;
            }
            // z becomes the high 32 bits. Casting y to uint stops sign extension from filling the
            // high half.
            ulong result = ((ulong)z) << 32;
            result |= (uint)y;
            return (long)result;
        }

        /// <summary>
        /// XTEA encryption of the value to store
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveState(long arg)
        {
            if (Assembly.GetCallingAssembly() != typeof(XteaCipher).Assembly)
            {
                // Untrusted callers leave the stored state unchanged.
                return;
            }
            if (!IsTrustedCaller())
            {
                return;
            }
            int[] key = { KeyPart0, KeyPart1, KeyPart2, KeyPart3 };
            const int DELTA = unchecked((int)0x9E3779B9U);
            const int Rounds = 32;
            int sum = 0;
            // The low 32 bits go to y and the high 32 bits to z, which matches the order LoadState
            // reassembles.
            int y = (int)arg;
            int z = (int)(arg >> 32);
            for (int r = 0; r != Rounds; r++)
            {
                y += (((z << 4) ^ (z >> 5)) + z) ^ (sum + key[sum & 3]);
                sum += DELTA;
                z += (((y << 4) ^ (y >> 5)) + y) ^ (sum + key[(sum >> 11) & 3]);
            }

            for (int h = 0; h != 4; h++)
            {
                key[h] = 0;
            }

            _t1Protect = y;
            _t2Protect = z;
        }
    }

    #region private methods
    /// <summary>
    /// End of the call chain: mixes six type tokens and makes no further calls.
    /// </summary>
    private sealed class SeedHashProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeed()
        { return MixFunctions.MixThird(GetMetadataToken(typeof(SeedHashProvider)), MixFunctions.MixFirst(GetMetadataToken(typeof(DeviceIdProvider)), MixFunctions.MixSecond(GetMetadataToken(typeof(SeedMixerA)), MixFunctions.MixThird(GetMetadataToken(typeof(SeedMixerB)), MixFunctions.MixFirst(GetMetadataToken(typeof(SeedMixerC)), GetMetadataToken(typeof(SeedMixerD))))))); }
    }
    private sealed class SeedMixerA
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeMixedSeed()
        { return MixFunctions.MixFirst(GetMetadataToken(typeof(SeedMixerB)), GetMetadataToken(typeof(SeedHashProvider)) ^ MixFunctions.MixSecond(GetMetadataToken(typeof(SeedMixerA)), MixFunctions.MixThird(GetMetadataToken(typeof(SeedMixerD)), SeedHashProvider.ComputeSeed()))); }
    }
    /// <summary>
    /// Despite its name, this uses only metadata tokens of nested types, reached through
    /// SeedMixerD, C, B, A and SeedHashProvider. The result is therefore fixed for a given build.
    /// </summary>
    private sealed class DeviceIdProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeDeviceSeed()
        { return MixFunctions.MixThird(MixFunctions.MixSecond(GetMetadataToken(typeof(SeedMixerA)), MixFunctions.MixThird(GetMetadataToken(typeof(DeviceIdProvider)), GetMetadataToken(typeof(SeedMixerC)))), SeedMixerD.ComputeSeedPartC()); }
    }
    /// <summary>
    /// Each mixer wraps on overflow through unchecked. MixThird also folds in z - c.
    /// </summary>
    private static class MixFunctions
    {
        internal static int MixFirst(int z, int c)
        { return z ^ unchecked(c + 2042873586); }
        internal static int MixSecond(int z, int c)
        { return unchecked((z + 961642382) ^ (c - 631554380)); }
        internal static int MixThird(int z, int c)
        { return z ^ unchecked((c - 1925465178) ^ (z - c)); }
    }

    private sealed class SeedMixerB
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedPartA()
        { return MixFunctions.MixThird(MixFunctions.MixFirst(SeedMixerA.ComputeMixedSeed() ^ 527758446, GetMetadataToken(typeof(SeedHashProvider))), MixFunctions.MixSecond(GetMetadataToken(typeof(DeviceIdProvider)) ^ GetMetadataToken(typeof(SeedMixerD)), 1728553691)); }
    }
    private sealed class SeedMixerC
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedPartB()
        { return MixFunctions.MixSecond(MixFunctions.MixSecond(SeedMixerB.ComputeSeedPartA(), MixFunctions.MixFirst(GetMetadataToken(typeof(SeedMixerC)), SeedMixerA.ComputeMixedSeed())), GetMetadataToken(typeof(SeedMixerD))); }
    }
    private sealed class SeedMixerD
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeSeedPartC()
        { return MixFunctions.MixFirst(GetMetadataToken(typeof(SeedMixerD)), MixFunctions.MixThird(MixFunctions.MixSecond(GetMetadataToken(typeof(SeedMixerC)), GetMetadataToken(typeof(DeviceIdProvider))), MixFunctions.MixThird(GetMetadataToken(typeof(SeedMixerB)) ^ 1628756229, SeedMixerC.ComputeSeedPartB()))); }
    }
    #endregion

}

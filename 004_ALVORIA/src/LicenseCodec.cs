/*
 * Encrypts and decrypts short text strings with keys built from one resource string, and turns
 * bitmaps or other objects into byte arrays. Encryption always uses TripleDES in ECB mode with
 * PKCS7 padding and returns a resolved prefix followed by Base64. Decryption runs through
 * DecryptWithFallback, which sends text starting with '#' to TripleDES and any other text to AES
 * with a key and IV derived from the password. The public Try wrappers each pick one of three key
 * variants and turn any exception into a null result. Decryption failures are recorded in the
 * static LastError field, which every caller shares.
 */
using Core.Licensing;
using Microsoft.Xrm.Sdk.Client;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

internal sealed class LicenseCodec
{
    /// <summary>
    /// Shared by all callers and threads; TryProtect and DecryptWithFallback set it, and it is
    /// never cleared here.
    /// </summary>
    public static Exception LastError = (Exception)null;

    /// <summary>
    /// Null means not yet probed; IsFipsRestricted fills it, ResetCache clears it and SetCachedFlag
    /// overrides it.
    /// </summary>
    private static bool? fipsRestricted;

    /// <summary>
    /// Placed in front of every Base64 ciphertext that EncryptTripleDes returns.
    /// </summary>
    private static string encryptedPrefix = (string)StringResolver.ResolveString(1977218250);

    /// <summary>
    /// Decodes Base64 and reads the bytes as ASCII, so invalid Base64 throws FormatException.
    /// </summary>
    public static string DecodeText(string text)
    {
        return LicenseCodec.DecodeBase64Ascii(text);
    }

    /// <summary>
    /// Null input gives null, and so does any failure, for example a key shorter than 24 UTF-8
    /// bytes, which makes the copy in EncryptTripleDes throw.
    /// </summary>
    public static string TryEncrypt(string text)
    {
        try
        {
            return text == null ? (string)null : LicenseCodec.EncryptTripleDes(text, Encoding.UTF8.GetBytes(LicenseCodec.GetDefaultKey()));
        }
        catch (Exception ex)
        {
            return (string)null;
        }
    }

    /// <summary>
    /// Same as TryEncrypt but keyed with GetDefaultKeyWithSuffix.
    /// </summary>
    public static string TryEncryptAlternate(string text)
    {
        try
        {
            return text == null ? (string)null : LicenseCodec.EncryptTripleDes(text, Encoding.UTF8.GetBytes(LicenseCodec.GetDefaultKeyWithSuffix()));
        }
        catch (Exception ex)
        {
            return (string)null;
        }
    }

    /// <summary>
    /// Same as TryEncrypt but keyed with GetAltKey.
    /// </summary>
    public static string TryEncryptWithDefaultKey(string text)
    {
        try
        {
            return text == null ? (string)null : LicenseCodec.EncryptTripleDes(text, Encoding.UTF8.GetBytes(LicenseCodec.GetAltKey()));
        }
        catch (Exception ex)
        {
            return (string)null;
        }
    }

    /// <summary>
    /// If the resource key cannot be read, a null key is passed on, and DecryptWithFallback then
    /// reads the default key itself.
    /// </summary>
    public static string TryDecryptFallback(string text)
    {
        try
        {
            if (text == null)
                return (string)null;
            string key = (string)null;
            try
            {
                key = LicenseCodec.GetDefaultKey();
            }
            catch (Exception ex)
            {
            }

            return LicenseCodec.DecryptWithFallback(text, key);
        }
        catch (Exception ex1)
        {
            return (string)null;
        }
    }

    /// <summary>
    /// Decrypts with the suffixed key; if that fails, DecryptWithFallback retries once with the
    /// default key.
    /// </summary>
    public static string TryDecryptAlternate(string text)
    {
        try
        {
            if (text == null)
                return (string)null;
            string key = (string)null;
            try
            {
                key = LicenseCodec.GetDefaultKeyWithSuffix();
            }
            catch (Exception ex)
            {
            }

            return LicenseCodec.DecryptWithFallback(text, key);
        }
        catch (Exception ex)
        {
            return (string)null;
        }
    }

    /// <summary>
    /// Despite the name, this decrypts with the GetAltKey key, and it stores a failure to build
    /// that key in LastError before trying anyway.
    /// </summary>
    public static string TryProtect(string text)
    {
        try
        {
            if (text == null)
                return (string)null;
            string key = (string)null;
            try
            {
                key = LicenseCodec.GetAltKey();
            }
            catch (Exception ex1)
            {
                LicenseCodec.LastError = ex1;
            }

            return LicenseCodec.DecryptWithFallback(text, key);
        }
        catch (Exception ex)
        {
            return (string)null;
        }
    }

    /// <summary>
    /// Convert an image object to a byte array
    /// </summary>
    /// <param name="imageObject"></param>
    /// <returns></returns>
    internal static byte[] ToBytes(object imageObject)
    {
        return LicenseCodec.ToByteArray(imageObject);
    }

    /// <summary>
    /// Null input throws NullReferenceException. Bitmaps are copied as raw memory, and any other
    /// object is handed to a method found by reflection.
    /// </summary>
    internal static byte[] ToByteArray(object value)
    {
        if (value == null)
            throw new NullReferenceException();
        if (value is Bitmap)
        {
            Bitmap bitmap = (Bitmap)value;
            try
            {
                return LicenseCodec.CopyLockedBits(bitmap);
            }
            catch (Exception ex)
            {
                // The fallback layout can differ from the locked copy, because it always writes 4
                // bytes per pixel whatever the pixel format.
                return LicenseCodec.CopyPixels(bitmap);
            }
        }
        else
            return LicenseCodec.InvokeConverter(value);
    }

    /// <summary>
    /// Copies the bitmap's memory in its own pixel format, including any row padding.
    /// </summary>
    private static byte[] CopyLockedBits(Bitmap bitmap)
    {
        Bitmap bitmap1 = bitmap;
        BitmapData bitmapData = null;
        try
        {
            Rectangle rect = new Rectangle(0, 0, (int)bitmap1.Width, (int)bitmap1.Height);
            bitmapData = bitmap1.LockBits(rect, ImageLockMode.ReadOnly, bitmap1.PixelFormat);
            IntPtr scan0 = bitmapData.Scan0;
            // Stride may be negative for bottom-up images, so its absolute value is used; for
            // example, 3 pixels at 24 bpp give a 9-byte row padded to a stride of 12, so 2 rows
            // copy 24 bytes.
            int length = Math.Abs(bitmapData.Stride) * (int)bitmap1.Height;
            byte[] numArray = new byte[length];
            Marshal.Copy(scan0, numArray, 0, length);
            bitmap1.UnlockBits(bitmapData);
            // Nulling the data after unlocking stops the catch block from unlocking a second time.
            bitmapData = (BitmapData)null;
            return numArray;
        }
        catch (Exception ex)
        {
            try
            {
                // Unlocks only if LockBits succeeded, then rethrows so ToByteArray can switch to
                // the pixel loop.
                if (bitmap1 != null && bitmapData != null)
                    bitmap1.UnlockBits(bitmapData);
            }
            catch
            {
            }

            throw ex;
        }
    }

    private static byte[] CopyPixels(Bitmap bitmap)
    {
        Bitmap bitmap1 = bitmap;
        // Four bytes per pixel in row-major order; for a 2x2 image that is 16 bytes, and pixel
        // (1,0) starts at index 4.
        byte[] numArray = new byte[(int)bitmap.Height * (int)bitmap.Width * 4];
        int index = 0;
        for (int j = 0; j < bitmap1.Height; ++j)
        {
            for (int i = 0; i < bitmap1.Width; ++i)
            {
                // Bytes are stored as B, G, R, A.
                numArray[index] = bitmap.GetPixel(i, j).B;
                numArray[index + 1] = bitmap.GetPixel(i, j).G;
                numArray[index + 2] = bitmap.GetPixel(i, j).R;
                numArray[index + 3] = bitmap.GetPixel(i, j).A;
                index += 4;
            }
        }

        return numArray;
    }

    private static byte[] InvokeConverter(object value)
    {
        // Looks up a public instance method named by a resource string, calls it with the single
        // argument true, and casts the result to byte[]; a missing method fails with a null
        // reference.
        return (byte[])value.GetType().GetMethod(Ressources.GetInstance().GetResourceName(), BindingFlags.Instance | BindingFlags.Public).Invoke(value, new object[1]
        {
      (object) true
        });
    }

    private static string DecodeBase64Ascii(string text)
    {
        return Encoding.ASCII.GetString(Convert.FromBase64String(text));
    }

    /// <summary>
    /// Base of all three key variants; the other two add a resolved suffix to this string.
    /// </summary>
    internal static string GetDefaultKey()
    {
        return Ressources.GetInstance().GetCrtResource();
    }

    internal static string GetDefaultKeyWithSuffix()
    {
        Ressources ressources = Ressources.GetInstance();
        return ressources.GetCrtResource() + StringResolver.ResolveString(1977218866);
    }

    /// <summary>
    /// Makes the next IsFipsRestricted call probe again.
    /// </summary>
    public static void ResetCache()
    {
        LicenseCodec.fipsRestricted = new bool?();
    }

    /// <summary>
    /// Determines whether the MD5 cryptography framework is unavailable
    /// </summary>
    /// <returns>True if MD5 is not available</returns>
    public static bool IsFipsRestricted()
    {
        // Returns the cached answer once known, so the provider is built at most once per reset.
        if (LicenseCodec.fipsRestricted.HasValue)
        {
            return fipsRestricted.Value;
        }
        try
        {
            // Any exception from building the provider, whatever its cause, counts as restricted.
            MD5 md5 = (MD5)new MD5CryptoServiceProvider();
            fipsRestricted = false;
        }
        catch
        {
            fipsRestricted = true;
        }

        return fipsRestricted.Value;
    }

    /// <summary>
    /// Sets the answer directly, so IsFipsRestricted will not probe.
    /// </summary>
    public static void SetCachedFlag(bool value)
    {
        LicenseCodec.fipsRestricted = new bool?(value);
    }

    internal static string GetAltKey()
    {
        Ressources ressources = Ressources.GetInstance();
        return ressources.GetCrtResource() + ((string)StringResolver.ResolveString(1977218852));
    }

    /// <summary>
    /// A string which starts with # will be considered encrypted by license manager.
    /// An encryption key is required.
    /// Plain TripleDES encryption used here.
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private static string EncryptTripleDes(string text, byte[] key)
    {
        byte[] inputBuffer = Encoding.UTF8.GetBytes((string)text);
        TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
        cryptoServiceProvider.Mode = CipherMode.ECB;
        cryptoServiceProvider.Padding = PaddingMode.PKCS7;
        // TripleDES has a 64-bit block, so this is 8 * 3 = 24 bytes. Only the first 24 bytes of
        // the key are used, and a shorter key makes Array.Copy throw.
        byte[] destinationArray = new byte[cryptoServiceProvider.BlockSize / 8 * 3];
        Array.Copy((Array)key, 0, (Array)destinationArray, 0, cryptoServiceProvider.BlockSize / 8 * 3);
        cryptoServiceProvider.Key = destinationArray;
        byte[] inArray = cryptoServiceProvider.CreateEncryptor().TransformFinalBlock(inputBuffer, 0, inputBuffer.Length);
        cryptoServiceProvider.Clear();
        // DecryptString only strips a leading '#', so this output decrypts there only when the
        // prefix is that single character.
        return ((string)LicenseCodec.encryptedPrefix + Convert.ToBase64String(inArray));
    }

    /// <summary>
    /// Check if data is encrypted.
    /// Encrypted data starts with #
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static bool HasHashPrefix(ref string data)
    {
        string value = data;
        // Null is replaced by a resolved string before the check, while an empty string makes the
        // index throw; DecryptWithFallback rejects empty text first.
        if (value == null)
            value = StringResolver.ResolveString(1977218862);
        return value[0] == '#';
    }

    /// <summary>
    /// Decrypt a string encrypted with encryptstring
    /// Encrypted data starts with #
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string DecryptString(string text, string key)
    {
        // Removes just the first character; text without '#' is decoded whole.
        if (HasHashPrefix(ref text))
            text = text.Substring(1);
        TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
        cryptoServiceProvider.Mode = CipherMode.ECB;
        cryptoServiceProvider.Padding = PaddingMode.PKCS7;
        // Holds the 24-byte key, which is filled from the first 24 UTF-8 bytes of the password
        // below.
        byte[] destinationArray = new byte[cryptoServiceProvider.BlockSize / 8 * 3];
        // The remaining text must be valid Base64, or FormatException is thrown before any
        // decryption.
        byte[] inputBuffer = Convert.FromBase64String((string)text);
        string password = LicenseCodec.GetDefaultKey();
        if (!string.IsNullOrEmpty(key))
            password = key;
        Array.Copy((Array)Encoding.UTF8.GetBytes(password), 0, (Array)destinationArray, 0, cryptoServiceProvider.BlockSize / 8 * 3);
        cryptoServiceProvider.Key = destinationArray;
        byte[] inArray = cryptoServiceProvider.CreateDecryptor().TransformFinalBlock(inputBuffer, 0, inputBuffer.Length);
        cryptoServiceProvider.Clear();
        return Encoding.UTF8.GetString(inArray);
    }

    /// <summary>
    /// AES counterpart of AesDecrypt: it writes the text through a CryptoStream and returns the raw
    /// ciphertext with no prefix or Base64.
    /// </summary>
    private static byte[] AesEncrypt(string plainText, byte[] key, byte[] iv)
    {
        // An empty string is rejected as well as null.
        if (plainText == null || (int)plainText.Length <= 0)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(1977218835));
        }
        if (key == null || key.Length == 0)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(1977218820));
        }
        if (iv == null || iv.Length == 0)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(1977218825));
        }
        MemoryStream memoryStream = (MemoryStream)null;
        CryptoStream cryptoStream = (CryptoStream)null;
        StreamWriter streamWriter = (StreamWriter)null;
        AesManaged aesManaged = (AesManaged)null;
        try
        {
            aesManaged = new AesManaged();
            aesManaged.Key = key;
            aesManaged.IV = iv;
            ICryptoTransform transform = (ICryptoTransform)aesManaged.CreateEncryptor(aesManaged.Key, aesManaged.IV);
            memoryStream = new MemoryStream();
            cryptoStream = new CryptoStream((Stream)memoryStream, transform, CryptoStreamMode.Write);
            streamWriter = new StreamWriter((Stream)cryptoStream);
            streamWriter.Write(plainText);
        }
        finally
        {
            // Closing the writer flushes it and closing the CryptoStream writes the final padded
            // block, so the bytes are complete only after these steps.
            if (streamWriter != null)
            {
                streamWriter.Close();
            }
            if (cryptoStream != null)
            {
                cryptoStream.Close();
            }
            if (memoryStream != null)
            {
                memoryStream.Close();
            }
            if (aesManaged != null)
            {
                aesManaged.Clear();
            }
        }
        // MemoryStream.ToArray still works after Close, which is why it can be read here.
        return memoryStream.ToArray();
    }

    /// <summary>
    /// Decryption entry point: it returns the plaintext, or null when the text is empty or
    /// decryption fails.
    /// </summary>
    public static string DecryptWithFallback(string text, string key)
    {
        try
        {
            // Empty text adds a new error in front of any earlier LastError, keeping the chain.
            if (string.IsNullOrEmpty(text))
            {
                try
                {
                    if (LicenseCodec.LastError != null)
                        LicenseCodec.LastError = new Exception(StringResolver.ResolveString(1977218930), LicenseCodec.LastError);
                    else
                        LicenseCodec.LastError = new Exception(StringResolver.ResolveString(1977218930));
                }
                catch
                {
                }

                return (string)null;
            }

            string password = LicenseCodec.GetDefaultKey();
            if (!string.IsNullOrEmpty(key))
                password = key;
            // Text starting with '#' goes to TripleDES, which strips the '#' and uses the chosen
            // password.
            if (LicenseCodec.HasHashPrefix(ref text))
                return LicenseCodec.DecryptString(text, password);
            byte[] cipherBytes = Convert.FromBase64String((string)text);
            // The password and a fixed salt go through PBKDF2 with the library's default iteration
            // count and hash.
            Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"));
            // Successive GetBytes calls continue one output stream, so the first 32 bytes become
            // the AES-256 key and the next 16 the IV; swapping the calls would change both.
            return LicenseCodec.AesDecrypt(cipherBytes, rfc2898DeriveBytes.GetBytes(32), rfc2898DeriveBytes.GetBytes(16));
        }
        catch (Exception ex)
        {
            try
            {
                // Unlike the empty-text case, this replaces any earlier LastError instead of
                // chaining it, wrapping the caught exception twice when an error already existed.
                if (LicenseCodec.LastError != null)
                    LicenseCodec.LastError = new Exception(StringResolver.ResolveString(1977218920), new Exception(StringResolver.ResolveString(1977218920), ex));
                else
                    LicenseCodec.LastError = new Exception(StringResolver.ResolveString(1977218920), ex);
            }
            catch
            {
            }

            // Stops retrying for the default and alt keys; GetDefaultKey or GetAltKey throwing
            // here would escape to the caller.
            if (key == (string)LicenseCodec.GetDefaultKey() || key == (string)LicenseCodec.GetAltKey())
                return (string)null;
            try
            {
                // Retries once with the default key, which passes the check above on the second
                // pass and ends the recursion.
                return LicenseCodec.TryDecryptFallback(text);
            }
            catch
            {
            }

            return (string)null;
        }
    }

    /// <summary>
    /// Reverses the AES path with the derived key and IV, whose block cipher mode and padding are
    /// the AesManaged defaults.
    /// </summary>
    internal static string AesDecrypt(byte[] cipherText, byte[] key, byte[] iv)
    {
        // Empty arrays are treated like null and throw ArgumentNullException.
        if (cipherText == null || cipherText.Length == 0)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(1977218887));
        }
        if (key == null || key.Length == 0)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(1977218998));
        }
        if (iv == null || iv.Length == 0)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(1977219003));
        }
        MemoryStream memoryStream = (MemoryStream)null;
        CryptoStream cryptoStream = (CryptoStream)null;
        StreamReader streamReader = (StreamReader)null;
        AesManaged aesManaged = (AesManaged)null;
        string str = (string)null;
        try
        {
            aesManaged = new AesManaged();
            aesManaged.Key = key;
            aesManaged.IV = iv;
            ICryptoTransform transform = (ICryptoTransform)aesManaged.CreateDecryptor(aesManaged.Key, aesManaged.IV);
            memoryStream = new MemoryStream(cipherText);
            cryptoStream = new CryptoStream((Stream)memoryStream, transform, CryptoStreamMode.Read);
            streamReader = new StreamReader((Stream)cryptoStream);
            str = streamReader.ReadToEnd();
        }
        finally
        {
            // Closing the reader also closes the streams beneath it, so the later closes repeat
            // that step, and errors while closing are ignored so they cannot hide the result.
            try
            {
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                }
                if (memoryStream != null)
                {
                    memoryStream.Close();
                }
                if (aesManaged != null)
                {
                    aesManaged.Clear();
                }
            }
            catch
            {
            }
        }
        // Returns an empty string rather than null when nothing was read.
        if (str == null)
        {
            str = string.Empty;
        }

        return str;
    }
}

/*
 * Saves and loads object graphs with BinaryFormatter, either to a file path or to a caller's
 * stream, and reports the outcome as a bool. The file overloads open and dispose their own stream.
 * The stream overloads leave the stream open and rewind it to position 0, after writing and before
 * reading, so Serialize(Stream) followed by Deserialize(Stream) on the same stream reads back what
 * was written.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ALVORIA.CrmDataProvider.PerfectCoding;

namespace ALVORIA.CrmDataProvider.Helper
{
    public class Serialization
    {
        /// <summary>
        /// A missing file or an IOException gives false with result set to default(T); other
        /// exceptions, such as a failed cast, reach the caller.
        /// </summary>
        public static bool Deserialize<T>(string inFile, ref T result)
        {
            if (File.Exists(inFile))
            {
                Stream openFileStream = null;
                try
                {
                    openFileStream = File.Open(inFile, FileMode.Open);
                    var formatter = new BinaryFormatter();
                    result = (T) formatter.Deserialize(openFileStream);
                    return true;
                }
                catch (IOException)
                {
                    result = default(T);
                }
                finally
                {
                    openFileStream?.Dispose();
                }
            }
            result = default(T);
            return false;
        }


        public static bool Deserialize<T>(Stream inStream, ref T result)
        {
            if (inStream != null)
            {
                Stream openFileStream = null;
                try
                {
                    openFileStream = inStream;
                    // Reading starts from the beginning even if the stream was just written or
                    // partly read.
                    inStream.Position = 0;
                    var formatter = new BinaryFormatter();
                    result = (T)formatter.Deserialize(openFileStream);
                    return true;
                }
                catch (IOException)
                {
                    result = default(T);
                }
            }
            result = default(T);
            return false;
        }

        public static bool Serialize(string inPath, object inObject)
        {
            Stream openFileStream = null;
            try
            {
                // FileMode.Create overwrites an existing file; any exception, including failing to
                // open it, makes the method return false.
                openFileStream = File.Open(inPath, FileMode.Create);
                var formatter = new BinaryFormatter();
                formatter.Serialize(openFileStream, inObject);
                return true;
            }
            catch
            {
            }
            finally
            {
                openFileStream?.Dispose();
            }
            return false;
        }


        public static bool Serialize(Stream inStream, object inObject)
        {
            Stream openFileStream = null;
            try
            {
                openFileStream = inStream;
                var formatter = new BinaryFormatter();
                formatter.Serialize(openFileStream, inObject);
                // The stream is left at its start, so it can be passed straight to
                // Deserialize(Stream).
                openFileStream.Position = 0;
                return true;
            }
            catch
            {
            }
            return false;
        }

    }
}

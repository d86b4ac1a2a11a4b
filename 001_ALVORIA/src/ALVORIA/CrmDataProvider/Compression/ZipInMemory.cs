/*
 * Packs one memory stream into a single-entry zip archive, and unpacks zip archives given as
 * Base64 text or as a stream into a map of entry path to bytes. Both Unzip overloads share one
 * loop: an optional name filter skips entries, and each kept entry is copied through a temporary
 * stream into a byte array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

using System.Linq;


namespace ALVORIA.CrmDataProvider.Compression
{
    public class ZipInMemory
    {
        public static MemoryStream Zip(MemoryStream inSource, string inEntryName = "content.txt", CompressionLevel compressionLevel = CompressionLevel.Optimal)
        {
            var outputStream = new MemoryStream();

            // leaveOpen keeps outputStream usable after the archive is disposed at the closing
            // brace, which is when the zip directory gets written, so the rewind below must come
            // after it.
            using (var archive = new ZipArchive(outputStream, ZipArchiveMode.Create, leaveOpen: true))
            {
                var demoFile = archive.CreateEntry(inEntryName, compressionLevel);

                using (var entryStream = demoFile.Open())
                {
                    try
                    {
                        // Writes the first Length bytes from offset zero, ignoring
                        // inSource.Position; GetBuffer throws for a stream whose buffer isn't
                        // exposable, and the catch then writes a copied array instead.
                        entryStream.Write(inSource.GetBuffer(), 0, (int)inSource.Length);
                    }
                    catch
                    {
                        entryStream.Write(inSource.ToArray(), 0, (int)inSource.Length);
                    }
                }
            }
            // Rewound so the caller reads the archive from its first byte.
            outputStream.Position = 0;
            return outputStream;
        }

        public static Dictionary<string, byte[]> Unzip(string inB64EncodedZipStream, List<string> inEntryNameFilter = null) 
        {
            Dictionary<string, byte[]> _ret = new Dictionary<string, byte[]>();
            MemoryStream _s = new System.IO.MemoryStream(Convert.FromBase64String(inB64EncodedZipStream));

            using (ZipArchive _zip = new ZipArchive(_s, ZipArchiveMode.Read, leaveOpen: false)) 
            {
                foreach (ZipArchiveEntry _entry in _zip.Entries)
                {
                    if (inEntryNameFilter != null)
                    {
                        // The filter matches the bare file name, so "a.txt" keeps both "a.txt" and
                        // "dir/a.txt", while results are keyed by full path.
                        if (inEntryNameFilter.Where(inEntryName => _entry.Name == inEntryName ).FirstOrDefault() == null) 
                        {
                            continue;
                        }
                    }
                    using (Stream _entryStream = _entry.Open()) 
                    {
                        using (MemoryStream _dataStream = new MemoryStream())
                        {
                            _entryStream.CopyTo(_dataStream);
                            _dataStream.Position = 0;
                            // Two entries with the same full path make Add throw.
                            _ret.Add(_entry.FullName, _dataStream.ToArray());
                        }
                    }
                }
            }

            return _ret;
        }
        public static Dictionary<string, byte[]> Unzip(MemoryStream bytes, List<string> inEntryNameFilter = null)
        {
            Dictionary<string, byte[]> _ret = new Dictionary<string, byte[]>();
            MemoryStream _s = bytes;

            // leaveOpen false disposes the caller's stream when the archive closes, so it can't be
            // read after this call.
            using (ZipArchive _zip = new ZipArchive(_s, ZipArchiveMode.Read, leaveOpen: false))
            {
                foreach (ZipArchiveEntry _entry in _zip.Entries)
                {
                    if (inEntryNameFilter != null)
                    {
                        if (inEntryNameFilter.Where(inEntryName => _entry.Name == inEntryName).FirstOrDefault() == null)
                        {
                            continue;
                        }
                    }
                    using (Stream _entryStream = _entry.Open())
                    {
                        using (MemoryStream _dataStream = new MemoryStream())
                        {
                            _entryStream.CopyTo(_dataStream);
                            _dataStream.Position = 0;
                            _ret.Add(_entry.FullName, _dataStream.ToArray());
                        }
                    }
                }
            }

            return _ret;
        }
    }
}

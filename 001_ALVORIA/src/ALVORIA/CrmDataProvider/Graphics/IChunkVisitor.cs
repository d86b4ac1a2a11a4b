/*
 * Callback for one visited image chunk, given the stream, both headers, the data and the CRC
 * bytes.
 */
using System.IO;

namespace ALVORIA.CrmDataProvider.Graphics
{
    public interface IChunkVisitor
    {
        void Visit(Stream stream, ImageHeader header, ChunkHeader chunkHeader, byte[] data, byte[] crc);
    }
}

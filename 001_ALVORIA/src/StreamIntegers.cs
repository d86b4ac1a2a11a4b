/*
 * Reads and writes 32-bit integers in big-endian byte order on streams and byte arrays.
 */
using System;
using System.IO;

internal static class StreamIntegers
{
    public static int ReadInt32(Stream stream)
    {
        // Bytes 00 00 01 02 give 258; a first byte of 0x80 or more yields a negative int.
        int value = ReadByteOrThrow(stream) << 24;
        value = value + (ReadByteOrThrow(stream) << 16);
        return value + (ReadByteOrThrow(stream) << 8) + ReadByteOrThrow(stream);
    }

    public static int ReadInt32(byte[] bytes, int offset)
    {
        return (bytes[offset] << 24) + (bytes[1 + offset] << 16) + (bytes[2 + offset] << 8) + bytes[3 + offset];
    }

    public static void WriteInt32(Stream stream, int value)
    {
        stream.WriteByte((byte)(value >> 24));
        stream.WriteByte((byte)(value >> 16));
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    private static byte ReadByteOrThrow(Stream stream)
    {
        int value = stream.ReadByte();
        if (value == -1)
        {
            // Running out in the middle of a value raises an error that carries the stream
            // position instead of returning a partial value.
            throw new InvalidOperationException(string.Format(ResourceLookup.ars(-1282800574), stream.Position));
        }
        return (byte)value;
    }

    public static bool TryReadEightBytes(Stream stream, out byte[] buffer)
    {
        buffer = new byte[8];
        // A single Read can return fewer than eight bytes even before the end of the stream, and
        // that also yields false here.
        return stream.Read(buffer, 0, 8) == 8;
    }
}

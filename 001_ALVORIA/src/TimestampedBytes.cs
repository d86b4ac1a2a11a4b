/*
 * Pairs a byte array with a DateTime through getter and setter method pairs; the array is stored
 * by reference.
 */
using System;

internal sealed class TimestampedBytes
{
    private byte[] data;

    private DateTime timestamp;

    public byte[] Data()
    {
        return data;
    }

    public void Data(byte[] value)
    {
        data = value;
    }

    public DateTime Timestamp()
    {
        return timestamp;
    }

    public void Timestamp(DateTime value)
    {
        timestamp = value;
    }
}

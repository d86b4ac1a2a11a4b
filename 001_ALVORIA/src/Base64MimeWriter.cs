/*
 * Encodes bytes as Base64 text onto the supplied TextWriter across any number of Write calls.
 * Bytes that don't fill a 3-byte group are held in leftOverBytes and completed by the next Write,
 * so the output equals encoding the whole stream at once. Flush must come last to emit the 1 or 2
 * held bytes with padding.
 */
using System;
using System.IO;


internal sealed class Base64MimeWriter {
    private readonly System.IO.TextWriter writer;
    private byte[] leftOverBytes;
    private int leftOverBytesCount;
    /// <summary>
    /// 76 chars is exactly the Base64 output of 57 input bytes, the largest chunk Write encodes in
    /// one call.
    /// </summary>
    private readonly char[] charsLine = new char[76];
    public Base64MimeWriter(System.IO.TextWriter writer) {
        ArgumentGuard.NotNull(writer, ResourceLookup.GetString(-1282648417));
        this.writer = writer;
    }
    public void Write(byte[] buffer, int index, int count) {
        if (buffer == null) {
            throw new System.ArgumentNullException(ResourceLookup.GetString(-1282605117));
        }
        if (index < 0) {
            throw new System.ArgumentOutOfRangeException(ResourceLookup.GetString(-1282605106));
        }
        if (count < 0) {
            throw new System.ArgumentOutOfRangeException(ResourceLookup.GetString(-1282605099));
        }
        if (count > buffer.Length - index) {
            throw new System.ArgumentOutOfRangeException(ResourceLookup.GetString(-1282605152));
        }
        // Tops up the held group from the new buffer first: 2 held bytes plus a 1-byte write
        // complete a group and emit 4 chars, while 1 held plus 1 new just stores 2 and returns.
        if (leftOverBytesCount > 0) {
            int leftOverIndex = leftOverBytesCount;
            for (; leftOverIndex < 3 && count > 0; count--) {
                leftOverBytes[leftOverIndex++] = buffer[index++];
            }
            if (count == 0 && leftOverIndex < 3) {
                leftOverBytesCount = leftOverIndex;
                return;
            }
            int leftOverChars = System.Convert.ToBase64CharArray(leftOverBytes, 0, 3, charsLine, 0);
            WriteChars(charsLine, 0, leftOverChars);
        }
        // Of the remaining bytes, count % 3 are kept for later, so each chunk encoded below is
        // whole groups with no padding; e.g. 100 bytes encode 99 and hold 1.
        leftOverBytesCount = count % 3;
        if (leftOverBytesCount > 0) {
            count -= leftOverBytesCount;
            if (leftOverBytes == null) {
                leftOverBytes = new byte[3];
            }
            for (int i = 0; i < leftOverBytesCount; i++) {
                leftOverBytes[i] = buffer[index + count + i];
            }
        }
        int end = index + count;
        int lineSize = 57;
        while (index < end) {
            if (index + lineSize > end) {
                lineSize = end - index;
            }
            int charCount = System.Convert.ToBase64CharArray(buffer, index, lineSize, charsLine, 0);
            WriteChars(charsLine, 0, charCount);
            index += lineSize;
        }
    }
    public void Flush() {
        if (leftOverBytesCount > 0) {
            int charCount = System.Convert.ToBase64CharArray(leftOverBytes, 0, leftOverBytesCount, charsLine, 0);
            WriteChars(charsLine, 0, charCount);
            leftOverBytesCount = 0;
        }
    }
    private void WriteChars(char[] chars, int index, int count) {
        writer.Write(chars, index, count);
    }
}

/*
 * Reverses PNG scanline filtering so the original pixel bytes come back. CreateSample works out
 * bytes per pixel from the colour type and bit depth. ReconstructImage walks the decompressed data
 * row by row, reads each row's leading filter-type byte, and calls Unfilter on every data byte.
 * Unfilter adds the chosen predictor back onto the byte. Rows and bytes are handled in order, so
 * left and above neighbours are already reconstructed when they are read. Non-interlaced data is
 * changed in place and returned; Adam7 pixels are also copied into a new full-size image.
 */
using System;
using ALVORIA.CrmDataProvider.Graphics;

internal static class PngUnfilter
{
    #region Methods

    public static PNGPixelSample CreateSample(ImageHeader imageHeader)
    {
        // Bit depth is rounded up to whole bytes, so depths 1 to 8 give 1 and 16 gives 2; 16-bit
        // RGBA gives 4 * 2 = 8.
        int bytesPerSample = (imageHeader.BitDepth + 7) / 8;
        byte pixelLength = getPixelLength(imageHeader);
        return new PNGPixelSample((byte)(pixelLength * bytesPerSample), pixelLength);
    }

    public static byte[] ReconstructImage(byte[] data, ImageHeader imageHeader, byte sampleLength, byte scanLineFilterLength)
    {
        switch (imageHeader.InterlaceMethod)
        {
            case InterlaceMethod.None:
                {
                    // getStride receives scanLineFilterLength as its per-pixel multiplier; the
                    // stride excludes the filter-type byte.
                    int stride = getStride(imageHeader, scanLineFilterLength);
                    // Data starts at 1 because byte 0 is the first row's filter type, read as
                    // data[lineStart - 1].
                    int lineStart = 1;
                    int row = 0;
                    while (row < imageHeader.Height)
                    {
                        var filterType = (FilterType)data[lineStart - 1];
                        // This is the start of the previous row's data: with stride 10, row 2
                        // gives 2 + 10 = 12, which is 1 + 11. Row 0 gives -10, and the helpers
                        // read a negative index as 0.
                        int prevLine = row + stride * (row - 1);
                        int lineEnd = lineStart + stride;
                        for (int index = lineStart; index < lineEnd; ++index)
                            Unfilter(data, filterType, prevLine, lineStart, index, index - lineStart, sampleLength);
                        // Skips this row's data and the next row's filter byte.
                        lineStart += stride + 1;
                        ++row;
                    }
                    // Returns the input array itself, with the filter-type bytes still inside it.
                    return data;
                }
            case InterlaceMethod.Adam7:
                {
                    // Each output row holds width * sampleLength bytes and has no filter bytes.
                    int rowLength = imageHeader.Width * sampleLength;
                    byte[] image = new byte[imageHeader.Height * rowLength];
                    int position = 0;
                    int prevLine = -1;
                    for (int pass = 0; pass < 7; ++pass)
                    {
                        int passRows = InterlacePass.GetRowCount(imageHeader, pass);
                        int passColumns = InterlacePass.GetColumnCount(imageHeader, pass);
                        // prevLine is reset at the start of every pass, because rows of different
                        // passes do not line up.
                        prevLine = -1;
                        // A pass with no rows or no columns reads no bytes, not even a filter
                        // byte.
                        if (passRows > 0 && passColumns > 0)
                        {
                            for (int row = 0; row < passRows; ++row)
                            {
                                // Each row within a pass has its own filter-type byte, and
                                // position then points at the row's first data byte.
                                var filterType = (FilterType)data[position++];
                                int lineStart = position;
                                for (int column = 0; column < passColumns; ++column)
                                {
                                    PNGPoint point = InterlacePass.GetPixelPoint(imageHeader, pass, row, column);
                                    for (int sample = 0; sample < sampleLength; ++sample)
                                    {
                                        int curPixel = column * sampleLength + sample;
                                        Unfilter(data, filterType, prevLine, lineStart, position, curPixel, sampleLength);
                                        ++position;
                                    }
                                    // Once a pixel's bytes are unfiltered, they are copied to row
                                    // point.y and column point.x of the full image.
                                    Array.ConstrainedCopy(data, lineStart + column * sampleLength, image, rowLength * point.y + point.x * sampleLength, sampleLength);
                                }
                                // This row becomes the above row for the next row of the same
                                // pass.
                                prevLine = lineStart;
                            }
                        }
                    }
                    return image;
                }
            default:
                throw new ArgumentOutOfRangeException(string.Format("Unexpected InterlaceMethod:[{0}]!", imageHeader.InterlaceMethod));
        }
    }

    /// <summary>
    /// Maps colour type flags to channels per pixel: 1 for None or PaletteUsed, 3 for ColorUsed, 2
    /// for AlphaChannelUsed and 4 for both; any other value gives 0.
    /// </summary>
    private static byte getPixelLength(ImageHeader imageHeader)
    {
        switch (imageHeader.ColorType)
        {
            case ColorType.None:
                return 1;
            case ColorType.PaletteUsed:
                return 1;
            case ColorType.ColorUsed:
                return 3;
            case ColorType.AlphaChannelUsed:
                return 2;
            case ColorType.ColorUsed | ColorType.AlphaChannelUsed:
                return 4;
            default:
                return 0;
        }
    }

    private static int getStride(ImageHeader imageHeader, byte pixelLength)
    {
        int width = imageHeader.Width;
        int bitDepth = imageHeader.BitDepth;
        // Depths below 8 pack several pixels per byte and ignore pixelLength, so width 10 gives 2
        // bytes at 1 bit, 3 at 2 bits and 5 at 4 bits; unknown depths give 0.
        switch (bitDepth)
        {
            case 1:
                return (width + 7) / 8;
            case 2:
                return (width + 3) / 4;
            case 4:
                return (width + 1) / 2;
            case 8:
            case 16:
                return width * pixelLength * (bitDepth / 8);
            default:
                return 0;
        }
    }

    private static void Unfilter(byte[] target, FilterType filterType, int prevLine, int line, int index, int curPixel, int pixelLength)
    {
        FilterState state;
        state.Column = curPixel;
        state.BytesPerPixel = pixelLength;
        state.Data = target;
        state.RowStart = line;
        state.Row = prevLine;
        if (filterType == FilterType.Up)
        {
            int aboveIndex = state.Row + state.Column;
            // A negative index means there is no row above, so the byte stays as it is.
            if (aboveIndex < 0)
                return;
            target[index] = (byte)(target[index] + target[aboveIndex]);
        }
        else
        {
            if (filterType == FilterType.Sub)
            {
                int leftIndex = state.Column - state.BytesPerPixel;
                // The first pixel of a row has no left neighbour and stays as it is.
                if (leftIndex < 0)
                    return;
                target[index] = (byte)(target[index] + target[state.RowStart + leftIndex]);
            }
            else
            {
                switch (filterType)
                {
                    case FilterType.None:
                        return;
                    case FilterType.Average:
                        // The sum is halved in int arithmetic, rounding down, and the byte cast
                        // wraps the result modulo 256.
                        target[index] = (byte)(target[index] + (GetLeft(ref state) + GetAbove(ref state)) / 2);
                        return;
                    case FilterType.Paeth:
                        byte a = GetLeft(ref state);
                        byte b = GetAbove(ref state);
                        byte c = GetUpperLeft(ref state);
                        int predicted = paethPredicator(a, b, c);
                        target[index] = (byte)(target[index] + predicted);
                        return;
                    default:
                        throw new ArgumentOutOfRangeException("filterType", filterType, null);
                }
            }
        }
    }

    private static byte paethPredicator(byte left, byte above, byte upperLeft)
    {
        // Ties go to left, then above: a=10, b=20, c=15 gives p=15, pa=5, pb=5, pc=0, so
        // upper-left is returned.
        var p = left + above - upperLeft;
        var pa = Math.Abs(p - left);
        var pb = Math.Abs(p - above);
        var pc = Math.Abs(p - upperLeft);
        if (pa <= pb && pa <= pc)
            return left;
        if (pb > pc)
            return upperLeft;
        return above;
    }

    private static byte GetLeft(ref FilterState state)
    {
        int index = state.Column - state.BytesPerPixel;
        if (index < 0)
            return 0;
        return state.Data[state.RowStart + index];
    }

    private static byte GetAbove(ref FilterState state)
    {
        int index = state.Row + state.Column;
        if (index < 0)
            return 0;
        return state.Data[index];
    }

    private static byte GetUpperLeft(ref FilterState state)
    {
        int index = state.Row + state.Column - state.BytesPerPixel;
        // Requiring index >= Row means the pixel is not the row's first one, and Row >= 0 means a
        // previous row exists.
        if (index >= state.Row && state.Row >= 0)
            return state.Data[index];
        return 0;
    }

    #endregion Methods

    /// <summary>
    /// Index state shared by Unfilter and its neighbour helpers: Column is the byte's offset within
    /// its row, RowStart is the current row's first data byte, and Row is the previous row's start,
    /// which is negative when there is none.
    /// </summary>
    private struct FilterState
    {
        public int Column;
        public int BytesPerPixel;
        public byte[] Data;
        public int RowStart;
        public int Row;
    }
}

/*
 * Relates interlaced image passes to image pixels through offset tables that list which rows and
 * columns inside each 8-pixel block a pass covers. The zero-based pass number is looked up under
 * pass + 1. The count methods give the size of a pass's sub-image, and GetPixelPoint maps a
 * position in that sub-image back to image coordinates.
 */
using System.Collections.Generic;
using ALVORIA.CrmDataProvider.Graphics;

internal static class InterlacePass
{
    private static readonly IReadOnlyDictionary<int, int[]> rowOffsets;
    private static readonly IReadOnlyDictionary<int, int[]> columnOffsets;

    public static int GetRowCount(ImageHeader header, int pass)
    {
        int[] offsets = rowOffsets[pass + 1];

        int remainder = header.Height % 8;
        if (remainder == 0)
            return offsets.Length * (header.Height / 8);
        int count = 0;
        // A partial last block adds only the offsets that fall inside it: offsets {0, 4} with
        // height 13 give 2 * 1 + 2 = 4 rows.
        for (int index = 0; index < offsets.Length; ++index)
        {
            if (offsets[index] < remainder)
                ++count;
        }
        return offsets.Length * (header.Height / 8) + count;
    }

    public static int GetColumnCount(ImageHeader header, int pass)
    {
        int[] offsets = columnOffsets[pass + 1];
        int remainder = header.Width % 8;
        if (remainder == 0)
            return offsets.Length * (header.Width / 8);
        int count = 0;
        for (int index = 0; index < offsets.Length; ++index)
        {
            if (offsets[index] < remainder)
                ++count;
        }
        return offsets.Length * (header.Width / 8) + count;
    }

    public static PNGPoint GetPixelPoint(ImageHeader header, int pass, int row, int column)
    {
        int[] columnArray = columnOffsets[pass + 1];
        int[] rowArray = rowOffsets[pass + 1];
        // Row r lands in block r / length at that pass's r % length offset, so y = 8 * block +
        // offset, and x is found the same way.
        int rowIndex = row % rowArray.Length;
        int columnIndex = column % columnArray.Length;
        int y = 8 * (row / rowArray.Length);
        return new PNGPoint(8 * (column / columnArray.Length) + columnArray[columnIndex], y + rowArray[rowIndex]);
    }
}

/*
 * Header field values for PNG images. ColorType is a bit set, so 2|4 = 6 means color with an alpha
 * channel. The other enums define one or two values each.
 */
using System;

namespace ALVORIA.CrmDataProvider.Graphics
{
    [Flags]
    public enum ColorType : byte
    {
        None = 0,
        PaletteUsed = 1,
        ColorUsed = 2,
        AlphaChannelUsed = 4
    }

    public enum CompressionMethod : byte
    {
        DeflateWithSlidingWindow = 0
    }

    public enum FilterMethod
    {
        AdaptiveFiltering = 0
    }

    public enum InterlaceMethod : byte
    {
        None = 0,
        Adam7 = 1
    }
}

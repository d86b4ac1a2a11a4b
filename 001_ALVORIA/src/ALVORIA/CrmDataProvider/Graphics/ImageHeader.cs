using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.CrmDataProvider.Graphics
{
    /// <summary>
    /// Struct for representing the IHDR chunk in a PNG encoded image.
    /// </summary>
    public struct ImageHeader
    {
        /// <summary>
        /// The header bytes for a PNG file.
        /// </summary>
        internal static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        /// <summary>
        /// Consulted by the constructor: a colour type with no entry, or a bit depth outside its
        /// set, is rejected.
        /// </summary>
        private static readonly IReadOnlyDictionary<ColorType, HashSet<byte>> ValidBitDepths;
        /// <summary>
        /// All fields are readonly, so a header never changes once built; default(ImageHeader)
        /// skips the constructor checks and has width and height 0.
        /// </summary>
        private readonly int width;
        private readonly int height;
        private readonly byte bitDepth;
        private readonly ColorType colorType;
        private readonly CompressionMethod compressionMethod;
        private readonly FilterMethod filterMethod;
        private readonly InterlaceMethod interlaceMethod;

        /// <summary>
        /// Initialises a new instance of the <see cref="ImageHeader"/> struct.
        /// </summary>
        /// <param name="width">The width of the image in pixels.</param>
        /// <param name="height">The height of the image in pixels.</param>
        /// <param name="bitDepth">The number of bits used to represent one pixel in the image.</param>
        /// <param name="colorType">The colour type of the image.</param>
        /// <param name="compressionMethod">The compression filter used when encoding.</param>
        /// <param name="filterMethod">The filter method used for pre-compression when encoding.</param>
        /// <param name="interlaceMethod">The interlace method used when encoding.</param>
        public ImageHeader(
            int width, 
            int height, 
            byte bitDepth, 
            ColorType colorType, 
            CompressionMethod compressionMethod, 
            FilterMethod filterMethod, 
            InterlaceMethod interlaceMethod)
        {
            // Only the value zero is tested here, for both width and height.
            if (width == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width), "Expected non-zero positive integer.");
            }

            if (height == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(height), "Expected non-zero positive integer.");
            }

            // Bit depth is checked against the colour type, so the same depth can be accepted for
            // one colour type and refused for another.
            if (!ValidBitDepths.TryGetValue(colorType, out HashSet<byte> bitDepths) || !bitDepths.Contains(bitDepth))
            {
                throw new ArgumentException(string.Format("Invalid bit depth {0} for color type {1}.", bitDepth, colorType));
            }

            // Fields are set only after every check passes, so a failed construction throws before
            // any value is stored.
            this.width = width;
            this.height = height;
            this.bitDepth = bitDepth;
            this.colorType = colorType;
            this.compressionMethod = compressionMethod;
            this.filterMethod = filterMethod;
            this.interlaceMethod = interlaceMethod;
        }

        /// <summary>
        /// Gets the width of the image in pixels.
        /// </summary>
        public int Width => this.width;

        /// <summary>
        /// Gets the height of the image in pixels.
        /// </summary>
        public int Height => this.height;

        /// <summary>
        /// Gets the number of bits used to represent one pixel in the image.
        /// </summary>
        public byte BitDepth => this.bitDepth;

        /// <summary>
        /// Gets the colour type of the image.
        /// </summary>
        public ColorType ColorType => this.colorType;

        /// <summary>
        /// Gets the method of compression used when encoding
        /// </summary>
        public CompressionMethod CompressionMethod => this.compressionMethod;

        /// <summary>
        /// Gets the filter method used for pre-compression when encoding.
        /// </summary>
        public FilterMethod FilterMethod => this.filterMethod;

        /// <summary>
        /// Gets the interlace method used when encoding.
        /// </summary>
        public InterlaceMethod InterlaceMethod => this.interlaceMethod;

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// Returns a string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Enum members print by name, or as their number when the value is not a defined
            // member.
            return string.Format(
                "Image H/W: {0}x{1}pixels, Bit Depth: {2}bits, Colour Type: {3}",
                this.Width,
                this.Height,
                this.BitDepth,
                this.ColorType)
                + string.Format(
                ", Compression Method: {0}, Filter Method: {1}, Interlace Method:{2}",
                this.CompressionMethod,
                this.FilterMethod,
                this.InterlaceMethod);
        }
    }
}

using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.Graphics
{
    /// <summary>
    /// Table-driven CRC-32: start at all ones, take one byte per table lookup, invert at the end.
    /// All overloads give the same result for the same byte sequence.
    /// </summary>
    public static class Crc32
    {        
        private static readonly uint[] Table;

        static Crc32()
        {
            Table = new uint[256];

            for (uint index = 0; index < Table.Length; index++)
            {
                // Each entry is its index byte run through eight right-shift steps, so Calculate
                // can handle a whole byte at once.
                uint item = index;

                for (int bit = 0; bit < 8; bit++)
                {
                    if ((item & 1) != 0)
                    {
                        item = (item >> 1) ^ 0xedb88320;
                    }
                    else
                    {
                        item >>= 1;
                    }
                }

                // ReSharper disable once PossibleNullReferenceException
                Table[index] = item;
            }
        }

        /// <summary>
        /// Calculates the CRC32 for the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The <see cref="uint"/> representing the CRC.</returns>
        public static uint Calculate(byte[] data)
        {
            uint result = 0xffffffff;

            foreach (byte item in data)
            {
                // The low byte of the running value, mixed with the input byte, picks the entry;
                // the remaining 24 bits shift down.
                uint index = (result ^ item) & 0xff;
                result = (result >> 8) ^ Table[index];
            }

            // Empty input returns ~0xffffffff, which is 0.
            return ~result;
        }

        /// <summary>
        /// Calculates the CRC32 for the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The <see cref="uint"/> representing the CRC.</returns>
        public static uint Calculate(List<byte> data)
        {
            uint result = 0xffffffff;

            foreach (byte item in data)
            {
                uint index = (result ^ item) & 0xff;
                result = (result >> 8) ^ Table[index];
            }

            return ~result;
        }

        /// <summary>
        /// Calculates the CRC32 for the specified data.
        /// </summary>
        /// <param name="data">The first set of data.</param>
        /// <param name="data2">The second set of data.</param>
        /// <returns>The <see cref="uint"/> representing the CRC.</returns>
        public static uint Calculate(byte[] data, byte[] data2)
        {
            // The running value carries from data into data2, so the result equals the CRC of both
            // arrays joined, without copying them together.
            uint result = 0xffffffff;

            foreach (var item in data)
            {
                uint index = (result ^ item) & 0xff;
                result = (result >> 8) ^ Table[index];
            }

            foreach (var item in data2)
            {
                uint index = (result ^ item) & 0xff;
                result = (result >> 8) ^ Table[index];
            }

            return ~result;
        }
    }
}

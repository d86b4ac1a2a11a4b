namespace Suite.Tests.Rest
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Text;
    using ALVORIA.CrmDataProvider.Compression;
    using ALVORIA.CrmDataProvider.Graphics;
    using Xunit;

    public class HelperTests
    {
        [Fact]
        public void ImageHelper_Resize_MultipliesBothSidesAndKeepsTheColours()
        {
            using (var source = new Bitmap(50, 30))
            {
                using (var g = System.Drawing.Graphics.FromImage(source))
                    g.Clear(Color.Red);

                var resized = (Bitmap)ImageHelper.Resize(source, 2);

                Assert.Equal(new Size(100, 60), resized.Size);
                Assert.Equal(Color.Red.ToArgb(), resized.GetPixel(50, 30).ToArgb());
            }
        }

        [Fact]
        public void ImageHelper_ResizeHQ_TruncatesTheScaledSize()
        {
            using (var source = new Bitmap(201, 11))
            {
                var half = ImageHelper.ResizeHQ(source, 0.5f, InterpolationMode.HighQualityBicubic);

                Assert.Equal(new Size(100, 5), half.Size);
            }
        }

        [Fact]
        public void ImageHelper_32x32Bytes_RoundTripOnlyAtTheExactLength()
        {
            var bytes = new byte[32 * 32 * 4];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(i % 251);

            var image = (Bitmap)ImageHelper.ByteArrayToImage32x32(bytes);
            Assert.Equal(bytes, ImageHelper.Image32x32ToByteArray(image));

            var blank = (Bitmap)ImageHelper.ByteArrayToImage32x32(new byte[10]);
            Assert.Equal(new byte[bytes.Length], ImageHelper.Image32x32ToByteArray(blank));
        }

        [Fact]
        public void ZipInMemory_RoundTripsTheEntryThroughBase64()
        {
            var content = Encoding.UTF8.GetBytes("<settings>zipped in memory</settings>");

            var zipped = ZipInMemory.Zip(new MemoryStream(content), "settings.xml");
            var entries = ZipInMemory.Unzip(Convert.ToBase64String(zipped.ToArray()));

            Assert.Equal(new[] { "settings.xml" }, entries.Keys);
            Assert.Equal(content, entries["settings.xml"]);
        }

        [Fact]
        public void ZipInMemory_Unzip_FilterSkipsEntriesOfOtherNames()
        {
            var zipped = ZipInMemory.Zip(new MemoryStream(new byte[] { 1, 2, 3 }), "a.bin");

            Assert.Empty(ZipInMemory.Unzip(zipped, new List<string> { "b.bin" }));
        }
    }
}

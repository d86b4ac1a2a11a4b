/*
 * Converts between System.Drawing bitmaps and raw pixel byte arrays, and applies pixel filters:
 * sharpening, scaling, gray averaging and black-and-white thresholding. Each filter builds its
 * result in a new Bitmap, so the image passed in is only read. Most filters lock the pixel memory
 * with LockBits, walk rows by Stride and unlock before returning. WeightedGrayscale and
 * WeightedGrayscaleFixedInterval share GrayScaleConvert. When GrayScaleConvert is given a
 * reference-color dictionary, it asks ToWeightedGrayScaleIntervalls to pick pure black or white
 * for each pixel instead of the averaged gray.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace ALVORIA.CrmDataProvider.Graphics
{
    public static class ImageHelper
    {
        /// <summary>
        /// Builds a 32x32 bitmap from raw bytes laid out exactly like its locked pixel memory,
        /// padding included.
        /// </summary>
        public static Image ByteArrayToImage32x32(byte[] inImage)
        {
            Bitmap b = new Bitmap(32, 32);
            BitmapData bitmapData;
            int Length;
            IntPtr Iptr;
            Rectangle Rect = new Rectangle(0, 0, b.Width, b.Height);

            bitmapData = b.LockBits(Rect, ImageLockMode.ReadWrite, b.PixelFormat);
            Iptr = bitmapData.Scan0;
            Length = Math.Abs(bitmapData.Stride) * b.Height;

            // With the default 32bpp ARGB format of new Bitmap(32, 32), Stride is 128, so the
            // expected Length is 128 * 32 = 4096. An array of any other length skips the copy, and
            // the bitmap is returned with its initial pixels.
            if (inImage.Length == Length)
            {
                Marshal.Copy(inImage, 0, Iptr, Length);
            }

            b.UnlockBits(bitmapData);

            return b;
        }

        /// <summary>
        /// Copies the whole locked pixel memory, |Stride| * Height bytes, into a new array. The
        /// size comes from the bitmap, so any dimensions work. A 32x32 bitmap in the default format
        /// round-trips through ByteArrayToImage32x32.
        /// </summary>
        public static byte[] Image32x32ToByteArray(System.Drawing.Bitmap inImage)
        {            
            System.Drawing.Bitmap b = (System.Drawing.Bitmap)inImage;

            System.Drawing.Imaging.BitmapData bitmapData;
            
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, b.Width, b.Height);

            // Locking in the bitmap's own pixel format returns the bytes without conversion.
            bitmapData = b.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, b.PixelFormat);
            IntPtr iptr = bitmapData.Scan0;
            int length = Math.Abs(bitmapData.Stride) * b.Height;

            byte[] rv = new byte[length];
            Marshal.Copy(iptr, rv, 0, length);

            b.UnlockBits(bitmapData);

            return rv;
        }

        /// <summary>
        /// Sharpens an image using the laplacian kernel filter.
        /// </summary>
        /// <param name="image">The image to process.</param>
        /// <returns>
        /// Returns the sharpened image.
        /// </returns>
        public static Image Sharpen(Image image)
        {
            // Laplacian-style kernel whose weights sum to 1 (9 - 8), so a flat region keeps its
            // value: 9 * 100 - 8 * 100 = 100. A pixel brighter than its neighbours is pushed
            // further up and then clamped.
            double[,] filterMatrix = new double[,]
            {
                {
                    -1,-1,-1
                },
                {
                    -1,9,-1
                },
                {
                    -1,-1,-1
                }
            };

            // factor scales and bias shifts each summed channel; at 1.0 and 0.0 the raw kernel sum
            // is used.
            double bias = 0.0;
            double factor = 1.0;
            
            // Works on a copy, so the input image is left untouched.
            Bitmap processed = new Bitmap(image);

            int sizeX = filterMatrix.GetLength(1);
            int sizeY = filterMatrix.GetLength(0);

            int width = image.Width;
            int height = image.Height;

            // Results are collected in a separate array, so every kernel sum reads only original
            // pixels and never ones already sharpened.
            Color[,] sharpenedPixels = new Color[image.Width, image.Height];

            // Locking as Format24bppRgb gives 3 bytes per pixel, stored blue, green, red, which
            // the +2, +1 and +0 offsets below rely on. Rows may be padded, so addresses use
            // Stride.
            BitmapData srcData = processed.LockBits(
            new Rectangle(0, 0, width, height),
            ImageLockMode.ReadWrite,
            PixelFormat.Format24bppRgb);

            // The whole locked block, padding included, is copied to a managed buffer so the
            // kernel can index it freely.
            var byteCount = srcData.Stride * height;
            var pixelBuffer = new byte[byteCount];
            Marshal.Copy(srcData.Scan0, pixelBuffer, 0, byteCount);

            for (int x = 0; x < width; ++x)
            {
                double rt, gt, bt;
                int srcOffset;

                for (int y = 0; y < height; ++y)
                {
                    rt = gt = bt = 0.0;

                    for (int fy = 0; fy < sizeY; ++fy)
                    {
                        for (int fx = 0; fx < sizeX; ++fx)
                        {
                            // Neighbour coordinates wrap around the image edges. At x = 0 with a
                            // 3-wide kernel, ix = (0 - 1 + 0 + width) % width = width - 1, the
                            // last column.
                            int ix = (x - sizeX / 2 + fx + width) % width;
                            int iy = (y - sizeY / 2 + fy + height) % height;

                            srcOffset = (iy * srcData.Stride) + 3 * ix;
                            rt += pixelBuffer[srcOffset + 2] * filterMatrix[fy, fx];
                            gt += pixelBuffer[srcOffset + 1] * filterMatrix[fy, fx];
                            bt += pixelBuffer[srcOffset] * filterMatrix[fy, fx];
                        }

                        // Each channel is clamped to 0..255. The value stored after the last
                        // kernel row holds all nine terms, and it is the one kept.
                        int red = Math.Min(Math.Max((int)((factor * rt) + bias), 0), 255);
                        int green = Math.Min(Math.Max((int)((factor * gt) + bias), 0), 255);
                        int blue = Math.Min(Math.Max((int)((factor * bt) + bias), 0), 255);

                        sharpenedPixels[x, y] = Color.FromArgb(red, green, blue);
                    }
                }
            }

            // Second pass writes the results back into the buffer in the same blue, green, red
            // byte order.
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    int pixel = j * srcData.Stride + 3 * i;
                    pixelBuffer[pixel + 2] = sharpenedPixels[i, j].R;
                    pixelBuffer[pixel + 1] = sharpenedPixels[i, j].G;
                    pixelBuffer[pixel] = sharpenedPixels[i, j].B;
                }
            }

            // Copying the buffer back before UnlockBits is what stores the sharpened pixels in
            // processed.
            Marshal.Copy(pixelBuffer, 0, srcData.Scan0, byteCount);

            // Unlock the bits.
            processed.UnlockBits(srcData);

            return processed;
        }

        /// <summary>
        /// Resizes the specified <paramref name="Source"/> by the given <paramref name="factor"/>.
        /// </summary>
        /// <param name="Source">The image to process.</param>
        /// <param name="factor">The factor to increase the dimensions by.</param>
        /// <returns>
        /// Returns the <see cref="Image"/> resized.
        /// </returns>
        public static Image Resize(Image Source, int factor)
        {
            // Integer scaling: factor 2 on a 16x10 image gives 32x20, and the Bitmap constructor
            // stretches the source to that size.
            int width = (Source.Width * factor);
            int height = Source.Height * factor;

            return new Bitmap(Source, width, height);
        }

        public static Image WeightedGrayscale(Image inOriginal)
        {
            // Passing null takes only the channel-averaging path of GrayScaleConvert.
            return GrayScaleConvert(inOriginal, null);
        }

        /// <summary>
        /// Produces a black-and-white image. Pixels whose averaged gray lies strictly between
        /// ThresholdFrom and ThresholdTo become black, and all others white.
        /// </summary>
        public static Image BlackWhiteByColorRange(Image inOriginal, int ThresholdFrom, int ThresholdTo)
        {
            Bitmap imageSource = new Bitmap(inOriginal);

            Bitmap erg = new Bitmap(imageSource.Width, imageSource.Height);

            BitmapData dataSource =
                imageSource.LockBits(new Rectangle(0, 0, imageSource.Width, imageSource.Height),
                              ImageLockMode.ReadOnly, imageSource.PixelFormat);

            // The destination is locked with the copy's pixel format, so both buffers share one
            // layout and row offsets line up.
            BitmapData dataDest = erg.LockBits(new Rectangle(0, 0, imageSource.Width, imageSource.Height),
                                               ImageLockMode.WriteOnly, imageSource.PixelFormat);

            try
            {
                // Four bytes per pixel: the loops expect 32-bit pixel data.
                const int pixelSize = 4;
                for (int y = 0; y < imageSource.Height; ++y)
                {
                    unsafe
                    {
                        byte* sourceRow = (byte*)dataSource.Scan0 + y * dataSource.Stride;
                        byte* destRow = (byte*)dataDest.Scan0 + y * dataDest.Stride;

                        for (int x = 0; x < imageSource.Width; ++x)
                        {
                            int firstCellIndex = x * pixelSize;

                            // Each of the three color bytes is weighted 0.33, and the byte cast
                            // truncates the sum. (90 + 120 + 150) * 0.33 = 118.8 gives 118, and
                            // pure white 255 gives 252.
                            byte grayScale = (byte)((sourceRow[firstCellIndex] * 0.33)
                                            + (sourceRow[firstCellIndex + 1] * 0.33)
                                            + (sourceRow[firstCellIndex + 2] * 0.33));

                            // Both bounds are exclusive. With 100 and 150, a gray of 118 becomes 0
                            // (black), while exactly 100 or 150 becomes 255.
                            if (grayScale > ThresholdFrom && grayScale < ThresholdTo)
                                grayScale = 0;
                            else
                                grayScale = 255;

                            destRow[firstCellIndex] = grayScale;
                            destRow[firstCellIndex + 1] = grayScale;
                            destRow[firstCellIndex + 2] = grayScale;
                            // Alpha is forced to fully opaque, whatever the source holds.
                            destRow[firstCellIndex + 3] = 255;
                        }
                    }
                }
            }
            catch(Exception EX)
            {               
            }

            erg.UnlockBits(dataDest);
            imageSource.UnlockBits(dataSource);

            return erg;
        }

        /// <summary>
        /// Marks a pixel white only when all three color bytes are below backgroundThreshold, and
        /// black otherwise, so dark areas turn white and light ones black. With 60, (10, 20, 30)
        /// gives 255 and (10, 20, 80) gives 0.
        /// </summary>
        public static Image BlackWhiteByBackgroundThreshold(Image inOriginal, int backgroundThreshold)
        {
            Bitmap imageSource = new Bitmap(inOriginal);

            Bitmap erg = new Bitmap(imageSource.Width, imageSource.Height);

            BitmapData dataSource =
                imageSource.LockBits(new Rectangle(0, 0, imageSource.Width, imageSource.Height),
                              ImageLockMode.ReadOnly, imageSource.PixelFormat);

            BitmapData dataDest = erg.LockBits(new Rectangle(0, 0, imageSource.Width, imageSource.Height),
                                               ImageLockMode.WriteOnly, imageSource.PixelFormat);

            try
            {
                const int pixelSize = 4;
                for (int y = 0; y < imageSource.Height; ++y)
                {
                    unsafe
                    {
                        byte* sourceRow = (byte*)dataSource.Scan0 + y * dataSource.Stride;
                        byte* destRow = (byte*)dataDest.Scan0 + y * dataDest.Stride;

                        for (int x = 0; x < imageSource.Width; ++x)
                        {
                            int firstCellIndex = x * pixelSize;

                            byte newColor = 0;

                            if (sourceRow[firstCellIndex] < backgroundThreshold && sourceRow[firstCellIndex + 1] < backgroundThreshold && sourceRow[firstCellIndex + 2] < backgroundThreshold)
                                newColor = 255;

                            destRow[firstCellIndex] = newColor;
                            destRow[firstCellIndex + 1] = newColor;
                            destRow[firstCellIndex + 2] = newColor;
                            destRow[firstCellIndex + 3] = 255;
                        }
                    }
                }
            }
            catch(Exception EX)
            {               
            }

            erg.UnlockBits(dataDest);
            imageSource.UnlockBits(dataSource);

            return erg;
        }

        public static Image WeightedGrayscaleFixedInterval(Image inSource)
        {
            // Each key is a reference color, and its value is the half-width of the per-channel
            // window tested by ToWeightedGrayScaleIntervalls.
            Dictionary<Color, int> NamedTrueColorToLower = new Dictionary<Color, int>();
            int span = 70;
                        
            // With span 70, black matches pixels whose channels are all below 70, and (100, 100,
            // 100) matches channels all between 31 and 169. Matching pixels become black, all
            // others white.
            NamedTrueColorToLower.Add(Color.FromArgb(0, 0, 0), span);//black            
            NamedTrueColorToLower.Add(Color.FromArgb(100, 100, 100), span);
                        
            return GrayScaleConvert(inSource, NamedTrueColorToLower);
        }

        /// <param name="img">The image.</param>
        /// <param name="percentage">Percentage should be decimal-fraction. Example: 0.5f</param>
        public static Image ResizeHQ(Image img, float percentage, InterpolationMode inMode)
        {
            int width = img.Width;
            int height = img.Height;

            // The cast truncates: 0.5 on 101x40 gives 50x20. A product below 1 gives 0, which the
            // Bitmap constructor rejects.
            width = (int)(width * percentage);
            height = (int)(height * percentage);

            Bitmap b = new Bitmap(width, height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage((Image)b);
            // The caller's interpolation mode sets how DrawImage resamples the source.
            g.InterpolationMode = inMode;

            g.DrawImage(img, 0, 0, width, height);
            // The Graphics is disposed after drawing, and the bitmap it drew into is returned.
            g.Dispose();

            return (Image)b;
        }

        /// <summary>
        /// Returns the weighted gray scale of the given color, using the provided color interval set or not.
        /// </summary>
        /// <param name="inColor">The color input color</param>
        /// <param name="NamedTrueColorToLower">Thge color to use in lower gray scale bias mode. </param>
        private static Color ToWeightedGrayScaleIntervalls(Color inColor, Dictionary<Color, int> NamedTrueColorToLower)
        {            
            KeyValuePair<Color, int> bias = new KeyValuePair<Color, int>();
            //check how often matched
            int Count = 0;            

            // A null dictionary matches nothing and yields white.
            if (NamedTrueColorToLower != null)
            {
                foreach (var set in NamedTrueColorToLower)
                {
                    bias = set;

                    // All six comparisons are strict, so a channel exactly span away from the key
                    // fails: with key 0 and span 70, a red of 70 does not match.
                    if (inColor.R > (set.Key.R - set.Value))
                    {
                        if (inColor.R < (set.Key.R + set.Value))
                        {
                            if (inColor.G > (set.Key.G - set.Value))
                            {
                                if (inColor.G < (set.Key.G + set.Value))
                                {
                                    if (inColor.B > (set.Key.B - set.Value))
                                    {
                                        if (inColor.B < (set.Key.B + set.Value))
                                        {
                                            Count++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // One matching entry is enough for black, whatever the total count.
            if (Count > 0)
            {
                return Color.Black;
            }

            return Color.White;
        }

        /// <summary>
        /// Writes either the averaged gray or, when NamedColorToLower is given, the black or white
        /// chosen per pixel. Each source alpha byte is copied through.
        /// </summary>
        private static Image GrayScaleConvert(Image origImage, Dictionary<Color, int> NamedColorToLower)
        {
            Bitmap imageSource = new Bitmap(origImage);

            Bitmap imageDest = new Bitmap(imageSource.Width, imageSource.Height);

            BitmapData dataSource =
                imageSource.LockBits(new Rectangle(0, 0, imageSource.Width, imageSource.Height),
                              ImageLockMode.ReadOnly, imageSource.PixelFormat);

            BitmapData dataDest = imageDest.LockBits(new Rectangle(0, 0, imageSource.Width, imageSource.Height),
                                               ImageLockMode.WriteOnly, imageSource.PixelFormat);

            try
            {
                const int pixelSize = 4;
                for (int y = 0; y < imageSource.Height; y++)
                {
                    unsafe
                    {
                        byte* sourceRow = (byte*)dataSource.Scan0 + y * dataSource.Stride;
                        byte* destRow = (byte*)dataDest.Scan0 + y * dataDest.Stride;

                        for (int x = 0; x < imageSource.Width; x++)
                        {
                            int firstCellIndex = x * pixelSize;

                            byte newGrayValue = (byte)((sourceRow[firstCellIndex] * 0.33)
                                            + (sourceRow[firstCellIndex + 1] * 0.33)
                                            + (sourceRow[firstCellIndex + 2] * 0.33));

                            if (NamedColorToLower != null)
                            {
                                // The first three bytes are passed in memory order as R, G, B. The
                                // reference colors used here have equal channels, so the order
                                // does not change the match. Taking .R of Black or White gives 0
                                // or 255.
                                newGrayValue = ToWeightedGrayScaleIntervalls(Color.FromArgb(sourceRow[firstCellIndex], sourceRow[firstCellIndex + 1], sourceRow[firstCellIndex + 2]), NamedColorToLower).R;
                            }

                            destRow[firstCellIndex] = newGrayValue;
                            destRow[firstCellIndex + 1] = newGrayValue;
                            destRow[firstCellIndex + 2] = newGrayValue;
                            // Unlike the black-and-white methods, alpha is kept from the source.
                            destRow[firstCellIndex + 3] = sourceRow[firstCellIndex + 3];
                        }
                    }
                }
            }
            catch (Exception EX)
            {                
            }

            // Both bitmaps are unlocked before the new image is returned.
            imageDest.UnlockBits(dataDest);
            imageSource.UnlockBits(dataSource);

            return imageDest;
        }        
    }
}

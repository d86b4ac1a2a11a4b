/*
 * Pairs a byte count per pixel with a sample count per pixel; the constructor stores both
 * arguments unchanged.
 */
namespace ALVORIA.CrmDataProvider.Graphics
{
    // ReSharper disable once InconsistentNaming
    public struct PNGPixelSample
    {
        public byte bytesPerPixel;
        public byte samplesPerPixel;
        
        public PNGPixelSample(byte inbytesPerPixel, byte insamplesPerPixel)
        { 
            bytesPerPixel = inbytesPerPixel;
            samplesPerPixel = insamplesPerPixel;
        }
    }
}

/*
 * Holds a mutable x, y integer coordinate pair, set directly from the constructor arguments.
 */
namespace ALVORIA.CrmDataProvider.Graphics
{
    // ReSharper disable once InconsistentNaming
    public struct PNGPoint
    {
        public int x;
        public int y;

        public PNGPoint(int inX, int inY)
        { 
            x = inX;
            y = inY;
        }
    }
}

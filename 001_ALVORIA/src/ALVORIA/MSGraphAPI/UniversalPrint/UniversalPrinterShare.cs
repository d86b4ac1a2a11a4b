/*
 * Graph printer share endpoint that uses the base job flow under the "print/shares" route.
 */
namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    public class UniversalPrinterShare : UniversalPrinterBase
    {
        public UniversalPrinterShare(JSONUniversalPrinter inJson, MsGraphAPI inHandler) : base(inJson, inHandler)
        {
        }

        public override string GraphName
        {

            get { return "print/shares"; }
        }
    }
}

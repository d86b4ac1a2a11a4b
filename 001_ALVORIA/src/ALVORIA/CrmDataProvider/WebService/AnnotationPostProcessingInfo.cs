/*
 * Supplies FetchFilePostProcessingInfo's logical name and body field from dx.ars with fixed
 * arguments.
 */
namespace ALVORIA.CrmDataProvider.WebService
{
    public class AnnotationPostProcessingInfo : FetchFilePostProcessingInfo
    {
        public override string LogicalName => dx.ars(-1282466399);
        public override string BodyField => dx.ars(-1282466408);
    }
}

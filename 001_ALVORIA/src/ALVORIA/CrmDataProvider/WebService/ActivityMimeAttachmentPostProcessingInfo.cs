/*
 * Supplies FetchFilePostProcessingInfo's logical name and body field, each taken from dx.ars with
 * a fixed argument.
 */
namespace ALVORIA.CrmDataProvider.WebService
{
    public class ActivityMimeAttachmentPostProcessingInfo : FetchFilePostProcessingInfo
    {
        public override string LogicalName => dx.ars(-1282471816);
        public override string BodyField => dx.ars(-1282470133);
    }
}

namespace ALVORIA.CrmDataProvider.WebService
{
    /// <summary>
    /// An entity whose records carry a file body that FetchFiles adds to fetch results: its
    /// logical name and the field of the body.
    /// </summary>
    public abstract class FetchFilePostProcessingInfo
    {
        public abstract string LogicalName { get; }
        public abstract string BodyField { get; }
    }
}

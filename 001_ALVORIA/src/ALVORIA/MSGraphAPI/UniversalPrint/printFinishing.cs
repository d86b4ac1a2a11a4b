namespace ALVORIA.MSGraphAPI.UniversalPrint
{
    /// <summary>
    /// Graph's finishing of a print job; jobs are sent without finishing.
    /// </summary>
    public enum printFinishing
    {
        none,
    }
}

namespace NORVIRA
{
    public partial class SharePointConnection
    {
        public enum SupportedRESTCommands
        {
            POST = 0,
            GET = 1,
            MERGE = 2
        }
    }
}

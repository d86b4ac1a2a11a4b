using SharepointRESTAPI.JSON.Sharepoint;

namespace SharepointRESTAPI.DataObjects
{
    /// <summary>
    /// A document library or list of the connected web, as the screens show it.
    /// </summary>
    public class SharepointList
    {
        public SharepointList(JSONList inList, string inServer)
        {
            Title = inList.Title;
            DisplayName = inList.Title;
            EntityTypeName = inList.EntityTypeName;
            SchemaName = Tools.DecodeUriFull(inList.EntityTypeName);
            Id = inList.Id;
            BaseTemplate = inList.BaseTemplate;
            FriendlyListUri = Tools.ConcatinateUri(inServer, inList.ParentWebUrl, SchemaName);
        }

        public string Id { get; }
        public string Title { get; }
        public string DisplayName { get; }
        public string EntityTypeName { get; }
        /// <summary>
        /// The library's URL name below its web.
        /// </summary>
        public string SchemaName { get; }
        public int BaseTemplate { get; }
        public string FriendlyListUri { get; }
    }
}

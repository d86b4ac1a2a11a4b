/*
 * Holds one job record read from JSON, with its link set and its status, owner, content type,
 * title and times.
 */
using System.Runtime.Serialization;

namespace PrintIx.JSON
{
    [DataContract]
    public class Job
    {
        /// <summary>
        /// Links to the job itself, its printer and its upload completion, each read as a nested
        /// object.
        /// </summary>
        private JobLinks _links;
        private string _id;
        /// <summary>
        /// Create and update times stay as the raw JSON strings, and nothing here parses them.
        /// </summary>
        private string _createTime;
        private string _updateTime;
        /// <summary>
        /// Status is kept as free text, so any comparison works on the exact string the JSON
        /// carried.
        /// </summary>
        private string _status;
        private string _ownerId;
        private string _contentType;
        private string _title;

        [DataMember(Name = "_links")]
        public JobLinks Links { get => _links; set => _links = value; }
        [DataMember(Name = "id")]
        public string Id { get => _id; set => _id = value; }
        [DataMember(Name = "createTime")]
        public string CreateTime { get => _createTime; set => _createTime = value; }
        [DataMember(Name = "updateTime")]
        public string UpdateTime { get => _updateTime; set => _updateTime = value; }
        [DataMember(Name = "status")]
        public string Status { get => _status; set => _status = value; }
        [DataMember(Name = "ownerId")]
        public string OwnerId { get => _ownerId; set => _ownerId = value; }
        [DataMember(Name = "contentType")]
        public string ContentType { get => _contentType; set => _contentType = value; }
        [DataMember(Name = "title")]
        public string Title { get => _title; set => _title = value; }
    }
}

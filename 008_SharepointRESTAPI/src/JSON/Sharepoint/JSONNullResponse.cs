/*
 * Data contract that reads the "@odata.null" flag from a JSON response.
 */
using System.Runtime.Serialization;

namespace SharepointRESTAPI.JSON.Sharepoint
{
    [DataContract]
    public class JSONNullResponse
    {

        [DataMember(Name = "@odata.null")]
        public bool odata_null { get; private set; }

    }
}

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ALVORIA.MSGraphAPI;

namespace AzureFunctions
{
    /// <summary>
    /// The delegated-access cache entry as the cloud cache builder stores it.
    /// </summary>
    [DataContract]
    public class AFDelegatedCacheItem
    {
        [DataMember]
        public DateTime CreatedOn { get; set; } = DateTime.Now;

        [DataMember]
        public List<User> AAD_UPNs { get; set; }
    }
}

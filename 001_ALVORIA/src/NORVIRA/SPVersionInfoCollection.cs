/*
 * Wraps the "results" array of a JSON reply and exposes it as the Versions list of SPVersionInfo
 * entries.
 */
namespace NORVIRA
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class SPVersionInfoCollection
    {
        List<SPVersionInfo> results = null;

        [DataMember(Name = "results")]
        public List<SPVersionInfo> Versions { get => results; set => results = value; }
    }
}

/*
 * Data contract carrying two license counts: team licenses and all other licenses.
 */
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI
{
    [DataContract()]
    public class SkuLicense
    {
        [DataMember]
        public int TeamLicenseCount { get; set; }

        [DataMember]
        public int OtherLicenseCount { get; set; }
    }
}

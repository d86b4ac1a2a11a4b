/*
 * Data contract for one license entry with its SKU identifiers and service plans;
 * AssignedLicenseCollection fills a list of these from JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALVORIA.MSGraphAPI
{
    [DataContract]
    public class AssignedLicense
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public List<ServicePlan> servicePlans { get; set; }
        [DataMember]
        public string skuId { get; set; }
        [DataMember]
        public string skuPartNumber { get; set; }
    }
}

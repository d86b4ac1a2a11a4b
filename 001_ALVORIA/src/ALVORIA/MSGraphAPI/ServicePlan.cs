/*
 * Holds one service plan's id, name, provisioning status and what it applies to, each kept as a
 * plain string.
 */
using ALVORIA.CrmDataProvider;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ALVORIA.MSGraphAPI
{
    public class ServicePlan
    {
        [DataMember]
        public string servicePlanId { get; set; }

        [DataMember]
        public string servicePlanName { get; set; }

        [DataMember]
        public string provisioningStatus { get; set; }

        [DataMember]
        public string appliesTo { get; set; }
    }
}

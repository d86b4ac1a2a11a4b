/*
 * Extends the SDK's OrganizationDetail with fields read from a JSON discovery response through
 * data contract deserialization. Setting Url or ApiUrl fills the base class's endpoint collection,
 * so Endpoints shows whichever addresses have arrived so far. Dates arrive as strings and are
 * parsed each time they are read.
 */
using Microsoft.Xrm.Sdk.Discovery;
using System.Reflection;
using System;
using System.Runtime.Serialization;
using Microsoft.Xrm.Sdk;
namespace ALVORIA.CrmDataProvider.ADAL.Server2Server
{
    [DataContract]
    public class OrganizationGlobalDetail : OrganizationDetail
    {
        [DataMember]
        public bool IsUserSysAdmin { get; set; }
        [DataMember]
        public string Region { get; set; }
        [DataMember]
        public string Purpose { get; set; }
        [DataMember]
        public int StatusMessage { get; set; }
        /// <summary>
        /// Private member bound to the JSON key TrialExpirationDate; the public property parses it
        /// with the current culture and returns DateTime.MinValue when it is blank.
        /// </summary>
        [DataMember(Name = "TrialExpirationDate")]
        private string TrialExpirationDateString { get; set; }
        public DateTime TrialExpirationDate
        {
            get
            {
                return !string.IsNullOrWhiteSpace(TrialExpirationDateString) ? DateTime.Parse(TrialExpirationDateString) : DateTime.MinValue;
            }
        }
        [DataMember]
        public int OrganizationType { get; set; }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public string Url
        {
            get
            {
                return _uri;
            }
            set
            {
                _uri = value;
                UpdateEndpoints();
            }
        }

        /// <summary>
        /// Runs after each of the two setters, so it adds only endpoint types that are still
        /// missing. Once a type is present, a later change to Url or ApiUrl does not replace its
        /// address.
        /// </summary>
        private void UpdateEndpoints()
        {
            if (Endpoints == null)
            {
                // Data contract deserialization skips constructors, so the base collection can be
                // null when a setter first runs; it is created through the base class's private
                // field.
                typeof(OrganizationDetail)
                .GetField("_endpoints", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(this, new EndpointCollection());
            }
            if (!string.IsNullOrWhiteSpace(Url))
            {
                if (!Endpoints.Contains(EndpointType.WebApplication))
                {
                    Endpoints.Add(EndpointType.WebApplication, Url);
                }
            }
            if (!string.IsNullOrWhiteSpace(ApiUrl))
            {
                if (!Endpoints.Contains(EndpointType.OrganizationService))
                {
                    // For example, an ApiUrl of "a/b/" becomes "a/b/data" here and
                    // "a/b/application" below, because the trailing slash is trimmed first.
                    Endpoints.Add(EndpointType.OrganizationService, ApiUrl.TrimEnd('/') + "/data");
                }
                if (!Endpoints.Contains(EndpointType.OrganizationDataService))
                {
                    Endpoints.Add(EndpointType.OrganizationDataService, ApiUrl.TrimEnd('/') + "/application");
                }
            }
        }

        [DataMember]
        public string ApiUrl
        {
            get
            {
                return _apiUri;
            }
            set
            {
                _apiUri = value;
                UpdateEndpoints();
            }
        }
        /// <summary>
        /// Bound to the JSON key UpdatedString; LastUpdated parses it and gives DateTime.MinValue
        /// when it is blank.
        /// </summary>
        [DataMember(Name = "UpdatedString")]
        private string LastUpdatedString { get; set; }
        public DateTime LastUpdated
        {
            get
            {
                return !string.IsNullOrWhiteSpace(LastUpdatedString) ? DateTime.Parse(LastUpdatedString) : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Backing fields are assigned before UpdateEndpoints runs, which reads them back through
        /// the getters.
        /// </summary>
        private string _uri;

        private string _apiUri;
    }
}

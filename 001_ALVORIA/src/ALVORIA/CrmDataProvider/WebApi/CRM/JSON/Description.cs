/*
 * Holds a description as a data contract that DataContractJsonSerializer maps to and from JSON,
 * with a LocalizedLabels list and a UserLocalizedLabel, each kept in a private field.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace ALVORIA.CrmDataProvider.WebApi.CRM.JSON
{
    [DataContract]
    public class Description
    {
        /// <summary>
        /// Has no initializer, so it stays null unless a value is set or read from the JSON.
        /// </summary>
        private IList<LocalizedLabel> _localizedLabels;
        private UserLocalizedLabel _userLocalizedLabel;
        [DataMember(Name = "LocalizedLabels")]
        public IList<LocalizedLabel> LocalizedLabels
        {
            get { return this._localizedLabels; }
            set { this._localizedLabels = value; }
        }


        [DataMember(Name = "UserLocalizedLabel")]
        public UserLocalizedLabel UserLocalizedLabel
        {
            get { return this._userLocalizedLabel; }
            set { this._userLocalizedLabel = value; }
        }
    }
}

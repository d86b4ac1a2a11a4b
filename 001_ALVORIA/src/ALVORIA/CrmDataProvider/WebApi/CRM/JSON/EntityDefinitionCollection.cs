/*
 * Defines data contracts for reading an OData metadata response from JSON. An explicit cast from a
 * string builds an EntityDefinitionCollection with one shared DataContractJsonSerializer. That
 * serializer fills the nested lists and objects from the matching JSON names. LocalizedLabel,
 * ManagedBoolProperty and Privilege are plain property bags that only need their DataMember names
 * to line up with the JSON keys.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;

namespace ALVORIA.CrmDataProvider.WebApi.CRM.JSON
{
    [DataContract]
    public class EntityDefinitionCollection
    {
        /// <summary>
        /// Built once, when the class is first used, and reused by every cast instead of being
        /// created again for each call.
        /// </summary>
        private static readonly DataContractJsonSerializer _dcs = new DataContractJsonSerializer(typeof(EntityDefinitionCollection));

        /// <summary>
        /// Encodes the string as UTF-8 into a memory stream and reads it. A null string makes
        /// Encoding.GetBytes throw, and JSON that does not match the contract makes ReadObject
        /// throw.
        /// </summary>
        public static explicit operator EntityDefinitionCollection(String inJson)
        {
            return (EntityDefinitionCollection)_dcs.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(inJson)));
        }

        /// <summary>
        /// The JSON key contains '@' and '.', which C# identifiers cannot hold, so DataMember's
        /// Name binds it to this property.
        /// </summary>
        [DataMember(Name = "@odata.context")]
        public String odatacontext { get; set; }

        /// <summary>
        /// The OData "value" array fills this list.
        /// </summary>
        [DataMember(Name = "value")]
        public List<EntityDefinition> EntityDefinitions { get; set; }
    }

	[DataContract]
	public class LocalizedLabel
	{
		[DataMember(Name = "Label")]
		public String Label { get; set; }

		[DataMember(Name = "LanguageCode")]
		public Int32 LanguageCode { get; set; }

		[DataMember(Name = "IsManaged")]
		public Boolean IsManaged { get; set; }

		[DataMember(Name = "MetadataId")]
		public String MetadataId { get; set; }

		[DataMember(Name = "HasChanged")]
		public Object HasChanged { get; set; }
	}

	[DataContract]
	public class ManagedBoolProperty
	{
		[DataMember(Name = "Value")]
		public Boolean Value { get; set; }

		[DataMember(Name = "CanBeChanged")]
		public Boolean CanBeChanged { get; set; }

		[DataMember(Name = "ManagedPropertyLogicalName")]
		public String ManagedPropertyLogicalName { get; set; }
	}

    [DataContract]
    public class Privilege
    {
        [DataMember(Name = "CanBeBasic")]
        public Boolean CanBeBasic { get; set; }

        [DataMember(Name = "CanBeDeep")]
        public Boolean CanBeDeep { get; set; }

        [DataMember(Name = "CanBeGlobal")]
        public Boolean CanBeGlobal { get; set; }

        [DataMember(Name = "CanBeLocal")]
        public Boolean CanBeLocal { get; set; }

        [DataMember(Name = "CanBeEntityReference")]
        public Boolean CanBeEntityReference { get; set; }

        [DataMember(Name = "CanBeParentEntityReference")]
        public Boolean CanBeParentEntityReference { get; set; }

        [DataMember(Name = "Name")]
        public String Name { get; set; }

        [DataMember(Name = "PrivilegeId")]
        public String PrivilegeId { get; set; }

        [DataMember(Name = "PrivilegeType")]
        public String PrivilegeType { get; set; }
    }
}

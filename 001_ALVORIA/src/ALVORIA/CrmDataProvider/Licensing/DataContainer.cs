using Microsoft.Xrm.Sdk;
using ALVORIA.MSGraphAPI;
using System;
using System.Linq;

namespace ALVORIA.CrmDataProvider.Licensing
{
    /// <summary>
    /// A container for an CRM user "entity" or Microsoft Azure User) Entity as retrieved within the product.
    /// </summary>
    public class DataContainer
    {
        /// <summary>
        /// Exactly one of the two fields is set by either constructor; if the argument is null the
        /// container holds no user data.
        /// </summary>
        private Entity _AppEntity;
        private User _GraphUser;

        public DataContainer(Entity inData)
        {
            this._AppEntity = inData;
        }

        public DataContainer(User inUser)
        {
            this._GraphUser = inUser;
        }

        /// <summary>
        /// Converts an Entity to a Datacontainer.
        /// </summary>
        /// <param name="ent">An Entity representing the user</param>
        /// <returns>A data container</returns>
        public static implicit operator DataContainer(Entity ent) => new DataContainer(ent);

        public bool IsGraphObject
        {
            get => this._GraphUser != null;
        }

        public User GraphUser
        {
            get => this._GraphUser;
        }

        /// <summary>
        /// Gets a value for an attribute from the internal Microsoft Dynamics CRM user data
        /// </summary>
        public ValueContainer<T> GetAttributeValue<T>(String inName)
        {
            // The CRM entity takes precedence over the Graph user when both could apply.
            if (this._AppEntity != null)
                return new ValueContainer<T>(this._AppEntity.GetAttributeValue<T>(inName));

            if (this._GraphUser != null)
                return new ValueContainer<T>(User.GetCrmLikeValue(this._GraphUser, inName));

            // With no user data held, the result wraps default(T), for example null for string or
            // 0 for int.
            return new ValueContainer<T>(default(T));

        }

        /// <summary>
        /// Determines whether or not the specified attribute has a value.
        /// </summary>
        /// <param name="inName">The attribute logical name</param>
        /// <returns>True is value exists otherwise false</returns>
        public bool Contains(string inName)
        {
            if(this._AppEntity != null)
                return this._AppEntity.Contains(inName);

            // For a Graph user this reports whether the attribute is mapped, not whether that user
            // actually has a value for it.
            return (this._GraphUser != null && User.CrmMapping.ContainsKey(inName));

        }

        /// <summary>
        /// Tries to get the attribute value from an Microsoft entity that represent a user
        /// </summary>
        public object this[string inName]
        {
            // A CRM entity indexer throws for a missing attribute, while the Graph path wraps
            // whatever mapping returns; the result type therefore differs by source.
            get => this._AppEntity != null ? this._AppEntity[inName] :
                this._GraphUser != null ? new ValueContainer<string>(User.GetCrmLikeValue(this._GraphUser, inName)) : null;
            
        }


        /// <summary>
        /// Returns the attribute value that can be set on a entity that represents a user , else the default or an empty string; null when no user data is held
        /// </summary>
        /// <param name="inName">Attribute to check</param>
        /// <returns>Attribute value as a string, the default, an empty string or null</returns>
        public String ValueOrDefault(String inName, String inDefault = "") => this._AppEntity != null ? this._AppEntity.ValueOrDefault(inName, inDefault) : 
            this._GraphUser != null ? User.GetCrmLikeValue(this._GraphUser, inName)?.ToString() ?? String.Empty : null;
        
    }
}

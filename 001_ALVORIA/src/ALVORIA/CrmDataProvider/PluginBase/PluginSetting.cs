using Microsoft.Xrm.Sdk;
using System;

namespace ALVORIA.CrmDataProvider.PluginBase
{
    /// <summary>
    /// Class to save a setting value of product plugin specific
    /// </summary>
    public class PluginSetting
    {
        public PluginSetting()
        {
        }

        #region Instance members
        private string _name;
        private string _value;
        private Guid _id = Guid.Empty;
        private PluginSettings _parent;
        #endregion Instance members

        /// <summary>
        /// Get/Set the Name property from ALVORIA_ProductSetting entity
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Get/Set the Value property from ALVORIA_ProductSetting entity
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Get/Set the Id property from ALVORIA_ProductSetting entity
        /// </summary>
        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Set the parent PluginSettings object of the Config
        /// </summary>
        public PluginSettings Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        /// <summary>
        /// Get a string with the setting info
        /// </summary>
        /// <returns>String with Name="Value"</returns>
        public override string ToString()
        {
            // A null Value counts as empty for the length check, and longer values are cut to
            // their first 40 characters to keep log lines short.
            String str = Value ?? "";
            if (str.Length > 40)
                return Name + dx.ars(-1282655965) + Value.Substring(0, 40);
            return Name + dx.ars(-1282655965) + Value;
        }

        /// <summary>
        /// Update the setting data in Crm, if the Name doesn't exist will create a setting with this Name and Value
        /// </summary>
        public Boolean Update()
        {
            try
            {
                if (this.Parent == null)
                    return false;
                if (this.Parent.SettingsID == Guid.Empty)
                    return false;
                Entity entity = null;
                // An empty Id means the setting has no record yet. A new one is created and linked
                // to the parent's product record, and the new id is stored, so a second call
                // updates instead of creating a duplicate.
                if (this.Id == Guid.Empty)
                {
                    entity = new Entity(dx.ars(-1282548236));
                    entity.Attributes.Add(dx.ars(-1282548681), this.Name);
                    entity.Attributes.Add(dx.ars(-1282551206), new Microsoft.Xrm.Sdk.EntityReference(dx.ars(-1282551206), this.Parent.SettingsID));
                    entity.Attributes.Add(dx.ars(-1282548300), this.Value);
                    this.Id = this.Parent.PluginManager.Service.Create(entity);
                }
                else
                {
                    //retrieve the setting info
                    entity = this.Parent.PluginManager.Service.Retrieve(dx.ars(-1282548236), this.Id, this.Parent.SettingColumns);
                    // Only the value column is written back. A changed Name on an existing setting
                    // is never saved.
                    entity[dx.ars(-1282548300)] = this.Value;
                    this.Parent.PluginManager.Service.Update(entity);
                }
                return true;
            }
            catch (Exception)
            { }
            return false;
        }
    }
}

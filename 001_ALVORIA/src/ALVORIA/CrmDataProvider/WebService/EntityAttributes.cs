/*
 * Holds descriptive metadata for one entity attribute as a mutable property bag: its name, type,
 * display name, description, default value, owning entity name, and the referenced and referencing
 * attribute names. It also holds flags such as custom-field, required level and create/read/update
 * validity, all kept as strings. Three ArrayList properties carry related collections, and an
 * integer node property is stored alongside them. No member validates or converts anything; every
 * property reads and writes its backing field directly.
 */
using System.Collections;
using System.DirectoryServices;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class EntityAttributes
    {
        private int _node;
        private string _name;
        private string _type;
        private string _displayName;
        private string _description;
        private string _isCustomField;
        private string _requiredLevel;
        private string _validForCreate;
        private string _validForRead;
        private string _validForUpdate;
        private string _defaultValue;
        private string _entityName;
        private string _referencedAttribute;
        private string _referencingAttribute;
        /// <summary>
        /// ArrayList is untyped, so nothing here restricts what element types go into these lists,
        /// and readers must cast each element.
        /// </summary>
        private ArrayList _picklist;
        private ArrayList _entityAttributes;
        private ArrayList _entity;

        /// <summary>
        /// Creates the three lists empty so that a new instance returns non-null lists from
        /// l_picklist, l_entityattributes and l_entity. Their setters can still replace them with
        /// null.
        /// </summary>
        public EntityAttributes()
        {
            this._picklist = new ArrayList();
            this._entityAttributes = new ArrayList();
            this._entity = new ArrayList();
        }

        public string ReferencedAttribute
        {
            get=> _referencedAttribute;

            set => _referencedAttribute = value;
        }

        public string ReferencingAttribute
        {
            get=>_referencingAttribute;

            set => _referencingAttribute = value;
        }

        public int node
        {
            get=>_node;

            set => _node = value;
        }

        public string EntityName
        {
            get=> _entityName;

            set => _entityName = value;
        }

        public ArrayList l_entity
        {
            get=>_entity;

            set => _entity = value;
        }

        public ArrayList l_entityattributes
        {
            get=>_entityAttributes;

            set => _entityAttributes = value;
        }

        public ArrayList l_picklist
        {
            get=>_picklist;

            set => _picklist = value;
        }

        public string Name
        {
            get=>_name;

            set => _name = value;
        }

        public string Type
        {
            get=>_type;

            set => _type = value;
        }

        public string DisplayName
        {
            get=>_displayName;

            set => _displayName = value;
        }

        public string Description
        {
            get=> _description;
            
            set => _description = value;
        }

        /// <summary>
        /// IsCustomField, RequiredLevel and the ValidFor properties are strings rather than bools,
        /// so callers compare text instead of testing a boolean, and no value format is enforced.
        /// </summary>
        public string IsCustomField
        {
            get=>_isCustomField;

            set => _isCustomField = value;
        }

        public string RequiredLevel
        {
            get => _requiredLevel;

            set => _requiredLevel = value;
        }

        public string ValidForCreate
        {
            get=>_validForCreate;

            set => _validForCreate = value;
        }

        public string ValidForRead
        {
            get => _validForRead;
            set => _validForRead = value;
        }

        public string ValidForUpdate
        {
            get=>_validForUpdate;

            set => _validForUpdate = value;
        }

        public string DefaultValue
        {
            get=>_defaultValue;

            set => _defaultValue = value;
        }
    }
}

/*
 * Holds one entity's metadata as plain settable properties: its names, report view name, primary
 * field and key, type code, several yes/no style flags and a list of its attributes. Nothing is
 * validated or converted, so each property returns exactly what was last assigned, null until
 * then. The constructor gives the attribute list an empty starting value.
 */
using System.Collections;

namespace ALVORIA.CrmDataProvider.WebService
{
    public class Entity
    {
        /// <summary>
        /// Starting with an empty list lets callers add attributes right away without a null check,
        /// but the l_entityattributes setter can still replace it with another list or with null.
        /// </summary>
        public Entity()
        {
            this.l_entityattributes = new ArrayList();
        }

        private string _displayname;
        public string Displayname
        {
            get { return _displayname; }
            set { _displayname = value; }
        }


        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        private string _displaycollectionname;
        public string DisplayCollectionName
        {
            get { return _displaycollectionname; }
            set { _displaycollectionname = value; }
        }


        /// <summary>
        /// The flag properties are strings rather than bools, so no parsing happens here, and a
        /// caller comparing them must match whatever exact text was stored.
        /// </summary>
        private string _iscustomentity;

        public string IsCustomEntity
        {
            get { return _iscustomentity; }
            set { _iscustomentity = value; }
        }


        private string _iscustomizable;

        public string IsCustomizable
        {
            get { return _iscustomizable; }
            set { _iscustomizable = value; }
        }


        private string _reportviewname;

        public string ReportViewName
        {
            get { return _reportviewname; }
            set { _reportviewname = value; }
        }


        private string _primaryfield;

        public string PrimaryField
        {
            get { return _primaryfield; }
            set { _primaryfield = value; }
        }

        private string _primarykey;

        public string PrimaryKey
        {
            get { return _primarykey; }
            set { _primarykey = value; }
        }


        /// <summary>
        /// The untyped ArrayList accepts any object, so the element type is not checked and readers
        /// must cast each item.
        /// </summary>
        private ArrayList _entityattributes;

        public ArrayList l_entityattributes
        {
            // The getter hands out the stored list itself, so a caller adding or removing items
            // changes this entity's attributes directly.
            get { return _entityattributes; }
            set { _entityattributes = value; }
        }

        /// <summary>
        /// The type code is kept as text, so it is not checked as a number.
        /// </summary>
        private string _objecttypecode;

        public string ObjectTypeCode
        {
            get { return _objecttypecode; }
            set { _objecttypecode = value; }
        }

        private string _isdocumentmanagementenabled;

        public string IsDocumentManagementEnabled
        {
            get { return _isdocumentmanagementenabled; }
            set { _isdocumentmanagementenabled = value; }
        }

        private string _isactivityparty;

        public string IsActivityParty
        {
            get { return _isactivityparty; }
            set { _isactivityparty = value; }
        }

        private string _canbeprimaryentityinrelationship;

        public string CanBePrimaryEntityInRelationShip
        {
            get { return _canbeprimaryentityinrelationship; }
            set { _canbeprimaryentityinrelationship = value; }
        }

        private string _canberelatedentityinrelationship;

        public string CanBeRelatedEntityinRelationShip
        {
            get { return _canberelatedentityinrelationship; }
            set { _canberelatedentityinrelationship = value; }
        }


    }
}

namespace ALVORIA.CrmDataProvider.MetaData
{
    public partial class EntityMetadataCacheItem
    {
        /// <summary>
        /// An item whose metadata is set later; the owning collection receives its events.
        /// </summary>
        public EntityMetadataCacheItem(ConnectionAbstractor inConnection, MetaDataCollection inParent)
            : base(inConnection, inParent)
        {
        }

        /// <summary>
        /// The collection that owns this item, handed on to the attribute, privilege and
        /// relationship items of the entity.
        /// </summary>
        internal MetaDataCollection ParentCollection
        {
            get { return this._parent; }
        }
    }
}

using System;

namespace ALVORIA.CrmDataProvider.MetaData
{
    public abstract class MetadataWrapper
    {
        protected ConnectionAbstractor _connection;

        public delegate void EntityEvent(MetadataWrapper inSource);

        private EntityEvent _entityUpdated;
        private EntityEvent _entityDeleted;
        private string _timeStamp;

        internal MetaDataCollection _parent;

        /// <summary>
        /// Both event fields are still null during construction, so the parent collection's deleted
        /// and updated handlers are always attached here, making the parent the first subscriber of
        /// each event; inParent must be non-null.
        /// </summary>
        public MetadataWrapper(ConnectionAbstractor inConnection, MetaDataCollection inParent)
        {
            _connection = inConnection;
            _parent = inParent;
            if (null == _entityDeleted)
            {
                add_EntityDeleted(new EntityEvent(inParent.HandleEntityDeletedEvent));
            }
            if (null == _entityUpdated)
            {
                add_EntityUpdated(new EntityEvent(inParent.HandleEntityUpdatedEvent));
            }
        }

        /// <summary>
        /// Lock-free add: takes a snapshot, combines the new handler into it, and CompareExchange
        /// stores the result only if the field still holds that snapshot; otherwise the loop
        /// retries with the newer value so concurrent adds or removes are not lost.
        /// </summary>
        internal void add_EntityUpdated(EntityEvent value)
        {
            EntityEvent _Delegate1 = _entityUpdated;
            EntityEvent _Delegate2;
            do
            {
                _Delegate2 = _Delegate1;
                EntityEvent _Delegate3 = (EntityEvent)System.Delegate.Combine(_Delegate2, value);
                _Delegate1 = System.Threading.Interlocked.CompareExchange<EntityEvent>(ref _entityUpdated, _Delegate3, _Delegate2);
            } while (_Delegate1 != _Delegate2);
        }

        /// <summary>
        /// Same compare-and-swap loop as the add; Delegate.Remove returns null when the last
        /// handler goes and leaves the list unchanged when value is not subscribed.
        /// </summary>
        internal void remove_EntityUpdated(EntityEvent value)
        {
            EntityEvent _Delegate1 = _entityUpdated;
            EntityEvent _Delegate2;
            do
            {
                _Delegate2 = _Delegate1;
                EntityEvent _Delegate3 = (EntityEvent)System.Delegate.Remove(_Delegate2, value);
                _Delegate1 = System.Threading.Interlocked.CompareExchange<EntityEvent>(ref _entityUpdated, _Delegate3, _Delegate2);
            } while (_Delegate1 != _Delegate2);
        }

        /// <summary>
        /// Same retry pattern as add_EntityUpdated, applied to the deleted event.
        /// </summary>
        internal void add_EntityDeleted(EntityEvent value)
        {
            EntityEvent _Delegate1 = _entityDeleted;
            EntityEvent _Delegate2;
            do
            {
                _Delegate2 = _Delegate1;
                EntityEvent _Delegate3 = (EntityEvent)System.Delegate.Combine(_Delegate2, value);
                _Delegate1 = System.Threading.Interlocked.CompareExchange<EntityEvent>(ref _entityDeleted, _Delegate3, _Delegate2);
            } while (_Delegate1 != _Delegate2);
        }

        /// <summary>
        /// Mirrors remove_EntityUpdated for the deleted event.
        /// </summary>
        internal void remove_EntityDeleted(EntityEvent value)
        {
            EntityEvent _Delegate1 = _entityDeleted;
            EntityEvent _Delegate2;
            do
            {
                _Delegate2 = _Delegate1;
                EntityEvent _Delegate3 = (EntityEvent)System.Delegate.Remove(_Delegate2, value);
                _Delegate1 = System.Threading.Interlocked.CompareExchange<EntityEvent>(ref _entityDeleted, _Delegate3, _Delegate2);
            } while (_Delegate1 != _Delegate2);
        }

        public string TimeStamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                _timeStamp = value;
            }
        }

        /// <summary>
        /// Verify treats a true result as a successful refresh and only then records the new server
        /// timestamp.
        /// </summary>
        public abstract bool UpdateMetadata(EntityMetadataCacheItem.eRelationType inRelationType = EntityMetadataCacheItem.eRelationType.None);

        public abstract System.Type MetaDataType { get; }

        /// <summary>
        /// Invokes every subscribed handler in subscription order, passing this wrapper as the
        /// source.
        /// </summary>
        protected virtual void RaiseDeleted()
        {
            if ((_entityDeleted != null))
            {
                _entityDeleted(this);
            }
        }

        protected virtual void RaiseUpdated()
        {
            if ((_entityUpdated != null))
            {
                _entityUpdated(this);
            }
        }

        /// <summary>
        /// Fetches the server's metadata timestamp through the connection and compares it as a
        /// string with the stored one; TimeStamp starts null, so the first call normally triggers
        /// UpdateMetadata.
        /// </summary>
        public void Verify()
        {
            var tTS = (Microsoft.Xrm.Sdk.Messages.RetrieveTimestampResponse)_connection.Execute(new Microsoft.Xrm.Sdk.Messages.RetrieveTimestampRequest());
            var tStampString = tTS.Timestamp;
            if (tStampString != TimeStamp)
            {
                // If the update fails, the old timestamp is kept, so the next Verify call sees the
                // mismatch again and retries.
                if (UpdateMetadata(EntityMetadataCacheItem.eRelationType.None))
                {
                    TimeStamp = tStampString;
                }
            }
        }
    }

    /// <summary>
    /// Adds a typed MetaData slot to the base wrapper; setting it raises neither event, so
    /// subclasses must call RaiseUpdated or RaiseDeleted themselves.
    /// </summary>
    public abstract class MetadataWrapper<T> : MetadataWrapper
    {
        private T _MetaData;

        protected MetadataWrapper(ConnectionAbstractor inConnection, MetaDataCollection inParent)
            : base(inConnection, inParent)
        {
        }

        public T MetaData
        {
            get
            {
                return _MetaData;
            }
            set
            {
                _MetaData = value;
            }
        }
    }
}

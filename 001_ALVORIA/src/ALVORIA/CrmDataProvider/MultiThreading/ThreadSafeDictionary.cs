using System.Collections.Generic;
using System.Threading;

namespace ALVORIA.CrmDataProvider.MultiThreading
{
    /// <summary>
    /// A dictionary whose reads share a lock and whose writes hold it alone.
    /// </summary>
    public class ThreadSafeDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
        private readonly ReaderWriterLockSlim locks = new ReaderWriterLockSlim();

        public bool ContainsKey(TKey key)
        {
            using (new ReadOnlyLock(locks))
                return items.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            using (new WriteLock(locks))
                items.Add(key, value);
        }

        public TValue this[TKey key]
        {
            get
            {
                using (new ReadOnlyLock(locks))
                    return items[key];
            }
        }
    }
}

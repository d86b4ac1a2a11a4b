/*
 * Takes the lock through Locks.GetWriteLock on construction and releases it in Dispose, so a using
 * block bounds the write section.
 */
using System.Threading;

namespace ALVORIA.CrmDataProvider.MultiThreading
{
    public class WriteLock : BaseLock
    {
        public WriteLock(ReaderWriterLockSlim locks) : base(locks)
        {
            Locks.GetWriteLock(_Locks);
        }

        public override void Dispose()
        {
            Locks.ReleaseWriteLock(_Locks);
        }
    }
}

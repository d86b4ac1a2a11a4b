/*
 * Takes the lock through Locks.GetReadLock when constructed and frees it in Dispose, so a using
 * block bounds the held section.
 */
using System.Threading;

namespace ALVORIA.CrmDataProvider.MultiThreading
{
    public class ReadLock : BaseLock
    {
        public ReadLock(ReaderWriterLockSlim locks) : base(locks)
        {

            Locks.GetReadLock(_Locks);
        }

        public override void Dispose()
        {
            Locks.ReleaseReadLock(_Locks);
        }
    }
}

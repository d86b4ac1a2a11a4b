/*
 * Calls Locks.GetReadOnlyLock on the given ReaderWriterLockSlim when built and
 * Locks.ReleaseReadOnlyLock when disposed, pairing them through using.
 */
using System.Threading;

namespace ALVORIA.CrmDataProvider.MultiThreading
{
    public class ReadOnlyLock : BaseLock
    {
        public ReadOnlyLock(ReaderWriterLockSlim locks) : base(locks)
        {
            Locks.GetReadOnlyLock(_Locks);
        }

        public override void Dispose()
        {
            Locks.ReleaseReadOnlyLock(_Locks);
        }
    }
}

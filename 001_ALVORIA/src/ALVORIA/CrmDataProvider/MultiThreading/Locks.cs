using System.Threading;

namespace ALVORIA.CrmDataProvider.MultiThreading
{
    /// <summary>
    /// Takes and releases the modes of a ReaderWriterLockSlim for the lock classes: a read lock
    /// may be upgraded to a write lock (one holder at a time), a read-only lock is shared, a write
    /// lock is exclusive.
    /// </summary>
    public static class Locks
    {
        public static void GetReadLock(ReaderWriterLockSlim locks)
        {
            locks.EnterUpgradeableReadLock();
        }

        public static void ReleaseReadLock(ReaderWriterLockSlim locks)
        {
            if (locks.IsUpgradeableReadLockHeld)
                locks.ExitUpgradeableReadLock();
        }

        public static void GetReadOnlyLock(ReaderWriterLockSlim locks)
        {
            locks.EnterReadLock();
        }

        public static void ReleaseReadOnlyLock(ReaderWriterLockSlim locks)
        {
            if (locks.IsReadLockHeld)
                locks.ExitReadLock();
        }

        public static void GetWriteLock(ReaderWriterLockSlim locks)
        {
            locks.EnterWriteLock();
        }

        public static void ReleaseWriteLock(ReaderWriterLockSlim locks)
        {
            if (locks.IsWriteLockHeld)
                locks.ExitWriteLock();
        }
    }
}

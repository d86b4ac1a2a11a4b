/*
 * Holds the ReaderWriterLockSlim that a derived lock scope takes and, through the abstract
 * Dispose, gives back.
 */
using System;
using System.Threading;

namespace ALVORIA.CrmDataProvider.MultiThreading
{
    public abstract class BaseLock : IDisposable
    {
        protected ReaderWriterLockSlim _Locks;

        public abstract void Dispose();

        public BaseLock(ReaderWriterLockSlim locks)
        {
            _Locks = locks;
        }
    }
}

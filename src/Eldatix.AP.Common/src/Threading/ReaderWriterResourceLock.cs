/*
 * Gives each resource name its own recursive ReaderWriterLockSlim, created on first use and
 * dropped once every caller that entered has exited. Each record counts its users: every Enter or
 * TryEnter adds one before blocking, and each Exit or failed TryEnter removes one. A record
 * therefore stays while any thread holds or waits for it. Calls for one name must be paired, each
 * Enter followed by the matching Exit on the same thread.
 */
using System.Collections.Generic;
using System.Threading;

namespace Eldatix.AP.Common.Threading
{
    /// <summary>
    ///     recursion ReaderWriterLockSlim for resource
    /// </summary>
    public sealed class ReaderWriterResourceLock
    {
        /// <summary>
        /// The timeout for the TryEnter overloads that take none. It starts at 0, so those calls
        /// return at once unless it's set; -1 waits without limit.
        /// </summary>
        public int MillisecondsTimeout;

        private readonly Dictionary<string, LockRecord> _resourceDictionary =
            new Dictionary<string, LockRecord>();

        /// <summary>
        ///     dispose resource
        /// </summary>
        public void Dispose()
        {
            lock (_resourceDictionary)
            {
                foreach (var lockRecord in _resourceDictionary.Values)
                {
                    // Disposes the locks but leaves their records in the dictionary.
                    lockRecord.LockerSlim.Dispose();
                }
            }
        }

        /// <summary>
        ///     ReaderLock.EnterReadLock();
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        public void EnterReadLock(string resourceName)
        {
            var lockRecord = GetOrCreateResourceLock(resourceName);
            // The wait happens outside the dictionary lock, so a blocked caller doesn't stall
            // other names. The counter was raised first, so a concurrent Exit can't remove this
            // record while the caller waits.
            lockRecord.LockerSlim.EnterReadLock();
        }

        private LockRecord GetOrCreateResourceLock(string resourceName)
        {
            LockRecord lockRecord = null;

            lock (_resourceDictionary)
            {
                if (!_resourceDictionary.TryGetValue(resourceName, out lockRecord))
                {
                    lockRecord = new LockRecord();

                    _resourceDictionary.Add(resourceName, lockRecord);
                }

                // Raised on every request, including recursive ones by the same thread. Example: A
                // takes write on "x" (count 1), B asks to read "x" (count 2) and blocks, A exits
                // (count 1, record kept), then B reads and exits (count 0, record removed).
                lockRecord.UsageCounter++;
            }

            return lockRecord;
        }

        /// <summary>
        ///     ReaderLock.ExitReadLock();
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        public void ExitReadLock(string resourceName)
        {
            lock (_resourceDictionary)
            {
                // Throws KeyNotFoundException if the name has no record, for example after an
                // extra Exit.
                var lockRecord = _resourceDictionary[resourceName];

                // Exits only if this thread holds a read lock, but the counter drops either way.
                if (lockRecord.LockerSlim.IsReadLockHeld)
                {
                    lockRecord.LockerSlim.ExitReadLock();
                }

                lockRecord.UsageCounter--;

                if (lockRecord.UsageCounter <= 0)
                {
                    _resourceDictionary.Remove(resourceName);
                }
            }
        }

        /// <summary>
        ///     WriterLock.EnterWriteLock();
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        public void EnterWriteLock(string resourceName)
        {
            var lockRecord = GetOrCreateResourceLock(resourceName);
            lockRecord.LockerSlim.EnterWriteLock();
        }

        /// <summary>
        ///     WriterLock.ExitWriteLock();
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        public void ExitWriteLock(string resourceName)
        {
            lock (_resourceDictionary)
            {
                var lockRecord = _resourceDictionary[resourceName];

                if (lockRecord.LockerSlim.IsWriteLockHeld)
                {
                    lockRecord.LockerSlim.ExitWriteLock();
                }

                lockRecord.UsageCounter--;

                if (lockRecord.UsageCounter <= 0)
                {
                    _resourceDictionary.Remove(resourceName);
                }
            }
        }

        /// <summary>
        ///     UpgradeableReaderLock.EnterUpgradeableReadLock();
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        public void EnterUpgradeableReadLock(string resourceName)
        {
            var lockRecord = GetOrCreateResourceLock(resourceName);
            lockRecord.LockerSlim.EnterUpgradeableReadLock();
        }

        /// <summary>
        ///     UpgradeableReaderLock.ExitUpgradeableReadLock();
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        public void ExitUpgradeableReadLock(string resourceName)
        {
            lock (_resourceDictionary)
            {
                var lockRecord = _resourceDictionary[resourceName];

                // The order is read, then write, then upgradeable, because ReaderWriterLockSlim
                // needs the write lock released before the upgradeable lock it was upgraded from.
                if (lockRecord.LockerSlim.IsReadLockHeld)
                {
                    lockRecord.LockerSlim.ExitReadLock();
                }

                if (lockRecord.LockerSlim.IsWriteLockHeld)
                {
                    lockRecord.LockerSlim.ExitWriteLock();
                }

                if (lockRecord.LockerSlim.IsUpgradeableReadLockHeld)
                {
                    lockRecord.LockerSlim.ExitUpgradeableReadLock();
                }

                lockRecord.UsageCounter--;

                if (lockRecord.UsageCounter <= 0)
                {
                    _resourceDictionary.Remove(resourceName);
                }
            }
        }

        public bool TryEnterReadLock(string resourceName)
        {
            return TryEnterReadLock(resourceName, MillisecondsTimeout);
        }

        public bool TryEnterWriteLock(string resourceName)
        {
            return TryEnterWriteLock(resourceName, MillisecondsTimeout);
        }

        public bool TryEnterReadLock(string resourceName, int millisecondsTimeout)
        {
            var lockRecord = GetOrCreateResourceLock(resourceName);

            var result = lockRecord.LockerSlim.TryEnterReadLock(millisecondsTimeout);

            if (!result)
            {
                // The failed attempt still raised the counter, so it is lowered here to keep the
                // count matched to real holders and waiters.
                RemoveResourceLockIfPossible(resourceName);
            }

            return result;
        }

        public bool TryEnterWriteLock(string resourceName, int millisecondsTimeout)
        {
            var lockRecord = GetOrCreateResourceLock(resourceName);

            var result = lockRecord.LockerSlim.TryEnterWriteLock(millisecondsTimeout);

            if (!result)
            {
                RemoveResourceLockIfPossible(resourceName);
            }

            return result;
        }

        private void RemoveResourceLockIfPossible(string resourceName)
        {
            lock (_resourceDictionary)
            {
                var lockRecord = _resourceDictionary[resourceName];

                lockRecord.UsageCounter--;

                // Removes the record only at exactly zero, while the Exit methods remove it at
                // zero or below.
                if (lockRecord.UsageCounter == 0)
                {
                    _resourceDictionary.Remove(resourceName);
                }
            }
        }

        private sealed class LockRecord
        {
            internal readonly ReaderWriterLockSlim LockerSlim;
            internal int UsageCounter;

            public LockRecord()
            {
                // Recursion support lets one thread enter the same name more than once; each entry
                // needs its own Exit.
                LockerSlim = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            }
        }
    }
}

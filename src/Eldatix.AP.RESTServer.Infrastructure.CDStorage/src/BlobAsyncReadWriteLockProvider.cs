/*
 * Hands out one async reader/writer lock per blob, keyed by account, container and blob name, and
 * keeps it in a shared dictionary only while someone uses it. EnterLock finds or creates the entry
 * and raises its count under a plain monitor, then takes the Nito.AsyncEx reader or writer lock.
 * It wraps that lock in an AsyncLockScope whose Dispose calls ExitLock and then releases the lock.
 * Every scope must be disposed, or the entry's count never drops and the entry stays in the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nito.AsyncEx;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage
{
    public class BlobAsyncReadWriteLockProvider
    {
        /// <summary>
        /// Single shared instance, so every caller for the same blob key finds the same lock entry.
        /// </summary>
        public static BlobAsyncReadWriteLockProvider Instance { get; } = new BlobAsyncReadWriteLockProvider();

        private readonly object _dictionaryLock = new object();
        /// <summary>
        /// Maps a record id to its lock and the number of scopes that are waiting on it or holding
        /// it.
        /// </summary>
        private readonly Dictionary<string, RecordLock> _dictionary = new Dictionary<string, RecordLock>();

        private BlobAsyncReadWriteLockProvider() { }

        public AsyncLockScope ReadLock(BlobRef blobRef, CancellationToken cancellationToken)
        {
            return EnterLock(LockType.Read, GetRecordId(blobRef), cancellationToken);
        }
        public AsyncLockScope WriteLock(BlobRef blobRef, CancellationToken cancellationToken)
        {
            return EnterLock(LockType.Write, GetRecordId(blobRef), cancellationToken);
        }

        /// <summary>
        /// Builds the key from the three names, for example account "a", container "c" and blob
        /// "x.json" give "a|c|x.json".
        /// </summary>
        private string GetRecordId(BlobRef blobRef) => $"{blobRef.AccountName}|{blobRef.ContainerName}|{blobRef.BlobName}";

        private AsyncLockScope EnterLock(LockType lockType, string id, CancellationToken cancellationToken)
        {
            RecordLock recordLock;
            // Lookup, creation and count increment happen together under the monitor, so two
            // callers for a new id can't each create a separate lock.
            lock (_dictionaryLock)
            {
                recordLock = GetRecordLock(id);
                if (recordLock == null)
                {
                    recordLock = new RecordLock(new AsyncReaderWriterLock());
                    _dictionary.Add(id, recordLock);
                }

                // The count is raised before waiting, so ExitLock from another scope can't remove
                // an entry that a caller is still about to wait on.
                recordLock.Count++;
            }

            // Waiting on the reader/writer lock happens outside the monitor, so a blocked caller
            // doesn't stop lock requests for other ids.
            switch (lockType)
            {
                case LockType.Read:
                    return new AsyncLockScope(ExitLock, recordLock.AsyncLock.ReaderLock(cancellationToken), id);
                case LockType.Write:
                    return new AsyncLockScope(ExitLock, recordLock.AsyncLock.WriterLock(cancellationToken), id);
                default:
                    throw new ArgumentOutOfRangeException("lockType", lockType, null);
            }
        }
        /// <summary>
        /// Lowers the entry's count and removes the entry at zero; an id with no entry is ignored.
        /// </summary>
        internal void ExitLock(string recordId)
        {
            lock (_dictionaryLock)
            {
                var recordLock = GetRecordLock(recordId);
                if (recordLock != null)
                {
                    recordLock.Count--;
                    if (recordLock.Count <= 0)
                    {
                        _dictionary.Remove(recordId);
                    }
                }
            }
        }
        private RecordLock GetRecordLock(string id)
        {
            RecordLock recordLock;
            _dictionary.TryGetValue(id, out recordLock);
            return recordLock;
        }

        private class RecordLock
        {
            internal readonly AsyncReaderWriterLock AsyncLock;
            internal int Count;

            public RecordLock(AsyncReaderWriterLock asyncLock)
            {
                AsyncLock = asyncLock;
            }
        }

        private enum LockType
        {
            Read,
            Write
        }

        public class AsyncLockScope : IDisposable
        {
            private readonly Action<string> _exitLockAction;
            private readonly IDisposable _asyncLock;
            private readonly string _recordId;

            public AsyncLockScope(Action<string> exitLockAction, IDisposable asyncLock, string recordId)
            {
                if (asyncLock == null)
                {
                    throw new ArgumentNullException("asyncLock");
                }
                if (recordId == null)
                {
                    throw new ArgumentNullException("recordId");
                }

                _exitLockAction = exitLockAction;
                _asyncLock = asyncLock;
                _recordId = recordId;
            }

            /// <summary>
            /// The dictionary count is lowered first, then the reader or writer lock is released.
            /// </summary>
            public void Dispose()
            {
                _exitLockAction.Invoke(_recordId);
                _asyncLock?.Dispose();
            }
        }
    }
}

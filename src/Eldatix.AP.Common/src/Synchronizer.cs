/*
 * Hands out one lock object per key, creating it on first request. Callers lock on
 * synchronizer[key] to serialize their work on that key.
 */
using System.Collections.Generic;

namespace Eldatix.AP.Common
{
    public class Synchronizer<T>
    {
        private Dictionary<T, object> locks;
        private readonly object myLock;

        public Synchronizer()
        {
            locks = new Dictionary<T, object>();
            myLock = new object();
        }

        public object this[T index]
        {
            get
            {
                lock (myLock)
                {
                    if (locks.TryGetValue(index, out var lockObj))
                    {
                        return lockObj;
                    }

                    lockObj = new object();
                    // Entries are never removed, so the dictionary grows with every distinct key.
                    // A null key throws from the Dictionary.
                    locks[index] = lockObj;
                    return lockObj;
                }
            }
        }
    }
}

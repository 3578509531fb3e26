/*
 * Runs an action while holding a lock for each key in a list, so actions that share any key never
 * overlap. Keys are sorted with the given comparer before locking, so every caller takes shared
 * locks in the same order. This prevents two callers with overlapping keys from deadlocking each
 * other.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Eldatix.AP.Common.Threading
{
    public class MultiKeySynchronizeAccessControlManager<T>
    {
        private readonly IComparer<T> comparer;
        private readonly ConcurrentDictionary<T, KeyHole> fileAccessLockerDict;

        public MultiKeySynchronizeAccessControlManager(
            IComparer<T> comparer)
        {
            this.comparer = comparer;
            fileAccessLockerDict = new ConcurrentDictionary<T, KeyHole>();
        }

        public void RunSynchronized(
            List<T> syncKeys,
            Action action)
        {
            // With no keys, the action runs without any locking.
            if (syncKeys.Count == 0)
            {
                action();
                return;
            }

            var sortedKeyes = SortKeys(syncKeys);

            var keyChain = CreateLockChain(sortedKeyes);

            keyChain.Lock(action);
        }

        private KeyHoleLock CreateLockChain(List<T> sortedKeyes)
        {
            KeyHoleLock firstKeyLock = new KeyHoleLock(GetKeyHoleForKey(sortedKeyes[0]));

            var currentKeyHole = firstKeyLock;

            for (int i = 1; i < sortedKeyes.Count; i++)
            {
                var nextKeyHole = new KeyHoleLock(GetKeyHoleForKey(sortedKeyes[i]));

                currentKeyHole.AddNextKeyHole(nextKeyHole);

                currentKeyHole = nextKeyHole;
            }

            return firstKeyLock;
        }

        private KeyHole GetKeyHoleForKey(T key)
        {
            // Equal keys get the same KeyHole across calls, and entries are never removed. A key
            // listed twice is locked twice on the same object, which a monitor allows from one
            // thread.
            return fileAccessLockerDict.GetOrAdd(key, _ => new KeyHole());
        }

        private List<T> SortKeys(List<T> keys)
        {
            var sortedKeys = new List<T>(keys);
            sortedKeys.Sort(comparer);
            return sortedKeys;
        }
    }
}

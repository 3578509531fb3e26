/*
 * Links lock targets into a chain and runs an action while holding every lock in it. The locks are
 * taken from first to last.
 */
using System;

namespace Eldatix.AP.Common.Threading
{
    internal class KeyHoleLock
    {
        private readonly KeyHole keyHole;
        private KeyHoleLock next;

        public KeyHoleLock(KeyHole keyHole)
        {
            this.keyHole = keyHole;
        }

        public void AddNextKeyHole(KeyHoleLock keyhole)
        {
            next = keyhole;
        }

        public void Lock(Action action)
        {
            // Each lock is held until the nested call returns, so the locks are released in
            // reverse order, and the action runs only after all of them are held.
            lock (keyHole)
            {
                if (next != null)
                {
                    next.Lock(action);
                }
                else
                {
                    action();
                }
            }
        }
    }
}

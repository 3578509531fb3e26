using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    internal class RetrayHandler
    {
        /// <summary>
        /// Calls the action up to tries times until it returns non-null. Waits grow linearly, e.g.
        /// tries 3 and delay 200 wait 200 then 400 ms, with no wait after the last try. tries &lt;=
        /// 0 returns null without calling. Thread.Sleep blocks the calling thread.
        /// </summary>
        public static async Task<T> TryCommand<T>(int tries, int delay, Func<Task<T>> machineAction,
            Action<string, bool> logger, [CallerMemberName] string method = null) where T : class
        {
            int delayCount = 1;
            while (tries > 0)
            {
                T value = await machineAction();
                if (value != null) return value;

                tries--;

                if (tries > 0) //wait before next try
                {
                    var sleep = delay * (delayCount++);
                    logger?.Invoke($"Retrying '{method}' in {sleep}ms. Remaining tries: {tries}", false);
                    Thread.Sleep(sleep);
                }
            }

            return null;
        }

        /// <summary>
        /// Same rule for a bool result, returning false once all tries fail. Exceptions from the
        /// action are not retried.
        /// </summary>
        public static async Task<bool> TryCommand(int tries, int delay, Func<Task<bool>> machineAction,
            Action<string, bool> logger, [CallerMemberName] string method = null)
        {
            int delayCount = 1;
            while (tries > 0)
            {
                if (await machineAction()) return true;

                tries--;

                if (tries > 0) //wait before next try
                {
                    var sleep = delay * (delayCount++);
                    logger?.Invoke($"Retrying '{method}' in {sleep}ms. Remaining tries: {tries}", false);
                    Thread.Sleep(sleep);
                }
            }

            return false;
        }
    }
}

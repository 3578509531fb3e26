using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    internal class RetrayHandler
    {
        /// <summary>
        /// Calls the action up to retry times until it returns non-null. Waits grow linearly, e.g.
        /// retry 3 and sleepMilliseconds 200 wait 200 then 400 ms, with no wait after the last try. retry &lt;=
        /// 0 returns null without calling. Thread.Sleep blocks the calling thread.
        /// </summary>
        public static async Task<T> TryCommand<T>(int retry, int sleepMilliseconds, Func<Task<T>> action,
            Action<string, bool> log, [CallerMemberName] string name = null) where T : class
        {
            int delayCount = 1;
            while (retry > 0)
            {
                T value = await action();
                if (value != null) return value;

                retry--;

                if (retry > 0) //wait before next try
                {
                    var sleep = sleepMilliseconds * (delayCount++);
                    log?.Invoke($"Retrying '{name}' in {sleep}ms. Remaining retry: {retry}", false);
                    Thread.Sleep(sleep);
                }
            }

            return null;
        }

        /// <summary>
        /// Same rule for a bool result, returning false once all retry fail. Exceptions from the
        /// action are not retried.
        /// </summary>
        public static async Task<bool> TryCommand(int retry, int sleepMilliseconds, Func<Task<bool>> action,
            Action<string, bool> log, [CallerMemberName] string name = null)
        {
            int delayCount = 1;
            while (retry > 0)
            {
                if (await action()) return true;

                retry--;

                if (retry > 0) //wait before next try
                {
                    var sleep = sleepMilliseconds * (delayCount++);
                    log?.Invoke($"Retrying '{name}' in {sleep}ms. Remaining retry: {retry}", false);
                    Thread.Sleep(sleep);
                }
            }

            return false;
        }
    }
}

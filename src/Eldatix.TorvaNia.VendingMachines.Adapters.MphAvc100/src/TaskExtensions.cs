using System;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.VendingMachines.Adapters.MphAvc100
{
    /// <summary>
    /// Runs clean-up after a task whatever its outcome.
    /// </summary>
    internal static class TaskExtensions
    {
        /// <summary>
        /// The result (or the fault) is what the clean-up returns; it usually awaits the task.
        /// </summary>
        public static async Task<TResult> Finally<TResult>(this Task<TResult> task, Func<Task<TResult>, Task<TResult>> finallyAction)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch
            {
            }

            return await finallyAction(task).ConfigureAwait(false);
        }

        /// <summary>
        /// After the clean-up, the task's own fault or cancellation is passed on.
        /// </summary>
        public static async Task Finally(this Task task, Func<Task, Task> finallyAction)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch
            {
            }

            await finallyAction(task).ConfigureAwait(false);
            await task.ConfigureAwait(false);
        }
    }
}

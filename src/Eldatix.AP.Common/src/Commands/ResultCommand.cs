/*
 * Chain step that, when run through IExecResultCommand, executes the chain and then returns the
 * value produced by the supplied function.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;
    using global::System.Threading.Tasks;

    public class ResultCommand<TResult> : SuccessorHandlerCommand, IExecResultCommand<TResult>
    {
        private Func<TResult> getResultFromContext;

        public ResultCommand(Func<TResult> getResultFromContext)
        {
            this.getResultFromContext = getResultFromContext;
        }

        protected override void OnExecute()
        {
        }

        /// <summary>
        /// Explicit implementation, reachable only through the interface type; the class's own
        /// Execute returns nothing.
        /// </summary>
        TResult IExecResultCommand<TResult>.Execute()
        {
            base.Execute();
            return getResultFromContext();
        }

        async Task<TResult> IExecResultCommand<TResult>.ExecuteAsync()
        {
            return await Task.Factory.StartNew(() =>
            {
                // The cast selects the explicit Execute, which runs on a thread-pool task.
                return ((IExecResultCommand<TResult>)this).Execute();
            });
        }
    }
}

/*
 * Chain step that blocks until every recorded background task ends, then rethrows one captured
 * exception so failures surface in the chain.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;
    using global::System.Linq;
    using global::System.Threading.Tasks;

    public class WaitForAllAsynchronousCommand : SuccessorHandlerCommand
    {
        private readonly IAsyncCommandContext context;

        public WaitForAllAsynchronousCommand(IAsyncCommandContext context)
        {
            this.context = context;
        }

        protected override void OnExecute()
        {
            // wait for all parallel commands
            Task.WaitAll(context.Tasks.ToArray());

            Exception ex;
            // Only one exception is dequeued and thrown; any others stay in the queue.
            if (context.Exceptions.Count > 0 && context.Exceptions.TryDequeue(out ex))
            {
                throw ex;
            }
        }
    }
}

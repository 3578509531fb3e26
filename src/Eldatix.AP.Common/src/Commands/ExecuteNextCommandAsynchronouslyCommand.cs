/*
 * Chain step that starts another command on a thread-pool task and moves on to its own successor
 * without waiting.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;
    using global::System.Threading.Tasks;

    public class ExecuteNextCommandAsynchronouslyCommand : SuccessorHandlerCommand
    {
        private readonly IAsyncCommandContext context;
        private readonly IExecCommand command;

        public ExecuteNextCommandAsynchronouslyCommand(IAsyncCommandContext context, IExecCommand command)
        {
            this.context = context;
            this.command = command;
        }

        protected override void OnExecute()
        {
            // Exceptions are caught inside the task and queued in the shared context, where
            // WaitForAllAsynchronousCommand can rethrow them later.
            var task = Task.Factory.StartNew(() =>
            {
                try
                {
                    command.Execute();
                }
                catch (Exception e)
                {
                    context.Exceptions.Enqueue(e);
                }
            });
            // Recording the task is what lets that later step wait for it.
            context.Tasks.Add(task);
        }
    }
}

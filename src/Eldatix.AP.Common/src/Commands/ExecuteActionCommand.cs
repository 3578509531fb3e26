/*
 * Chain step whose own work is the supplied action; if the action throws, the successor is skipped
 * and the exception propagates.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;

    public class ExecuteActionCommand : SuccessorHandlerCommand
    {
        private readonly Action action;

        public ExecuteActionCommand(Action action)
        {
            this.action = action;
        }

        protected override void OnExecute()
        {
            action();
        }
    }
}

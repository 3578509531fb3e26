/*
 * Chain step that stops the chain when its condition is true.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;

    public class StopProcessingOnConditionCommand : SuccessorHandlerCommand
    {
        private readonly Func<bool> stopCondition;

        public StopProcessingOnConditionCommand(Func<bool> stopCondition)
        {
            this.stopCondition = stopCondition;
        }

        protected override void OnExecute()
        {
            // The condition is re-evaluated on each run, so a false result re-enables the
            // successor after an earlier stop.
            enableSuccessorCall = !stopCondition();
        }
    }
}

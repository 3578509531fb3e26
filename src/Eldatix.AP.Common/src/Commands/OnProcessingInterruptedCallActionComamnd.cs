/*
 * Chain step that runs the rest of the chain, then invokes one of two optional callbacks depending
 * on whether some later step turned off its successor call.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;

    public class OnProcessingInterruptedCallActionComamnd : SuccessorHandlerCommand
    {
        private readonly Action onInterruptedAction;
        private readonly Action onNotInterruptedAction;

        public OnProcessingInterruptedCallActionComamnd(Action onInterruptedAction, Action onNotInterruptedAction)
        {
            this.onInterruptedAction = onInterruptedAction;
            this.onNotInterruptedAction = onNotInterruptedAction;
        }

        public override void Execute()
        {
            base.Execute();
            // The check comes after base.Execute so the flags reflect this run. With this→A→Stop→B
            // and Stop's condition true, Stop's flag is false, so onInterruptedAction runs; a null
            // callback is skipped.
            if (FindIfCallNextCommandWasInterrupted())
            {
                if (onInterruptedAction != null)
                {
                    onInterruptedAction();
                }
            }
            else
            {
                if (onNotInterruptedAction != null)
                {
                    onNotInterruptedAction();
                }
            }
        }

        private bool FindIfCallNextCommandWasInterrupted()
        {
            // Walks the Successor links, casting each node to SuccessorHandlerCommand, so every
            // later node must derive from it; the first disabled flag ends the walk.
            var currentCommand = (SuccessorHandlerCommand)this;
            while (currentCommand.Successor != null)
            {
                currentCommand = (SuccessorHandlerCommand)currentCommand.Successor;
                if (!currentCommand.IsEnableSuccessorCall)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnExecute()
        {
        }
    }
}

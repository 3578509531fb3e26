/*
 * Chain step that runs all later commands inside a try block, hands any exception to a callback,
 * and rethrows it only when propagateEx is true.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;

    public class OnExceptionCommand : SuccessorHandlerCommand
    {
        private readonly Action<Exception> onExceptionAction;
        private bool propagateEx;

        public OnExceptionCommand(bool propagateEx, Action<Exception> onExceptionAction)
        {
            this.propagateEx = propagateEx;
            this.onExceptionAction = onExceptionAction;
        }

        public override void Execute()
        {
            try
            {
                base.Execute();
            }
            catch (Exception e)
            {
                onExceptionAction(e);
                // With propagateEx false the exception is swallowed and Execute returns normally.
                if (this.propagateEx)
                {
                    throw;
                }
            }
        }

        protected override void OnExecute()
        {
        }
    }
}

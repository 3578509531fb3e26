/*
 * Chain step that runs a callback after all later commands, whether they finish or throw; the
 * catch only rethrows, so exceptions still reach the caller after the callback has run.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;

    public class OnFinallyCommand : SuccessorHandlerCommand
    {
        private readonly Action onFinally;

        public OnFinallyCommand(Action onFinally)
        {
            this.onFinally = onFinally;
        }

        public override void Execute()
        {
            try
            {
                base.Execute();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                onFinally();
            }
        }

        protected override void OnExecute()
        {
        }
    }
}

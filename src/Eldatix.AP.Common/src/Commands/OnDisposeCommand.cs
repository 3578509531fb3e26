/*
 * Chain step that, once its whole downstream chain finishes or throws, disposes a list of
 * disposables starting with the last one.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;

    public class OnDisposeCommand : SuccessorHandlerCommand
    {
        private readonly Func<List<IDisposable>> getDisposable;

        public OnDisposeCommand(Func<List<IDisposable>> getDisposable)
        {
            this.getDisposable = getDisposable;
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
                // The list is fetched only here, so items added by downstream commands during the
                // run are included; for [connection, transaction] the transaction is disposed
                // first.
                foreach (var item in Enumerable.Reverse(getDisposable()))
                    item.Dispose();
            }
        }

        protected override void OnExecute()
        {
        }
    }
}

/*
 * Base for chain nodes: Execute runs the node's own work through a replaceable decorator, then
 * runs the successor if one is set and the flag allows it. Because each successor runs inside its
 * predecessor's Execute, a subclass that wraps base.Execute in try/catch/finally covers every
 * later node.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;
    using global::System.Threading.Tasks;

    public abstract class SuccessorHandlerCommand : ICommandHandler
    {
        /// <summary>
        /// True by default; a subclass sets it to false to end the chain at this node.
        /// </summary>
        protected bool enableSuccessorCall;

        protected SuccessorHandlerCommand()
        {
            enableSuccessorCall = true;
            // The default decorator simply invokes the work.
            OnExecuteDecorator = (x, y) => x();
        }

        public bool IsEnableSuccessorCall
        {
            get
            {
                return enableSuccessorCall;
            }
        }

        public IExecCommand Successor { get; private set; }

        public Action<Action, IExecCommand> OnExecuteDecorator { get; set; }

        protected abstract void OnExecute();

        public virtual void Execute()
        {
            DecoratedOnExecute();
            TryCallSuccessor();
        }

        public async Task ExecuteAsync()
        {
            await Task.Factory.StartNew(() =>
            {
                Execute();
            });
        }

        public void ExecuteFireAndForget()
        {
            // The task is not kept, so its exceptions are never observed by the caller.
            Task.Factory.StartNew(() =>
            {
                Execute();
            });
        }

        protected void TryCallSuccessor()
        {
            if (Successor != null && enableSuccessorCall)
            {
                Successor.Execute();
            }
        }

        private void DecoratedOnExecute()
        {
            OnExecuteDecorator(OnExecute, (IExecCommand)this);
        }

        public void SetSuccessor(IExecCommand successor)
        {
            Successor = successor;
        }
    }
}

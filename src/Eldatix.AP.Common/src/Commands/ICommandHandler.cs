/*
 * Chain node contract: executable, with a settable successor and a decorator wrapping its own
 * work.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;

    public interface ICommandHandler : IExecCommand, ISuccessorInfo
    {
        void SetSuccessor(IExecCommand successor);

        Action<Action, IExecCommand> OnExecuteDecorator { get; set; }
    }
}

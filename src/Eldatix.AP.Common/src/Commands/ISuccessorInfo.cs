/*
 * Read-only access to the next command a chain node runs.
 */
namespace Eldatix.AP.Common.Commands
{
    public interface ISuccessorInfo
    {
        IExecCommand Successor { get; }
    }
}

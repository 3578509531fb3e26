/*
 * A self-referencing generic: each result exposes a command that yields the next result of its own
 * type.
 */
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public interface IRecursiveWorkflowResult<T> where T :IRecursiveWorkflowResult<T>
    {
        IExecResultCommand<T> NextWorkflow { get; }
    }
}

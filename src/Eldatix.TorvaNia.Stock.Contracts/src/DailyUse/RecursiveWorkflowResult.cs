/*
 * Minimal IRecursiveWorkflowResult that carries only an optional command for the next workflow
 * step; the parameterless constructor chains here with null, leaving that command unset.
 */
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public class RecursiveWorkflowResult : IRecursiveWorkflowResult<RecursiveWorkflowResult>
    {
        public RecursiveWorkflowResult() : this(null)
        {
        }

        public RecursiveWorkflowResult(IExecResultCommand<RecursiveWorkflowResult> nextWorkflow)
        {
            NextWorkflow = nextWorkflow;
        }

        public IExecResultCommand<RecursiveWorkflowResult> NextWorkflow { get; set; }
    }
}

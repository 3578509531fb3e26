using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers
{
    /// <summary>
    /// Entity events that re-materialize the cost allocations of the changed entities; the import services switch
    /// it off with GetDisabler while they write many rows.
    /// </summary>
    public interface IMaterializeCostAllocationsHandler : IEntityOperationEventsHandler
    {
    }
}

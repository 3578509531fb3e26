using Eldatix.TorvaNia.Application.Workflows.Tasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal sealed partial class SynchronizeChangesTask : AsyncWorkflowTask
    {
    }
}

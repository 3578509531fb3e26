/*
 * Bundles the pick, cost-allocation and returned-quantity storages already held on the shared
 * upload context into a single picks synchronization context, and assigns it back to that context.
 * It reads the storages when it runs, so it captures whatever was stored there before then.
 */
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal sealed class CreateSfiPicksSynchronizationContextCommand : RetrySuccessorHandlerCommand
    {
        private readonly UploadPicksContext _context;

        public CreateSfiPicksSynchronizationContextCommand(UploadPicksContext context)
        {
            _context = context;
        }

        protected override void OnExecute()
        {
            // Argument order is picks, then cost allocations, then returned quantities; swapping
            // storages of compatible types would not fail here.
            _context.SynchronizationContext =
                new SfiPicksSynchronizationDataTransferContext(_context.PickStorage, _context.PickCostAllocationStorage, _context.ReturnedQuantityStorage);
        }
    }
}

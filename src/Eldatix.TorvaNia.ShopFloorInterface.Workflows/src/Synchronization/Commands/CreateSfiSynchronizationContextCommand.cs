/*
 * Packs the thirteen storages held on the shared domain upload context into one synchronization
 * context and assigns it back to that same context. It reads the storages when it runs, so they
 * need to be filled before this command executes.
 */
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class CreateSfiSynchronizationContextCommand : RetrySuccessorHandlerCommand
    {
        private readonly UploadDomainContext _context;

        public CreateSfiSynchronizationContextCommand(UploadDomainContext context)
        {
            _context = context;
        }

        protected override void OnExecute()
        {
            // The constructor takes its arguments by position, so this order must match its
            // parameter list.
            _context.SynchronizationContext = new SfiSynchronizationDataTransferContext(
                _context.StockLocationsStorage, 
                _context.ItemLocationQuantityStorage, 
                _context.ItemDeviceAssignmentStorage, 
                _context.ItemLocationAssignmentStorage, 
                _context.ItemActionQuantitiesStorage,
                _context.SerializedItemStorage,
                _context.SerializedItemInstanceCommentStorage,
                _context.CodeEntityStorage,
                _context.UserKeyStorage,
                _context.ItemActionListStorage,
                _context.ItemActionStorage,
                _context.UserViewStorage,
                _context.StorageModulesStorage);
        }
    }
}

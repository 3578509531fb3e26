/*
 * Makes sure the shared context points at a device that is not deleted. A missing or deleted
 * current device is replaced with the first non-deleted entry in Devices.
 */
using Eldatix.TorvaNia.Stock;

using System.Linq;

using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class SetCurrentDeviceCommand : RetrySuccessorHandlerCommand
    {
        private readonly SynchronizationContext _context;

        public SetCurrentDeviceCommand(SynchronizationContext context)
        {
            _context = context;
        }

        protected override void OnExecute ()
        {
            if (_context.Devices.Any(x => !x.IsDeleted))
            {
                // Through ?? true, a null current device counts as deleted. If every device is
                // deleted, the outer check fails and CurrentDevice is left as it was.
                if (_context.CurrentDevice?.IsDeleted ?? true)
                {
                    _context.CurrentDevice =
                        _context.Devices.First(x => !x.IsDeleted);
                }
            }
        }
    }
}

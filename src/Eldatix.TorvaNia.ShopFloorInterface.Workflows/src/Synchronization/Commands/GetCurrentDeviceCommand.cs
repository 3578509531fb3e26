/*
 * Looks up the device with the given id and customer, stores it on the shared synchronization
 * context, and raises a device-deleted notification when the context's device is flagged as
 * deleted.
 */
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Notifications.Client.DailyUse;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal class GetCurrentDeviceCommand : RetrySuccessorHandlerCommand
    {
        #region Fields

        private readonly SynchronizationContext _context;
        private readonly IDbContext _dbContext;
        private readonly int _customerId;
        private readonly string _deviceId;

        #endregion Fields

        #region Constructor

        public GetCurrentDeviceCommand(
            SynchronizationContext context,
            IDbContext dbContext,
            int customerId,
            string deviceId)
        {
            _context = context;
            _dbContext = dbContext;
            _customerId = customerId;
            _deviceId = deviceId;
        }

        #endregion Constructor

        #region Implementation

        protected override void OnExecute()
        {
            // Ordering by IsDeleted puts false before true. If both a deleted row and a live row
            // match the id and customer, the live row is chosen.
            var currentDevice = _dbContext.Set<Device>()
                .OrderBy(x => x.IsDeleted)
                .FirstOrDefault(device => device.Id == _deviceId && device.CustomerId == _customerId);

            // When no row matches, the context keeps the device it already held, and the deleted
            // check below applies to that device.
            if (currentDevice != null)
                _context.CurrentDevice = currentDevice;

            if (_context.CurrentDevice?.IsDeleted == true)
                DailyUseNotificationClient.Instance.NotifyDeviceDeleted(_deviceId, _customerId);
        }

        #endregion Implementation
    }
}

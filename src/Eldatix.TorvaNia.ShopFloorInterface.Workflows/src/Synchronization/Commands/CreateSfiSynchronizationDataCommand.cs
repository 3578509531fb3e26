/*
 * Captures an upload context, two synchronization database contexts, a customer id, a device id
 * and a time range when the command is built, keeping each in a read-only field.
 */
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        private readonly UploadDomainContext _context;
        private readonly IDailyUseSynchronizationDbContext _dbContext;
        /// <summary>
        /// A second database context, held beside the one above; both are passed in through the
        /// constructor.
        /// </summary>
        private readonly IAccessControlDailyUseSynchronizationDbContext _dbContextAccessControl;
        private readonly int _customerId;
        private readonly string _deviceId;
        private readonly Eldatix.TorvaNia.Domain.Model.Range<System.DateTimeOffset> _timeRange;

        /// <summary>
        /// The cast gives the null argument the Type array type, so the call binds to a base
        /// constructor taking that parameter type.
        /// </summary>
        public CreateSfiSynchronizationDataCommand(
            UploadDomainContext context,
            IDailyUseSynchronizationDbContext dbContext,
            IAccessControlDailyUseSynchronizationDbContext dbContextAccessControl,
            int customerId,
            string deviceId,
            Eldatix.TorvaNia.Domain.Model.Range<System.DateTimeOffset> timeRange)
            : base((System.Type[])null)
        {
            _context = context;
            _dbContext = dbContext;
            _dbContextAccessControl = dbContextAccessControl;
            _customerId = customerId;
            _deviceId = deviceId;
            _timeRange = timeRange;
        }
    }
}

/*
 * Builds three transfer storages on the shared _context: item action lists, item actions and user
 * views, each taken from the rows inside _timeRange. Each query materialises its rows with ToArray
 * before filtering, so the device and deletion checks run in memory rather than in the database.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Synchronization.Contracts.Synchronization;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Type = System.Type;
using DailyUseItemAction = Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemAction;
using static System.String;
using static Eldatix.TorvaNia.Infrastructure.Application.Extensions.ExceptionExtensions;
using static Eldatix.TorvaNia.Synchronization.Infrastructure.SynchronizationExtension;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        protected override void OnExecute()
        {
            // Lists are kept only when their DeviceId matches _deviceId ignoring case, and linked
            // lists from itemActionLists are then added before the storage is built.
            _context.ItemActionListStorage = _dbContext.Set<DailyUseItemActionList>()
              .FromTimeRange(_timeRange)
              .ToArray()
              .Where(dailyUseItemActionList => string.Equals(dailyUseItemActionList.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
              .AddLinkedItemActionLists(itemActionLists)
              .CreateDataTransferStorage();
            // The join keeps only actions whose ItemActionListId appears in
            // allItemActionListsArray. A joined action then passes if its list is a
            // SelfHelpReceipt while stockType is AccessControl, or if either the list or the
            // action carries this device id.
            _context.ItemActionStorage = _dbContext.Set<DailyUseItemAction>()
              .FromTimeRange(_timeRange)
              .ToArray()
              .Join(allItemActionListsArray,
                    a => a.ItemActionListId,
                    b => b.itemActionListId,
                    (dailyUseItemAction, itemActionList) => new { dailyUseItemAction, itemActionList })
              .Where(a => (stockType == StockType.AccessControl && a.itemActionList.Type == ItemActionType.SelfHelpReceipt) ||
                string.Equals(a.itemActionList.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(a.dailyUseItemAction.DeviceId, _deviceId, StringComparison.OrdinalIgnoreCase))
              .AddLinkedItemActionsToDailyUseItemActions(itemActions)
              .CreateDataTransferStorage();
            // Users flagged IsDeleted are left out of the user storage.
            _context.UserViewStorage = _dbContextAccessControl.Set<UserView>().FromTimeRange(_timeRange).ToArray().Where(userView => !userView.IsDeleted).CreateDataTransferStorage();
        }
    }
}

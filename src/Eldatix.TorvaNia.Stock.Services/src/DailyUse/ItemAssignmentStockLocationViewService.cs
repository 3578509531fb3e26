/*
 * Serves item assignment stock location views for one device by passing the device id to the
 * daily-use location assignment service and returning its query unchanged. The parameterless Get
 * throws NotSupportedException, so callers must supply a device id.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class ItemAssignmentStockLocationViewService : IItemAssignmentStockLocationViewService
    {
        private readonly IDailyUseItemLocationAssignmentService _locationAssignmentService;

        public ItemAssignmentStockLocationViewService(IDailyUseItemLocationAssignmentService locationAssignmentService)
        {
            _locationAssignmentService = locationAssignmentService;
        }
        public IQueryable<ItemAssignmentStockLocationView> Get(string deviceId)
        {
            return _locationAssignmentService.GetItemAssignmentStockLocationViews(deviceId);
        }

        public IQueryable<ItemAssignmentStockLocationView> Get()
        {
            throw new NotSupportedException();
        }
    }
}

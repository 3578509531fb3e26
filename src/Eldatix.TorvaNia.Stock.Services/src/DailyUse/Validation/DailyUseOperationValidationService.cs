/*
 * Abstract base for checking a daily-use stock operation (scrap, cancel, goods received or return)
 * before it is added. The item and the stock location are read from an optional operation context
 * first, and the item and location services are queried when there is no context or the context
 * has no match. The rules run in a fixed order, and the first one that fails writes an event and
 * returns Critical. The injected services are exposed as protected fields for the derived classes.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Contexts;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public abstract class DailyUseOperationValidationService : EntityValidationServiceBase,
        IDailyUseOperationValidationService, IDailyUseOperationValidationService<DailyUseOperationEntity>
    {
        protected readonly IDailyUseItemService ItemService;
        protected readonly IDailyUseStockLocationService DailyUseStockLocationService;
        protected readonly IReadOnlySettingsService SettingsService;
        protected readonly DailyUseOperationContext DailyUseOperationContext;
        protected readonly DailyUseEventSource Log;

        /// <summary>
        /// The context is optional, and when it is null every lookup goes to the item and location
        /// services.
        /// </summary>
        public DailyUseOperationValidationService(IDailyUseItemService itemService, IDailyUseStockLocationService stockLocationService,
            IReadOnlySettingsService settingsService, DailyUseEventSource log, 
            DailyUseOperationContext dailyUseOperationContext = null)
        {
            ItemService = itemService;
            DailyUseStockLocationService = stockLocationService;
            SettingsService = settingsService;
            DailyUseOperationContext = dailyUseOperationContext;
            Log = log;
        }

        public EntityValidationResult ValidateBeforeAdd(DailyUseOperationEntity entity, ItemActionView action)
        {
            if (string.IsNullOrEmpty(entity.DeviceId))
            {
                return Critical("MissingDeviceId");
            }
            // Because of the ?? operator, the services are also queried when a context exists but
            // does not hold the requested item or location.
            var item = DailyUseOperationContext?.GetItem(entity.ItemId) ?? ItemService.Get().SingleOrDefault(existingItem => existingItem.Id == entity.ItemId);
            var location = DailyUseOperationContext?.GetStockLocation(entity.StockLocationId) ?? DailyUseStockLocationService.GetView(entity.StockLocationId);

            if (item == null)
            {
                // The event is chosen by the operation's runtime type, and any operation that is
                // neither Scrap nor Cancel is logged as a return.
                if (entity is Scrap)
                {
                    Log.CannotFindItemForScrap(entity, Operation.Add);
                }
                else if (entity is Cancel)
                {
                    Log.CannotFindItemForCancel(entity, Operation.Add);
                }
                else
                {
                    Log.CannotFindItemForReturn(entity, Operation.Add);
                }
                return Critical("NonExistentItemInOperationAssignation");
            }

            // Only Scrap, GoodsReceived and Cancel may refer to a stock location that cannot be
            // found.
            if ((location == null) && !(entity is Scrap) && !(entity is GoodsReceived) && !(entity is Cancel))
            {
                Log.CannotFindStockLocationForReturn(entity, Operation.Add);
                return Critical("NonExistentLocationInOperationAssignation");
            }

            // A serialized item needs at least one serial number, except for GoodsReceived and
            // Cancel, which are exempt.
            if (item.IsSerialized && (entity.SerialNumbers == null || !entity.SerialNumbers.Any()) && !(entity is GoodsReceived) && !(entity is Cancel))
            {
                Log.CannotOperateSerializedItemWithoutSerialNumber(entity.GetType().Name, item, Operation.Add);
                return Critical("OperationWithSerializedItemRequiresSerialNumber");
            }

            if (entity.Quantity <= 0)
            {
                Log.ReturnQuantityMustBeGreaterThanZero(entity, Operation.Add);
                return Critical("ReturnQuantityLessOrEqualToZero");
            }

            // SerialNumber holds serials separated by semicolons, and empty entries are dropped:
            // "A;B;;C" counts as 3, so Quantity must be 3.
            if (!string.IsNullOrEmpty(entity.SerialNumber) && (entity.SerialNumber.Split(new[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries).Length != entity.Quantity))
            {
                Log.QuantityMustBeEqualToNumberOfSerializedItems(entity);
                return Critical("QuantityMustBeEqualToSerialNumbersCount");
            }
            return new EntityValidationResult();
        }

        /// <summary>
        /// Overload for callers that have no item action; it passes null for the action.
        /// </summary>
        public EntityValidationResult ValidateBeforeAdd(DailyUseOperationEntity entity)
        {
            return ValidateBeforeAdd(entity, null);
        }
    }
}

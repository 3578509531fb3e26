/*
 * Validates daily-use assignments of items to devices. Add and update both call the shared
 * Validate with their operation. A Critical result from it is returned at once; otherwise the base
 * class's add or update validation decides. Validate checks, in order, the maximum quantity cap,
 * that the item and device exist, that the item appears only once per device, that min quantity
 * and order point do not exceed max quantity, and, for devices that pick by package, that the
 * quantities are package multiples. Deletion is checked separately and is refused while the item
 * still has location assignments on that device.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using System.Linq;

    using Contracts.DailyUse.Services;
    using Contracts.DailyUse.Validation;
    using Contracts.DailyUse.Views;

    using Domain.Model.EventSource;
    using Domain.Model.Validation;

    using Infrastructure.Contracts.Repositories;
    using Infrastructure.Contracts.Repositories.DailyUse;

    using Lookups;

    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Services.Validation;

    public class DailyUseItemDeviceAssignmentValidationService : StockEntityValidationService<DailyUseItemDeviceAssignment>, IDailyUseItemDeviceAssignmentValidationService
    {
        private readonly IDailyUseItemDeviceAssignmentService _dailyUseItemDeviceAssignmentService;
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly IItemRepository _itemRepository;
        private readonly IDeviceRepository _deviceRepository;
              
        public DailyUseItemDeviceAssignmentValidationService(IDailyUseItemDeviceAssignmentRepository repository, IDailyUseItemDeviceAssignmentService dailyUseItemDeviceAssignmentService, IDailyUseItemLocationAssignmentService itemLocationAssignmentService, IItemRepository itemRepository, IDeviceRepository deviceRepository, StockEventSource log)
            : base(repository, log)
        {
            this._dailyUseItemDeviceAssignmentService = dailyUseItemDeviceAssignmentService;
            this._itemLocationAssignmentService = itemLocationAssignmentService;
            this._itemRepository = itemRepository;
            this._deviceRepository = deviceRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAdd(DailyUseItemDeviceAssignment entity)
        {
            var result = this.Validate(entity, Operation.Create);

            // Validate returns only Ok or Critical, so an Ok result is dropped here and the base
            // result is returned.
            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, DailyUseItemDeviceAssignment entity)
        {
            var result = this.Validate(entity, Operation.Update);

            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        private EntityValidationResult Validate(DailyUseItemDeviceAssignment entity, Operation operation)
        {
            // The cap is checked before any lookup: a MaxQuantity of 999999 passes and 1000000
            // fails.
            if (entity.MaxQuantity > 999999)
            {
                this.StockLog.QuantityMustBeLessOrEqualToMaxValue(operation.ToString(), entity.MaxQuantity, 999999);
                return Critical("QuantityMustBeLessOrEqualToMaxValue");
            }

            var linkedItem = _itemRepository.Get(entity.ItemId);
            if (linkedItem == null)
            {
                // The item id, the literal "Device" and the device id are logged so the failing
                // side of the assignment can be identified.
                StockLog.CannotFindItemForAssignment(operation.ToString(), entity.ItemId, "Device", entity.DeviceId);
                return Critical("NonExistentItemInAssignation");
            }

            var device = _deviceRepository.Get(entity.DeviceId);
            if (device == null)
            {
                StockLog.CannotFindDeviceFromAssignment(operation.ToString(), entity.DeviceId, entity.ToString());
                return Critical("NonExistentDeviceInAssignation");
            }

            // Any stored assignment pairing this device with this item counts as a duplicate
            // unless it is the entity itself. An update of the same record therefore passes, while
            // a new record for an already assigned item fails.
            var assigment = _dailyUseItemDeviceAssignmentService.GetEntitiesIncludedViews(device.Id).FirstOrDefault(x => x.DeviceId == device.Id && x.ItemId == linkedItem.Id);
            if (assigment != null && entity.Id != assigment.Id)
            {
                StockLog.ItemAlreadyAssignedToTheDevice(assigment.Item?.ToString(), assigment.Device.ToString());
                return Critical("ItemCanBeAssignedToDeviceOnlyOnce");
            }

            // A null MinQuantity skips this rule. Equality is allowed: with Max 10, a Min of 10
            // passes and a Min of 12 fails.
            if (entity.MinQuantity != null && (entity.MaxQuantity < entity.MinQuantity))
            {
                this.StockLog.MaxQuantityMustBeGreaterThanMinQuantity(operation.ToString(), entity.MinQuantity.ToString());
                return Critical("MaxQuantityMustBeGreaterThanMinQuantity");
            }            

            // Equality is allowed here too: with Max 10, an OrderPoint of 10 passes and 11 fails.
            if (entity.MaxQuantity < entity.OrderPoint)
            {
                this.StockLog.MaxQuantityMustBeGreaterThanOrderPoint(operation.ToString(), entity.OrderPoint.ToString());
                return Critical("MaxQuantityMustBeGreaterThanOrderPoint");
            }

            // Only devices that pick by package require max quantity, order point and min quantity
            // to be whole multiples of the item's PackageQuantity. A null PackageQuantity counts
            // as 1, so any whole value passes.
            if (device.DeviceSettings.PickQuantityType == QuantityType.Package)
            {
                // Example: with PackageQuantity 6, a Max of 24 passes, while an OrderPoint of 10
                // fails because 10 % 6 is 4.
                if (entity.MaxQuantity % (linkedItem.PackageQuantity ?? 1) != 0)
                {
                    this.StockLog.DeviceQuantityMustBeMultipleOfPackageQuantity(entity, linkedItem.PackageQuantity, linkedItem);
                    return Critical("DeviceQuantityMustBeMultipleOfPackageQuantity");
                }

                if (entity.OrderPoint % (linkedItem.PackageQuantity ?? 1) != 0)
                {
                    this.StockLog.DeviceQuantityMustBeMultipleOfPackageQuantity(entity, linkedItem.PackageQuantity, linkedItem);
                    return Critical("DeviceQuantityMustBeMultipleOfPackageQuantity");
                }

                // As above, a null MinQuantity is skipped, and all three package checks share one
                // error name.
                if (entity.MinQuantity != null && entity.MinQuantity.Value % (linkedItem.PackageQuantity ?? 1) != 0)
                {
                    this.StockLog.DeviceQuantityMustBeMultipleOfPackageQuantity(entity, linkedItem.PackageQuantity, linkedItem);
                    return Critical("DeviceQuantityMustBeMultipleOfPackageQuantity");
                }
            }

            return Ok();
        }

        /// <summary>
        /// The assignment is looked up only among the given device's assignment views, so an
        /// assignment id that belongs to another device yields NotFound.
        /// </summary>
        public EntityValidationResult ValidateBeforeDelete(string deviceId, string assignmentId)
        {
            var entityView = _dailyUseItemDeviceAssignmentService.GetEntitiesViews(deviceId).FirstOrDefault(a => a.Id == assignmentId);
            if (entityView == null)
            {
                Log.CannotModifyNonExistentEntity(assignmentId, Operation.Delete);
                return Critical("NotFound");
            }

            // Location assignments are matched by the same device and the same item. The first
            // match only supplies the location id for the log message, because any match at all
            // blocks the deletion.
            var itemLocationAssigments = _itemLocationAssignmentService.GetEntitiesViews(deviceId).Where(x => x.ItemId == entityView.ItemId);
            var itemLocationAssigment = itemLocationAssigments.FirstOrDefault();
            if (itemLocationAssigment != null)
            {
                this.StockLog.CannotRemoveItemDeviceAssignment("Item:" + entityView.ItemId + ", Device:" + entityView.DeviceId, "Location:" + itemLocationAssigment.LocationId);
                return Critical("CannotDeleteItemDeviceAssignemntWhenItemsAreAssignedToLocations");
            }
            
            return Ok();
        }
    }
}

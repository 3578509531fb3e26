/*
 * Validates inventories, mainly the creation of an inventory on a device from a set of item
 * location assignment ids. Creation checks the ids for duplicates, then checks that each one is
 * among the device's assignments, and stops at the first failure. Deleting an inventory is never
 * blocked here.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class InventoryValidationService : StockEntityValidationService<Inventory>, IInventoryValidationService
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;

        public InventoryValidationService(IInventoryRepository inventoryRepository, IDeviceRepository deviceRepository, IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService, StockEventSource log)
            : base(inventoryRepository, log)
        {
            this._deviceRepository = deviceRepository;
            this._dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
        }

        /// <summary>
        /// Returns Ok() for every id, so a delete always passes this validation.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeCreate(string deviceId, IEnumerable<string> keys)
        {
            // Reuses an array as it is, or materialises the sequence once, so the keys are not
            // enumerated again for each check.
            var collection = keys as string[] ?? keys.ToArray();
            // A duplicate shrinks the distinct count: ["a","b","a"] gives 2 against 3 and is
            // rejected.
            if (collection.Distinct().Count() != collection.Length)
            {
                this.StockLog.CannotCreateInventoryWithDuplicatedItemAssignments();
                return Critical("CannotCreateInventoryForDuplicatedAssignment");
            }

            // The device's assignment ids are loaded once into a set, so each key lookup is a set
            // lookup rather than a scan.
            var existing = new HashSet<string>(this._dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId).Select(x => x.Id));
            foreach (var key in collection)
            {
                // Only the first unknown key is logged and returned. An empty key list never
                // reaches this and passes.
                if (!existing.Contains(key))
                {
                    this.StockLog.CannotCreateInventoryForNonExistentItemAssignment(key);
                    return Critical("CannotCreateInventoryForNonExistentAssignment");
                }
            }

            return Ok();
        }
    }
}

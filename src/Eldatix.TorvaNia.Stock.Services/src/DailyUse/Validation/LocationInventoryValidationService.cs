/*
 * Combines two validators for inventories by location. It checks creation from assignment ids by
 * first rejecting a null or empty list and then passing to the inventory validator. It checks
 * adding one counted item by passing it to the item-assignment validator. From either inner
 * validator only a critical result is passed back; any other outcome becomes a fresh Ok().
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    public class LocationInventoryValidationService : EntityValidationServiceBase, ILocationInventoryValidationService
    {
        private readonly StockEventSource StockLog;
        private readonly IInventoryValidationService _validationService;
        private readonly IInventoryItemAssignmentValidationService _itemAssignmentValidationService;

        public LocationInventoryValidationService(IInventoryValidationService validationService, IInventoryItemAssignmentValidationService itemAssignmentValidationService, StockEventSource log)
        {
            this.StockLog = log;
            this._validationService = validationService;
            this._itemAssignmentValidationService = itemAssignmentValidationService;
        }

        public EntityValidationResult ValidateBeforeCreate(string deviceId, IEnumerable<string> assignmentIds)
        {
            // Null and empty lists are rejected here with an empty key in the log, because the
            // inner validator would let an empty list pass.
            if (assignmentIds == null || !assignmentIds.Any())
            {
                this.StockLog.CannotCreateInventoryForNonExistentItemAssignment(string.Empty);
                return Critical("CannotCreateInventoryForNonExistentAssignment");
            }

            var inventoryValidationResult = this._validationService.ValidateBeforeCreate(deviceId, assignmentIds);
            // A critical result is returned unchanged; otherwise Ok() is returned, so anything
            // else the inner result held is not passed on.
            return inventoryValidationResult.IsCritical ? inventoryValidationResult : Ok();
        }

        public EntityValidationResult ValidateBeforeAdd(InventoryItemAssignment entity)
        {
            // All item rules, such as quantity, reason, device capability and serial or lot
            // numbers, are checked by the item-assignment validator.
            var assignmentValidationResult = this._itemAssignmentValidationService.ValidateBeforeAdd(entity);

            return assignmentValidationResult.IsCritical ? assignmentValidationResult : Ok();
        }
    }
}

/*
 * Removes one item from one device in three stages, each stage deleting only the records whose
 * validation does not report a critical problem. Location assignments are handled first, then
 * device assignments, then item actions on that device's restock-order and transfer lists. A
 * critical result in either of the first two stages stops the method before the next stage, but
 * the non-critical records of that stage are still deleted. Each stage uses its own data and
 * validation service pair injected through the constructor.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUsePruneService : IDailyUsePruneService
    {
        private readonly IDailyUseItemLocationAssignmentService _locationAssignmentService;
        private readonly IDailyUseItemLocationAssignmentValidationService _locationAssignmentValidationService;

        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IDailyUseItemDeviceAssignmentValidationService _deviceAssignmentValidationService;

        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemActionValidationService _itemActionValidationService;

        public DailyUsePruneService(
            IDailyUseItemLocationAssignmentService locationAssignmentService,
            IDailyUseItemLocationAssignmentValidationService locationAssignmentValidationService,
            IDailyUseItemDeviceAssignmentService deviceAssignmentService,
            IDailyUseItemDeviceAssignmentValidationService deviceAssignmentValidationService,
            IItemActionService itemActionService,
            IItemActionValidationService itemActionValidationService,
            IItemActionListService itemActionListService
            )
        {
            _locationAssignmentService = locationAssignmentService;
            _locationAssignmentValidationService = locationAssignmentValidationService;
            _deviceAssignmentService = deviceAssignmentService;
            _deviceAssignmentValidationService = deviceAssignmentValidationService;
            _itemActionService = itemActionService;
            _itemActionValidationService = itemActionValidationService;
            _itemActionListService = itemActionListService;
        }

        /// <summary>
        /// Returns the same result object on every path, so an early stop cannot be told from a
        /// full run by the return value alone.
        /// </summary>
        public PruneAssignmentResult Prune(string deviceId, string itemId)
        {
            var result = new PruneAssignmentResult();

            // Shared by the first two stages and checked only after a whole loop ends, so one
            // critical record does not stop its siblings from being deleted.
            var isHasCritical = false;
            var locationAssignmentIds = _locationAssignmentService.GetEntitiesViews(deviceId).Where(x => x.ItemId == itemId).Select(x => x.Id).AsEnumerable();
            foreach (var id in locationAssignmentIds)
            {
                var validationResult = _locationAssignmentValidationService.ValidateBeforeDelete(deviceId, id);
                // A critical record is left in place and the loop moves on to the next id.
                if (validationResult.IsCritical)
                {
                    isHasCritical = true;
                    continue;
                }
                _locationAssignmentService.Delete(id);
            }

            // With two location assignments where the first is critical, the second is still
            // deleted, then the method returns here without touching device assignments.
            if (isHasCritical)
            {
                return result;
            }

            var deviceAssignmentIds = _deviceAssignmentService.GetEntitiesViews(deviceId).Where(x => x.ItemId == itemId).Select(x => x.Id).AsEnumerable();
            foreach (var id in deviceAssignmentIds)
            {
                var validationResult = _deviceAssignmentValidationService.ValidateBeforeDelete(deviceId, id);
                if (validationResult.IsCritical)
                {
                    isHasCritical = true;
                    continue;
                }
                _deviceAssignmentService.Delete(id);
                // Overwritten on each deletion, so it holds the last deleted device assignment id,
                // or stays unset when none was deleted.
                result.DeviceAssignmentId = id;
            }

            if (isHasCritical)
            {
                return result;
            }

            // Only lists of this device with type OrderRestock or Transfer count; the ids are
            // gathered into an array first so the next query can test membership with Contains.
            var actionListIds = _itemActionListService.GetViews()
                .Where(x => x.DeviceId == deviceId && (x.Type == ItemActionType.OrderRestock || x.Type == ItemActionType.Transfer))
                .Select(x => x.Id).ToArray();

            var itemActionIds = _itemActionService.GetViews(null, itemId)
                .Where(x => actionListIds.Contains(x.ItemActionListId))
                .Select(x => x.Id).ToArray();

            foreach (var itemActionId in itemActionIds)
            {
                var validationResult = _itemActionValidationService.ValidateBeforeRemoveFromDevice(itemActionId);

                // Unlike the earlier stages, a critical item action is only skipped and never
                // stops the method.
                if (validationResult.IsCritical)
                {
                    continue;
                }

                _itemActionService.Delete(itemActionId);
            }

            return result;
        }
    }
}

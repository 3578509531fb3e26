/*
 * Validates inventories: deletion is always allowed, and a creation request is accepted only when
 * its assignment keys are unique and each one names an existing item-location assignment.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class InventoryValidationService : StockEntityValidationService<Inventory>, IInventoryValidationService
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;

        public InventoryValidationService(
            IInventoryRepository inventoryRepository,
            IDeviceRepository deviceRepository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            StockEventSource log)
            : base(inventoryRepository, log)
        {
            _deviceRepository = deviceRepository;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
        }

        /// <summary>
        /// Deleting an inventory is never blocked.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeCreate(string deviceId, IEnumerable<string> keys)
        {
            // The keys are copied into an array once, because they are enumerated several times
            // below.
            var keysArray = keys.ToArray();

            // Duplicates are found by comparing the counts. For example, keys a, b, a give 2
            // distinct against 3 total and are rejected before any repository access.
            var distictAssignmentsCount = keysArray.Distinct().Count();

            if (distictAssignmentsCount != keysArray.Length)
            {
                StockLog.CannotCreateInventoryWithDuplicatedItemAssignments();

                return Critical("CannotCreateInventoryForDuplicatedAssignment");
            }

            var itemLocationAssignments = _itemLocationAssignmentRepository.Get();

            // With fewer than 1000 keys the query filters by the key list. With 1000 or more, the
            // id of every assignment is read and the matching happens in memory.
            if (keysArray.Length < 1000)
            {
                itemLocationAssignments = itemLocationAssignments.Where(x => keysArray.Contains(x.Id));
            }

            // A HashSet gives constant-time membership checks for the loop below.
            var assignmentIds =
                new HashSet<string>(itemLocationAssignments.Select(x => x.Id));

            // Keys are checked in input order, and only the first missing one is logged and
            // returned. An empty key list passes.
            foreach (var assignmentId in keysArray)
            {
                if (assignmentIds.Contains(assignmentId) == false)
                {
                    StockLog.CannotCreateInventoryForNonExistentItemAssignment(assignmentId);

                    return Critical("CannotCreateInventoryForNonExistentAssignment");
                }
            }

            return Ok();
        }
    }
}

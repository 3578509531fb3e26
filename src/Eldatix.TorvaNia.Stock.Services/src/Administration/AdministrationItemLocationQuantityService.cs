/*
 * Applies a synchronized quantity record to an existing item-location assignment through the
 * assignment service and sends undelete requests to the administration repository. HandleQuantity
 * first finds the assignment by id, then copies the quantity and stock dates onto it and saves it
 * with one update.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class AdministrationItemLocationQuantityService : IAdministrationItemLocationQuantityService
    {
        private readonly IItemLocationAssignmentService _service;
        private readonly IAdministrationItemLocationAssignmentRepository _repository;
        private readonly StockEventSource _log;

        public AdministrationItemLocationQuantityService(IItemLocationAssignmentService service, IAdministrationItemLocationAssignmentRepository repository, StockEventSource log)
        {
            _service = service;
            _repository = repository;
            _log = log;
        }

        public bool HandleQuantity(ItemLocationQuantity quantity)
        {
            // SingleOrDefault returns null when no assignment has this id and throws when more
            // than one does.
            var assignment = _service.Get().SingleOrDefault(s => s.Id == quantity.ItemLocationAssignment.Id);

            // An unknown assignment is logged and reported as false, and nothing is written.
            if (assignment == null)
            {
                _log.SynchronizedQuantityDoesNotHaveExistingAssignment(quantity);
                return false;
            }

            assignment.Quantity = quantity.Quantity;
            // A null MaxQuantity means no ceiling and stays null; a set ceiling is raised so it
            // never sits below the new quantity. For example, max 10 and incoming 15 give max 15.
            if (assignment.MaxQuantity != null && assignment.MaxQuantity < assignment.Quantity)
            {
                assignment.MaxQuantity = assignment.Quantity;
            }
            assignment.LastInventory = quantity.LastInventory;
            assignment.ChangeReason = quantity.ChangeReason;
            assignment.LastRestock = quantity.LastRestock;
            // Every copied field is saved in this one call, and true is returned once it
            // completes.
            _service.Update(assignment, assignment.Id);
            return true;
        }

        public bool Undelete(ItemLocationAssignment entity)
        {
            return _repository.Undelete(entity);
        }
    }
}

/*
 * Validates item-location assignments before they are undeleted, taking the related stock
 * locations alongside them and returning validation results keyed by assignment.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation {
    public interface IAdministrationItemLocationAssignmentUndeleteValidationService {
        IDictionary<ItemLocationAssignment, EntityValidationResult> ValidateBeforeUndelete(IReadOnlyCollection<StockLocation> stockLocations, IReadOnlyCollection<ItemLocationAssignment> locationAssignments);
    }
}

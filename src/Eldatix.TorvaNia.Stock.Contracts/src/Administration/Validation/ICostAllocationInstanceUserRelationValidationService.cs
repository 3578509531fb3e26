/*
 * Extends the generic relation validation for user relations with a bulk removal check that takes
 * user ids as strings but returns its results keyed by relation objects, not by id.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Validation
{
    public interface ICostAllocationInstanceUserRelationValidationService : ICostAllocationInstanceRelationValidationService<CostAllocationInstanceUserRelation>
    {
        IDictionary<CostAllocationInstanceUserRelation, EntityValidationResult> ValidateBeforeRemoveMany(IReadOnlyCollection<string> userIds);
    }
}

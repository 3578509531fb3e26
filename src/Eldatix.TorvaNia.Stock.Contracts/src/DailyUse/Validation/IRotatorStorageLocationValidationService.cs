/*
 * Validates rotator storage location views before they are added or updated, with the operation
 * kind and device id given, and validates a location by id before it is deleted.
 */
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    public interface IRotatorStorageLocationValidationService
    {
        EntityValidationResult OnValidateBeforeAddOrUpdate(RotatorStorageLocationView entity, Operation operation, string deviceId);

        EntityValidationResult OnValidateBeforeDelete(string id);
    }
}

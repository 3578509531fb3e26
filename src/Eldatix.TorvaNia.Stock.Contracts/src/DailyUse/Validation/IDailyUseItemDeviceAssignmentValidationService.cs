/*
 * Validation for daily use item device assignments. It adds a pre-delete check by device id and
 * assignment id to the generic entity validation.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
    public interface IDailyUseItemDeviceAssignmentValidationService
        : IEntityValidationService<DailyUseItemDeviceAssignment>
    {
        EntityValidationResult ValidateBeforeDelete(string deviceId, string assignmentId);
    }
}

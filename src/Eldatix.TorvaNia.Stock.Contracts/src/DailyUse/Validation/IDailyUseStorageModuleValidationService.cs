/*
 * Validation for daily use storage modules beyond the generic entity checks. It covers assigning a
 * Lantario data matrix code to a module and updating a tray module on a device.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface IDailyUseStorageModuleValidationService : IEntityValidationService<DailyUseStorageModule>
    {
		EntityValidationResult ValidateLantarioDataMatrixCodeAssign(string deviceId, string moduleId, string code);
        EntityValidationResult ValidateBeforeTrayModuleUpdate(string deviceId, DailyUseStorageModule entity);
    }
}

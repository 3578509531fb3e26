/*
 * Validates a storage device id before its tray modules are fetched.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation
{
	public interface ITrayStorageModuleValidationService
	{
		EntityValidationResult OnValidateBeforeGetTrayModules(string storageDeviceId);
	}
}

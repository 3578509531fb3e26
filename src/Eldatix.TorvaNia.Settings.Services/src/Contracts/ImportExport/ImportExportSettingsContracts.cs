using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Settings.Contracts.ImportExport
{
    /// <summary>
    /// Storage of setting values for import and export, one by one and in batches.
    /// </summary>
    public interface IImportExportSettingValueService : IDataTransferStorage<SettingValue>, IManyEntitiesImportService<SettingValue>
    {
    }

    /// <summary>
    /// Checks of imported setting values, one by one and in batches.
    /// </summary>
    public interface IImportExportSettingValueValidationService : IEntityValidationService<SettingValue>, IManyEntitiesValidationService<SettingValue>
    {
    }
}

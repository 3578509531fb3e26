/*
 * Decides whether tray modules may be read for a storage device. The device is found by id through
 * the repository, and its manufacturer string is checked against a fixed set of accepted values;
 * any other value, including none, gives a critical result, and a match gives an ok result.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using System.Linq;

    using Eldatix.TorvaNia.Domain.Model.Validation;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

    public class TrayStorageModuleValidationService : EntityValidationServiceBase,
        ITrayStorageModuleValidationService
    {
        /// <summary>
        /// Queried afresh on each validation call, since no device data is kept between calls.
        /// </summary>
        private readonly IStorageDeviceRepository _storageDeviceRepository;

        public TrayStorageModuleValidationService(IStorageDeviceRepository storageDeviceRepository)
        {
            _storageDeviceRepository = storageDeviceRepository;
        }

        /// <summary>
        /// Only devices from the listed manufacturers can have tray modules.
        /// </summary>
        public EntityValidationResult OnValidateBeforeGetTrayModules(string storageDeviceId)
        {
            // FirstOrDefault yields null when no device has this id; if several match, the first
            // one returned decides.
            string manufacturer = _storageDeviceRepository.Get().Where(x => x.Id == storageDeviceId)
                                                    .Select(x => x.Manufacturer).FirstOrDefault();
            
            // An unknown device id gives a null manufacturer, which is rejected. The match is
            // exact and case-sensitive.
            if (manufacturer != "KardexShuttleXP" && manufacturer != "KardexMegamatRS" && manufacturer != "GalritoCompact" 
                                                  && manufacturer != "ModulaLift" && manufacturer != "HanelLift")
            {
                return Critical("TrayStorageModuleInvalidManufacturer");
            }

            return Ok();
        }
    }
}

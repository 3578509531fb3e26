/*
 * Validates daily-use storage modules on add, update and tray-module update, and validates
 * assigning a data matrix code to a module. Add and update first run Validate, which requires the
 * module's storage device to exist and the module name to be unique among that device's modules.
 * Only when Validate passes do they call the base checks. The tray-module path stops after
 * Validate. Code assignment requires the module to be found among the device's module views and
 * the code to match a fixed pattern.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using StorageModule = Eldatix.TorvaNia.Stock.DailyUse.DailyUseStorageModule;

    public class DailyUseStorageModuleValidationService : StockEntityValidationService<StorageModule>,
        IDailyUseStorageModuleValidationService
    {
        #region Fields

        /// <summary>
        /// The anchored pattern accepts "AGN", six digits, a broken bar and three digits. For
        /// example, AGN123456¦789 matches, while AGN12345¦789 or a trailing space fails. It is
        /// static, so every instance shares one compiled Regex.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex StorageModuleDataMatrixCodeValidatior =
            new System.Text.RegularExpressions.Regex("^AGN[0-9]{6}¦[0-9]{3}$");

        protected readonly IDailyUseStorageModuleService _service;
        protected readonly IStorageDeviceRepository _storageDeviceRepository;

        #endregion

        #region Constructors

        public DailyUseStorageModuleValidationService(IDailyUseStorageModuleRepository repository,
            IDailyUseStorageModuleService service, IStorageDeviceRepository storageDeviceRepository, DailyUseEventSource log) :
            base(repository, log.Log)
        {
            _storageDeviceRepository = storageDeviceRepository;
            _service = service;
        }

        #endregion

        #region Public Methods

        protected override EntityValidationResult OnValidateBeforeAdd(StorageModule entity)
        {
            // Only a critical result stops here. Any other result from Validate is replaced by the
            // base result.
            var result = Validate(entity, Operation.Add);

            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, StorageModule entity)
        {
            var result = Validate(entity, Operation.Update);

            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeUpdate(id, entity);
        }

        /// <summary>
        /// Unlike OnValidateBeforeUpdate, this path does not run the base update checks.
        /// </summary>
        public EntityValidationResult ValidateBeforeTrayModuleUpdate(string deviceId, StorageModule entity)
        {
            var result = Validate(entity, Operation.Update);

            if (result.IsCritical)
            {
                return result;
            }

            return Ok();
        }

        public EntityValidationResult Validate(StorageModule entity, Operation operation)
        {
            // SingleOrDefault throws if two devices share the same Id.
            var existingDevice =
                _storageDeviceRepository.Get().SingleOrDefault(x => x.Id == entity.StorageDeviceId);
            if (existingDevice == null)
            {
                return Critical("NonExistentStorageDevice");
            }

            // Modules are fetched using both the device's DeviceId and the entity's
            // StorageDeviceId. Excluding the entity's own Id lets an update keep its name. Names
            // are compared with ==, so "Tray A" and "tray a" do not clash.
            var existingStorageModules = _service.GetEntitiesViews(existingDevice.DeviceId, entity.StorageDeviceId);
            var existingNameAndIdPair = existingStorageModules.Select(sm => new {sm.Name, sm.Id}).ToArray()
                                                          .FirstOrDefault(
                                                              sm => sm.Name == entity.Name && sm.Id != entity.Id);
            if (existingNameAndIdPair != null)
            {
                return Critical("HasNonUniqueName");
            }

            return Ok();
        }
        public EntityValidationResult ValidateLantarioDataMatrixCodeAssign(string deviceId, string moduleId, string code)
        {
            // The module must appear among the views for the given device, so a module id that
            // belongs to another device is reported as missing.
            var storageModule = _service.GetEntitiesViews(deviceId).Where(x => x.Id == moduleId).FirstOrDefault();
            if (storageModule == null)
            {
                StockLog.StorageModuleDoesNotExistForLantarioDataMatrixCodeAssign(moduleId);
                return Critical("StorageModuleDoesNotExist");
            }
            // The module's existence is checked first so that the format failure can be logged
            // with the module's string form.
            var codeIsValid = StorageModuleDataMatrixCodeValidatior.IsMatch(code);
            if (!codeIsValid)
            {
                StockLog.LantarioDataMatrixCodeIsInWrongFormat(code, storageModule.ToString());
                return Critical("LantarioDataMatrixCodeIsInvalidForStorageModule");
            }
            return Ok();
        }

        #endregion
    }
}

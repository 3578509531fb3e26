/*
 * Checks picking settings before an update in three stages, stopping at the first critical result:
 * the inherited setting-group validation, installation restrictions read from the general customer
 * settings, then custom-field validation. The constructor hands the value-validation and
 * setting-group services to the base class and keeps the general-settings service, the
 * custom-field service and the event log for the later stages. The custom-field stage builds an
 * Id-keyed map of StockItem field types and passes it, with the settings and the log, to a shared
 * helper.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Validation.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    /// <summary>
    /// Validates daily-use setting groups. Picking settings are limited when item lifecycle is
    /// disabled, and their custom fields are always checked.
    /// </summary>
    public class StockDailyUseSettingGroupValidationService
        : TorvaNia.Settings.Services.SettingGroupValidationService, IStockDailyUseSettingGroupValidationService
    {
        /// <summary>
        /// The general setting group is queried on each validation call rather than read once at
        /// construction.
        /// </summary>
        private readonly IGeneralSettingsService _generalSettingService;
        private readonly ICustomFieldService _customFieldService;
        private readonly StockEventSource _log;

        public StockDailyUseSettingGroupValidationService(ISettingValueValidationService settingValueValidationService,
            ISettingGroupService settingGroupService, 
            IGeneralSettingsService generalSettingService,
            ICustomFieldService customFieldService,
            StockEventSource log) 
            : base(settingValueValidationService, settingGroupService)
        {
            _generalSettingService = generalSettingService;
            _customFieldService = customFieldService;
            _log = log;
        }

        /// <summary>
        /// Installation checks run in a fixed order, so with several violations ActivateRecycle is
        /// reported before the comment options, and those before ItemIdentification.
        /// </summary>
        public EntityValidationResult ValidateBeforeUpdate(string id, PickingSettings entity)
        {
            // A critical base result is returned unchanged, so the later stages only see settings
            // that passed generic validation.
            var result = base.ValidateBeforeUpdate(id, entity);
            if (result.IsCritical)
            {
                return result;
            }

            // A null EnableItemsLifecycle counts as false, so the restrictions apply.
            var allowDurableItems = _generalSettingService.GetGeneralSettingGroup().CustomerSettings.EnableItemsLifecycle;
            if (!allowDurableItems.GetValueOrDefault())
            {
                if (entity.ActivateRecycle != null && entity.ActivateRecycle.Value)
                {
                    _log.SettingNotAllowedByCurrentInstallationType("ActivateRecycle");
                    return EntityValidationServiceBase.Critical("ActivatingRecycleIsNotSupportedByCurrentInstallationLevel");
                }

                // Enabling either comment option is enough to reject the settings.
                if ((entity.CommentsAfterPick != null && entity.CommentsAfterPick.Value)
                    || (entity.CommentsAfterReturn != null && entity.CommentsAfterReturn.Value))
                {
                    // Both property names are logged together because the check does not record
                    // which of the two was enabled.
                    _log.SettingNotAllowedByCurrentInstallationType("CommentsAfterPick|CommentsAfterReturn");
                    return EntityValidationServiceBase.Critical("ActivatingCommentsAfterPickOrReturnIsNotSupportedByCurrentInstallationLevel");
                }

                // Only RFID is accepted here; any other value, including null, is rejected.
                if (entity.ItemIdentification != ItemIdentification.RFID.ToString())
                {
                    _log.SettingNotAllowedByCurrentInstallationType("ItemIdentification");
                    return EntityValidationServiceBase.Critical("ChangingItemIdentificationIsNotSupportedByCurrentInstallationLevel");
                }
            }

            // Custom-field validation runs whether or not item lifecycle is enabled, using only
            // StockItem fields keyed by Id.
            var customFields = _customFieldService.Get().Where(x => x.Entity == CustomFieldEntity.StockItem);
            // ToDictionary throws if two StockItem fields share an Id, and each value pairs the Id
            // again with its Type.
            var dictionary = customFields.Select(x => new { x.Id, x.Type}).ToDictionary(x => x.Id, y => (y.Id,y.Type));
            result = CustomFieldsSettingsValidations.ValidateCustomFields(entity, dictionary, _log);
            if (result.IsCritical)
            {
                return result;
            }

            // A non-critical result from the helper is not passed on; Ok is returned in its place.
            return EntityValidationServiceBase.Ok();
        }
    }
}

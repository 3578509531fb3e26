/*
 * Validates stock administration setting groups before they are updated. Every overload first runs
 * the inherited setting-group validation and returns its result unchanged when it is critical;
 * only then does it apply stock-specific rules. Most of these rules read the customer settings of
 * the general setting group and, when a feature flag is off or unset, reject values that the
 * installation does not support. Each rejection is logged through the stock event source and
 * returned as a critical result carrying a message key. Stock settings are instead checked against
 * the custom fields defined for stock items.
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
using ItemStatus = Eldatix.TorvaNia.Domain.Model.Lookups.ItemStatus;
using ItemType = Eldatix.TorvaNia.Domain.Model.Lookups.ItemType;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class StockAdministrationSettingGroupValidationService
        : TorvaNia.Settings.Services.SettingGroupValidationService, IStockAdministrationSettingGroupValidationService
    {
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly ICustomFieldService _customFieldService;
        private readonly StockEventSource _log;

        public StockAdministrationSettingGroupValidationService(ISettingValueValidationService settingValueValidationService,
            ISettingGroupService settingGroupService,
            IGeneralSettingsService generalSettings,
            ICustomFieldService customFieldService,
            StockEventSource log)
            : base(settingValueValidationService, settingGroupService)
        {
            _generalSettingsService = generalSettings;
            _customFieldService = customFieldService;
            _log = log;
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ItemDefaultValues entity)
        {
            // The inherited checks run first, so their critical result takes precedence over the
            // stock-specific rules below.
            var result = base.ValidateBeforeUpdate(id, entity);
            if (result.IsCritical)
            {
                return result;
            }

            var allowDurableItems = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings.AllowDurableItems;
            // A null flag counts as false, so the restrictions below also apply when the setting
            // was never set.
            if (!allowDurableItems.GetValueOrDefault())
            {
                // A null QuotedItem is accepted; only an explicit true is rejected.
                if (entity.QuotedItem.HasValue && entity.QuotedItem.Value)
                {
                    _log.SettingNotAllowedByCurrentInstallationType("QuotedItem");
                    return EntityValidationServiceBase.Critical("QuotedItemsAreNotSupportedByCurrentInstallationType");
                }

                // Type and Status are compared as strings against the enum names, so a default
                // passes only if it spells the name exactly, for example "Consumable".
                if (entity.Type != ItemType.Consumable.ToString())
                {
                    _log.SettingNotAllowedByCurrentInstallationType("Type");
                    return EntityValidationServiceBase.Critical("OnlyConsumableItemsAreSupportedByCurrentInstallationType");
                }


                if (entity.Status != ItemStatus.Released.ToString())
                {
                    _log.SettingNotAllowedByCurrentInstallationType("Status");
                    return EntityValidationServiceBase.Critical("OnlyReleasedItemsAreSupportedByCurrentInstallationType");
                }

            }

            return EntityValidationServiceBase.Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, DeviceDefaultValues entity)
        {
            var result = base.ValidateBeforeUpdate(id, entity);
            if (result.IsCritical)
            {
                return result;
            }

            // The local variable holds EnableItemsLifecycle, not AllowDurableItems; when that flag
            // is false or null, the default picking flow must stay OW.
            var allowDurableItems = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings.EnableItemsLifecycle;
            if (!allowDurableItems.GetValueOrDefault())
            {
                if (entity.DefaultPickingFlow != PickingFlow.OW.ToString())
                {
                    _log.SettingNotAllowedByCurrentInstallationType("DefaultPickingFlow");
                    return EntityValidationServiceBase.Critical("ChangingOfThePickingFlowIsNotSupportedByCurrentInstallationType");
                }
            }

            return EntityValidationServiceBase.Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ItemSettings entity)
        {
            var result = base.ValidateBeforeUpdate(id, entity);
            if (result.IsCritical)
            {
                return result;
            }

            var allowDurableItems = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings.AllowDurableItems;
            if (!allowDurableItems.GetValueOrDefault())
            {
                // As with QuotedItem, only an explicit true is rejected while durable items are
                // off.
                if (entity.MandatoryReasonCodeForScrap != null && entity.MandatoryReasonCodeForScrap.Value)
                {
                    _log.SettingNotAllowedByCurrentInstallationType("MandatoryReasonCodeForScrap");
                    return EntityValidationServiceBase.Critical("SettingMandatoryReasonForScrapIsNotSupportedByCurrentInstallationType");
                }

                // A null or empty list of customizable fields passes; a list with any entry is
                // rejected.
                if (entity.CustomizableFields?.Any() ?? false)
                {
                    _log.SettingNotAllowedByCurrentInstallationType("CustomizableFields");
                    return EntityValidationServiceBase.Critical("ItemCustomFieldsAreNotSupportedByCurrentInstallationType");
                }
            }

            // This check runs regardless of the durable-items flag, so a mandatory scrap reason
            // always needs usable codes.
            if (entity.MandatoryReasonCodeForScrap != null && entity.MandatoryReasonCodeForScrap.Value)
            {
                // At least one code must be non-blank: for example, ["", " "] fails while ["",
                // "DMG"] passes.
                if (entity.ReasonCodeForScrap.Length == 0 || entity.ReasonCodeForScrap.All(x => string.IsNullOrWhiteSpace(x)))
                {
                    _log.ValueOfReasonCodeForScrapEmpty();
                    return EntityValidationServiceBase.Critical("InvalidItemSettingsReasonCodeForScrapValue");
                }
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// Cloud device settings have no stock-specific rules, so only the inherited checks apply.
        /// </summary>
        public EntityValidationResult ValidateBeforeUpdate(string id, CloudDeviceSettings entity)
        {
            var result = base.ValidateBeforeUpdate(id, entity);
            if (result.IsCritical)
            {
                return result;
            }

            return EntityValidationServiceBase.Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, StockSettings entity)
        {
            var result = base.ValidateBeforeUpdate(id, entity);
            if (result.IsCritical)
            {
                return result;
            }

            // Only custom fields defined for stock items are considered; fields of other entities
            // play no part in validating stock settings.
            var customFields = _customFieldService.Get().Where(x => x.Entity == CustomFieldEntity.StockItem);
            // The map is keyed by field id and carries the id and type for the helper;
            // ToDictionary throws if two fields share an id.
            var dictionary = customFields.Select(x => new {x.Id, x.Type}).ToDictionary(x => x.Id, y => (y.Id, y.Type));

            // The helper receives the stock settings, this map and the event source, and its
            // critical result is passed straight back.
            result = CustomFieldsSettingsValidations.ValidateCustomFields(entity, dictionary, _log);
            if (result.IsCritical)
            {
                return result;
            }

            return EntityValidationServiceBase.Ok();
        }
    }
}

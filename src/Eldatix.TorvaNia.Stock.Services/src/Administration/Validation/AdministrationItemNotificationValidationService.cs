/*
 * Blocks saving item notifications that enable anything when the customer settings do not turn
 * item notifications on. Otherwise it defers to the inherited notification validation. The
 * settings are read only when the entity has something enabled, so a notification with nothing
 * enabled never triggers a settings lookup.
 */
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationItemNotificationValidationService : ItemNotificationValidationService
    {
        private readonly IGeneralSettingsService _generalSettingsService;

        public AdministrationItemNotificationValidationService(
            IItemNotificationRepository repository,
            IItemRepository itemRepository,
            IGeneralSettingsService generalSettingsService,
            StockEventSource log)
            : base(repository, itemRepository, log)
        {
            _generalSettingsService = generalSettingsService;
        }

        public override EntityValidationResult OnValidateBeforeSave(ItemNotification entity)
        {
            if (AnythingIsEnabled(entity))
            {
                // "!= true" treats a null EnableItemNotifications the same as false, so the
                // feature must be explicitly on.
                if (_generalSettingsService.GetGeneralSettingGroup().CustomerSettings.EnableItemNotifications != true)
                {
                    _log.ItemNotificationsAreNotSupported(entity.Item);
                    return Critical("SettingItemNotificationsIsNotSupportedByCurrentInstallationType");
                }
            }

            // Reached when nothing is enabled or the setting is on. In both cases the base checks
            // still apply.
            return base.OnValidateBeforeSave(entity);
        }
    }
}

/*
 * Validates imported item notifications by requiring that the item they point at exists, matched
 * by external id. When it does not exist, add and update both log ItemDoesNotExist and return a
 * Critical result with the ItemForNotificationNotFound key; otherwise they return Ok.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportItemNotificationValidationService : ItemNotificationValidationService,
        IImportExportItemNotificationValidationService
    {
        private readonly IAdministrationItemService _itemService;

        public ImportExportItemNotificationValidationService(IAdministrationItemService itemService, IItemNotificationRepository repository, IItemRepository itemRepository,
            StockEventSource log)
            : base(repository, itemRepository, log)
        {
            _itemService = itemService;
        }

        public EntityValidationResult ValidateBeforeAdd(ImportExportItemNotification entity)
        {
            // For an add, the entity's Id is the item's external id, which is the value the
            // notification service's Get puts into Id on export.
            if (!CheckItemExists(entity.Id))
            {
                StockEventSource.AdministrationLog.ItemDoesNotExist(entity.Id);
                return Critical("ItemForNotificationNotFound");
            }

            return Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, ImportExportItemNotification entity)
        {
            // For an update, the id argument is checked, not entity.Id.
            if (!CheckItemExists(id))
            {
                StockEventSource.AdministrationLog.ItemDoesNotExist(id);
                return Critical("ItemForNotificationNotFound");
            }

            return Ok();
        }

        private bool CheckItemExists(string itemExternalId)
        {
            // A null or empty external id counts as a missing item, so it fails validation without
            // querying the item service.
            if (string.IsNullOrEmpty(itemExternalId))
                return false;
            return _itemService.Get().Any(x => x.ExternalId == itemExternalId);
        }
    }
}

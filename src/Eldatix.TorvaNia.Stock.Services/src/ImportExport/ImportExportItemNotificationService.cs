/*
 * Bridges item notifications between the stock services and the import/export layer. On that side
 * a notification is keyed by its item's external id, not by its own storage id. Get joins every
 * item with its stored notification for export and falls back to blank settings when there is
 * none. Add and Update both go through TransformApply, which inserts a notification or overwrites
 * the stored one found by item id. SetupInstance merges an imported row onto the stored
 * notification before it is applied.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.ImportExport.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportItemNotificationService : IImportExportItemNotificationService
    {
        private readonly IItemIdStore _itemIdStore;
        private readonly IAdministrationItemService _itemService;
        private readonly IItemNotificationService _notificationService;
        private readonly ObjectCopier _copier;

        public ImportExportItemNotificationService(IItemNotificationService service,
            IAdministrationItemService itemService, IItemIdStore itemIdStore, ObjectCopier objectCopier)
        {
            _itemIdStore = itemIdStore;
            _notificationService = service;
            _itemService = itemService;
            _copier = objectCopier;
        }

        public void Add(ImportExportItemNotification item)
        {
            TransformApply(item);
        }

        /// <summary>
        /// The id argument is not used; TransformApply chooses between insert and update by looking
        /// up the object's ItemId.
        /// </summary>
        public bool Update(ImportExportItemNotification item, string id)
        {
            return TransformApply(item);
        }

        public bool Delete(string id)
        {
            return true;
        }

        public bool Delete(ImportExportItemNotification instance)
        {
            return true;
        }
        
        public IQueryable<ImportExportItemNotification> Get()
        {
            // This is a left outer join: GroupJoin pairs each item with its notifications, and
            // DefaultIfEmpty keeps items that have none, giving Notification = null. An item with
            // two notifications yields two rows. ToArray runs the query once, so the projection
            // below happens in memory.
            var items = _itemService.Get().GroupJoin(_notificationService.Get(), i => i.Id, n => n.ItemId, (i, ns) => new { i, ns })
                .SelectMany(x => x.ns.DefaultIfEmpty(), (s, notif) => new { ItemId = s.i.Id, s.i.ExternalId, Notification = notif}).ToArray();
                
            return items.Select(x =>
            {
                // Items with a stored notification are copied from it. The rest get an entry keyed
                // by the external id with an empty setting for every event type, so an export
                // lists every item.
                if (x.Notification != null)
                    return ConvertFromNotification(x.ExternalId, x.Notification);
                
                return new ImportExportItemNotification() {Id = x.ExternalId, ItemId = x.ItemId,
                    Pick = new ItemNotificationSetting(),
                    Return = new ItemNotificationSetting(),
                    Purchase = new ItemNotificationSetting(),
                    GoodsReceived = new ItemNotificationSetting(),
                    Scrap = new ItemNotificationSetting(),
                    PickForService = new ItemNotificationSetting(),
                    RestockFromService = new ItemNotificationSetting(),
                    LoanTime = new ItemNotificationSetting(),
                    CriticalQuantity = new ItemNotificationSetting(),
                    CommentOnPickReturnRestock = new ItemNotificationSetting(),
                    Inventory = new ItemNotificationSetting()};
            }).AsQueryable();
        }

        public int Count()
        {
            // Builds and materialises the whole joined list just to count it.
            return Get().Count();
        }

        private ImportExportItemNotification ConvertFromNotification(string externalId, ItemNotification notification)
        {
            var importExportNotification = new ImportExportItemNotification();
            _copier.CopyProperties<ItemNotification, ImportExportItemNotification>(notification, importExportNotification);
            // Overwrites the copied storage id with the item's external id, which is the key the
            // validation service checks when a row is added.
            importExportNotification.Id = externalId;

            return importExportNotification;
        }

        public string[] GetIds()
        {
            return _itemService.Get().Select(x => x.ExternalId).ToArray();
        }

        private bool TransformApply(ImportExportItemNotification item)
        {
            // Looks up the stored notification by the internal ItemId carried on the import
            // object, not by its Id, which holds the external item id.
            var notification =
                _notificationService.Get()
                    .Where(n => n.ItemId == item.ItemId)
                    .FirstOrDefault();

            if (notification == null)
            {
                var itemNotification = new ItemNotification();
                _copier.CopyProperties<ImportExportItemNotification, ItemNotification>(item, itemNotification);
                // The copy put the external item id into Id. Clearing it keeps that value from
                // being stored as the new notification's id, and ItemId is then resolved from the
                // external id through the id store.
                itemNotification.Id = null;
                itemNotification.ItemId = _itemIdStore.GetItemId(item.Id);
                _notificationService.Add(itemNotification);
                return true;
            }
            else
            {
                // CopyProperties overwrites Id with the external id from the import object, so the
                // storage id is saved first and restored before Update.
                var id = notification.Id;
                _copier.CopyProperties<ImportExportItemNotification, ItemNotification>(item, notification);
                notification.Id = id;
                _notificationService.Update(notification, notification.Id);
                return true;
            }
        }

        public ImportExportItemNotification SetupInstance(IImportedInstance importedInstance)
        {
            var instance = importedInstance.Instance as ImportExportItemNotification;
            // Returns the instance unchanged when the cast yields null or there is no external id.
            // The same happens further down when no notification is stored for the resolved item.
            if (string.IsNullOrEmpty(instance?.Id))
                return instance;

            var itemId = _itemIdStore.GetItemId(instance.Id);
            var notification = _notificationService.Get().Where(x => x.ItemId == itemId).FirstOrDefault();
            if (notification == null)
                return instance;

            var copy = new ImportExportItemNotification();
            var storageCopier = new ObjectCopier(true);
            var instanceCopier = new ObjectCopier(true, 2);
            // Order matters: all stored values are copied first, and then only the properties
            // listed as imported overlay them. Columns absent from the import therefore keep their
            // stored values.
            storageCopier.CopyProperties(notification, copy);
            instanceCopier.CopyProperties(instance, copy, EntityConfigurationHelper.GetImportedProperties(importedInstance));
            // Sets the merged result as not deleted, whatever flag the two copies brought in.
            copy.IsDeleted = false;
            
            return copy;
        }
    }
}

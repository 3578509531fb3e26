/*
 * Persists assignments of items to devices, resolving both references to internal keys before the
 * base update. Reads hide consignment status unless the purchase service's consignment invoice
 * settings allow it. That setting is fetched once per repository instance, on the first read. When
 * it is off, each returned assignment has IsConsignment set to false.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemDeviceAssignmentDbRepository : ChangeTrackingEntityDbRepository<ItemDeviceAssignment>, IItemDeviceAssignmentRepository
    {
        private readonly IItemRepository _itemRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IPurchaseClientFactory _purchaseClientFactory;
        /// <summary>
        /// Created with thread-safe initialization, so concurrent first reads share one settings
        /// call. It blocks on the async request, and missing settings count as not allowed.
        /// </summary>
        private readonly Lazy<bool> _areConsignmentInvoicesAllowedLazy;

        private bool AreConsignmentInvoicesAllowed => _areConsignmentInvoicesAllowedLazy.Value;

        public ItemDeviceAssignmentDbRepository(DbContext dataContext, 
            IItemRepository itemRepository, 
            IDeviceRepository deviceRepository,
            IPurchaseClientFactory purchaseClientFactory) : base(dataContext)
        {
            _itemRepository = itemRepository;
            _deviceRepository = deviceRepository;
            _purchaseClientFactory = purchaseClientFactory;
            _areConsignmentInvoicesAllowedLazy = new Lazy<bool>(() =>
                _purchaseClientFactory.Create().GetConsignmentInvoiceSettingsAsync().Result?.AllowConsignment ?? false, true
            );
        }

        public override ItemDeviceAssignment Get(string id)
        {
            // When consignment is allowed, the entity comes back untouched. Otherwise a found
            // entity has IsConsignment cleared, and a null result is returned as is.
            if (AreConsignmentInvoicesAllowed)
            {
                return base.Get(id);
            }

            var itemDeviceAssignment = base.Get(id);
            if (itemDeviceAssignment != null)
            {
                itemDeviceAssignment.IsConsignment = false;
            }
            return itemDeviceAssignment;
        }

        /// <summary>
        /// This is an explicit interface implementation, so the consignment masking applies only to
        /// calls made through IItemDeviceAssignmentRepository. Calls on the class type reach
        /// base.Get() directly. It stays a query, as the services compose it further.
        /// </summary>
        IQueryable<ItemDeviceAssignment> IItemDeviceAssignmentRepository.Get()
        {
            if (AreConsignmentInvoicesAllowed)
            {
                return base.Get();
            }

            var itemDeviceAssignments = base.Get();
            foreach (var itemDeviceAssignment in itemDeviceAssignments)
            {
                itemDeviceAssignment.IsConsignment = false;
            }
            return itemDeviceAssignments;
        }

        protected override void UpdateInternalIds(ItemDeviceAssignment item)
        {
            // The device and item keys are queried through their repositories only when zero or
            // negative, so e.g. a DeviceInternalId of 12 stays 12. SingleOrDefault throws if
            // several rows share the same Id.
            item.DeviceInternalId = 
                item.DeviceInternalId <= 0 
                    ? _deviceRepository.Get().Where(x => x.Id == item.DeviceId).Select(x => x.InternalId).SingleOrDefault() 
                    : item.DeviceInternalId;

            item.ItemInternalId = 
                item.ItemInternalId <= 0 
                    ? _itemRepository.Get().Where(x => x.Id == item.ItemId).Select(x => x.InternalId).SingleOrDefault() 
                    : item.ItemInternalId;

            base.UpdateInternalIds(item);
        }
    }
}

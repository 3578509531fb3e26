/*
 * Extends the item contract with many-entity support and administration operations:
 * alternative-item updates, undelete by id, an overstocking check, demo item creation and ordering
 * info lookup.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationItemService : IItemService, IManyEntitiesService<Item>
    {
        bool UpdateAlternativeItem(string id, string alternativeItemId);

        Item Undelete(string id);
        bool IsOverstockingEnabled(string id);
        void CreateDemoItems(IDictionary<string, string> demoEntityIDs);

        /// <summary>
        /// Vendor ids and service vendor ids arrive as two separate read-only collections.
        /// </summary>
        IEnumerable<OrderingItemInfoView> GetOrderingInfo(IReadOnlyCollection<string> vendorIds,
            IReadOnlyCollection<string> serviceVendorIds);
    }
}

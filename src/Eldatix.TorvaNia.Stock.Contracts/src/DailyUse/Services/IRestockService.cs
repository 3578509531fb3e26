/*
 * Contract for restocking. Transform turns restock location views, item action quantities and
 * serialized instances into ActionRestockTriplet values, and AddMany takes those triplets with
 * serialized instances and a transaction id. Single restocks can be added with or without an item
 * action view.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IRestockService
    {
        IEnumerable<Restock> Add(Restock restock, SerializedItemInstanceView[] serializedItemInstances, ItemActionView view, string transactionId);

        /// <summary>
        /// Restock without an item action.
        /// </summary>
        IEnumerable<Restock> Add(Restock restock, SerializedItemInstanceView[] serializedItemInstances, string transactionId);

        IEnumerable<ItemActionView> AddMany(IEnumerable<ActionRestockTriplet> pairs, SerializedItemInstanceView[] serializedItemInstances, string transactionId);

        IEnumerable<ActionRestockTriplet> Transform(ItemLocationForRestockView[] views, ItemActionForRestockQuantity[] itemActionQuantities, SerializedItemInstanceView[] serializedInstances, string deviceId);

        /// <summary>
        /// Returns as a query the items on a device that can be restocked without an order.
        /// </summary>
        IQueryable<Item> ItemsAvailableForRestockWithoutOrder(string deviceId);
    }
}

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    #region using
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using DailyUse;
    using Security;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.DailyUse.Lookups;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.DailyUse.Services;
    using Contracts.DailyUse.Views;
    using Contracts.Views;
    using Domain.Model;
    using Infrastructure.Contracts.Repositories.DailyUse;

    #endregion

    /// <summary>
    /// Transfer services
    /// </summary>
    public partial class ItemActionLocationService : IItemActionLocationService
    {
        private IEnumerable<ItemLocationForItemActionView> GetItemLocationsForTransfer(string deviceId, string[] legacyCustomFields, ItemActionForPickView itemActionView)
        {
            var itemBarCodes = _dailyUseCodeEntityRepository.Get().Where(x => x.CodeType == CodeType.Barcode && x.EntityType == "Item")
                                                            .ToLookup(x => x.EntityId, x => x.Code);
            var locale = Thread.CurrentPrincipal.GetLocale();
            // Loaded once per action and filtered in memory per assignment. Only instances stored
            // at the assignment's location count as pickable serial numbers.
            var serializedInstances = _dailyUseSerializedItemInstanceService.GetEntitiesViews(deviceId, null, null);
            var itemAction = _itemActionService.GetView(itemActionView.Id);
            // Uncovered amount for this action; it starts at the available quantity and is
            // decremented per yielded location.
            var quantity = itemActionView.AvailableQuantity;

            // Remaining demand is captured by the lambdas and shared across stages. Because the
            // pipeline is lazy, each location's Quantity is computed from what is still uncovered
            // after the earlier locations. TakeWhile then subtracts that Quantity. For example,
            // with 10 needed and locations supplying 6, 6 and 5: the first two are taken, the second
            // for the 4 still open (10→4→0), and the third stops the sequence. The check runs before the subtraction, so the
            // location that covers the rest is kept. The int.MinValue comparison only turns the
            // assignment into a condition. Enumerating this sequence twice would continue from the
            // already reduced amount.
            return _dailyUseItemLocationAssignmentService.GetEntitiesViews(deviceId, new[] { itemActionView.ItemId }, false, true, true)
                                                         .AsEnumerable()
                                                         .Where(assignment => assignment.Quantity > 0)
                                                         .Where(assignment => assignment.Rule != LocationAssignmentRule.NoLocationAssigment)
                                                         .Where(assignment => assignment.Location.StorageDevice.DeviceType != DeviceType.Car)
                                                         .Select(assignment => new
                                                         {
                                                             assignment = assignment,
                                                             translations = CreateQuantityFromItem(assignment.Item, itemBarCodes, locale, legacyCustomFields)
                                                         })
                                                         .Select(a => new
                                                         {
                                                             assignment = a.assignment,
                                                             translations = a.translations,
                                                             serialNumbers = serializedInstances.Where(i => i.ItemId == a.assignment.Item.Id && i.StockLocationId == a.assignment.LocationId).Select(i => i.SerialNumber).ToArray()
                                                         })
                                                         .Select(a => new
                                                         {
                                                             assignment = a.assignment,
                                                             translations = a.translations,
                                                             serialNumbers = a.serialNumbers,
                                                             item = a.assignment.Item
                                                         })
                                                         .Select(a => new
                                                         {
                                                             assignment = a.assignment,
                                                             translations = a.translations,
                                                             serialNumbers = a.serialNumbers,
                                                             item = a.item,
                                                             capacity = !a.item.IsSerialized ? a.assignment.Quantity : a.serialNumbers.Length
                                                         })
                                                         .Select(a =>
                                                         {
                                                             var view = CreateLocationView(a.translations, a.assignment, itemActionView);
                                                             view.SerialNumbers = a.item.IsSerialized ? a.serialNumbers : null;
                                                             view.Quantity = Math.Min(quantity, a.capacity);
                                                             return view;
                                                         })
                                                         .AsEnumerable()
                                                          .TakeWhile(l => quantity > 0 && (quantity -= l.Quantity) != int.MinValue);
        }

        /// <summary>
        ///  Gets item locations for specific item actions, translated, ordered and grouped.
        /// </summary>
        /// <param name="deviceId">The identifier of the device items are allocated.</param>
        /// <param name="itemActions">The item actions.</param>
        /// <returns>
        /// The <see cref="IQueryable{T}" /> for <see cref="ItemLocationForItemActionView" />.
        /// </returns>
        public IQueryable<ItemLocationForItemActionView> GetItemLocationsForTransfer(string deviceId, ItemActionForPickView[] itemActions)
        {
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            // ToArray enumerates each stateful per-action sequence exactly once. Group IDs and
            // ordering then work on the same fixed set.
            var result = itemActions.Aggregate(Enumerable.Empty<ItemLocationForItemActionView>(), (sequence, item) =>
                sequence.Concat(GetItemLocationsForTransfer(deviceId, legacyCustomFields, item))).ToArray();


            // Group IDs are written into the materialised array before OrderLocations reads it.
            _locationIteratorService.CalculateGroupIDs(result, null);
            return _locationIteratorService.OrderLocations(result, null)
                .AsQueryable();
        }

        /// <summary>
        /// A non-negative quantity yields the full total, and a null total means unlimited. A
        /// negative quantity reduces the total. On coil devices the result is rounded down to whole
        /// packages, e.g. total 25, quantity -3, package 10 gives 22/10*10 = 20. packageQuantity
        /// must be non-zero on that path.
        /// </summary>
        private static int CalculateQuantity(int quantity, int? totalQuantity, int packageQuantity, bool isCoilStorageDevice)
        {
            if (quantity >= 0) return (totalQuantity ?? int.MaxValue);
            if (!isCoilStorageDevice) return (totalQuantity ?? int.MaxValue) + quantity;
            return ((totalQuantity ?? int.MaxValue) + quantity) / packageQuantity * packageQuantity;
        }

        /// <summary>
        /// Gets item locations for specific item actions, translated, ordered and grouped.
        /// </summary>
        /// <param name="deviceId">The identifier of the device items are allocated.</param>
        /// <param name="itemActions">The item actions.</param>
        /// <returns>
        /// The <see cref="IQueryable{T}" /> for <see cref="ItemLocationForItemActionView" />.
        /// </returns>
        public IQueryable<ItemLocationForItemActionView> GetItemLocationsForService(string deviceId, ItemActionForPickView[] itemActions)
        {
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            // Materialised once for the same reason as the transfer overload, so grouping and
            // ordering see one stable array.
            var result = itemActions.Aggregate(Enumerable.Empty<ItemLocationForItemActionView>(), (sequence, item) =>
                sequence.Concat(GetItemLocationsForService(deviceId, legacyCustomFields, item))).ToArray();

            _locationIteratorService.CalculateGroupIDs(result, null);
            return _locationIteratorService.OrderLocations(result, null)
                .AsQueryable();
        }
    }
}

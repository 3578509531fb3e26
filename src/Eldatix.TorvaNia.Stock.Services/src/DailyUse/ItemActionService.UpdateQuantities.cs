/*
 * Applies incoming quantity, price and serial-number values from a view to the stored quantity
 * record of an item action, and creates that record when none exists yet. Get supplies both the
 * action's current view and any stored record. Each field takes the incoming value first and
 * otherwise falls back to another source. Both branches refuse to lower the total quantity and
 * raise the received quantity to at least the restocked one. The record is then saved through
 * _quantitiesRepository and returned.
 */
using System;
using System.Data.Entity;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	public partial class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
	{
        /// <summary>
        /// Returns the updated or newly added record. Throws InvalidOperationException when the
        /// incoming total is below the current baseline.
        /// </summary>
        public ItemActionQuantity UpdateQuantities(ItemActionView view)
        {
            ItemActionQuantity quantity = null;
            var item = Get(view.Id);
            var itemView = item.Item1;
            var itemModel = item.Item2;

            if (itemModel != null)
            {
                // The stored record counts as current when it was saved against the view's present
                // version or is still waiting to synchronize. In that case its own values are the
                // fallback; otherwise the view's values are.
                var syncState = itemModel.LinkedEntityVersion == itemView.Version
                                || itemModel.PendingSynchronization;

                // If this total is null, the lifted comparison below is false, so nothing is refused.
                var totalQuantity = syncState ? itemModel.TotalQuantity : itemView.TotalQuantity;

                // For example, a baseline total of 10 with an incoming 8 throws, while an incoming
                // 10 or 12 passes.
                if (totalQuantity > view.TotalQuantity) throw new InvalidOperationException("Total quantity cannot be lowered.");

                itemModel.TotalQuantity = view.TotalQuantity;

                // Prices change only when the total actually changes. With an unchanged total they
                // keep the stored values, even when the record is out of date.
                if (totalQuantity != view.TotalQuantity)
                {
                    itemModel.TotalPrice = view.TotalPrice ?? (!syncState ? itemView.TotalPrice : itemModel.TotalPrice);
                    itemModel.PurchaseTotalPrice = view.PurchaseTotalPrice ?? (!syncState ? itemView.PurchaseTotalPrice : itemModel.PurchaseTotalPrice);
                    itemModel.PurchaseTotalGrossPrice = view.PurchaseTotalGrossPrice ?? (!syncState ? itemView.PurchaseTotalGrossPrice : itemModel.PurchaseTotalGrossPrice);   
                }

                // Quantities and the serial number are merged on every call, whether or not the
                // total changed.
                itemModel.RestockedQuantity = view.RestockedQuantity ?? (!syncState ? itemView.RestockedQuantity : itemModel.RestockedQuantity);
                itemModel.AvailableQuantity = view.AvailableQuantity ?? (!syncState ? itemView.AvailableQuantity : itemModel.AvailableQuantity);
                itemModel.ReceivedQuantity = view.ReceivedQuantity ?? (!syncState ? itemView.ReceivedQuantity : itemModel.ReceivedQuantity);
                itemModel.NotReceivedQuantity = view.NotReceivedQuantity ?? (!syncState ? itemView.NotReceivedQuantity : itemModel.NotReceivedQuantity);
                itemModel.SerialNumber = view.SerialNumber ?? (!syncState ? itemView.SerialNumber : itemModel.SerialNumber);
                // Records the view version this merge was based on, so the next call can tell
                // whether the record is current. A missing version is stored as 0.
                itemModel.LinkedEntityVersion = itemView.Version ?? 0;

                // Ensure that the quantity columns in the DB are updated as valid values otherwise depending on
                // the sync client version, there could be multiple errors

                if (itemModel.RestockedQuantity.HasValue && (!itemModel.ReceivedQuantity.HasValue || itemModel.RestockedQuantity > itemModel.ReceivedQuantity))
                {
                    // For example, restocked 5 with received 3, or with no received value, sets
                    // received to 5. Restocked 2 with received 4 leaves received at 4.
                    itemModel.ReceivedQuantity = itemModel.RestockedQuantity;
                }

                // The record is saved in this branch even when no value changed, so its version
                // link is refreshed.
                _quantitiesRepository.Update(itemModel, itemModel.Id);
                quantity = itemModel;
            }
            else
            {
                // Without a stored record, the view's total is the only baseline.
                if (itemView.TotalQuantity > view.TotalQuantity) throw new InvalidOperationException("Total quantity cannot be lowered.");
                
                // The new record uses the item action's Id as its own Id and takes each value from
                // the request, or else from the view.
                var newQuantity = new ItemActionQuantity
                {
                    Id = view.Id,
                    LinkedEntityVersion = itemView.Version ?? 0,
                    ItemActionId = view.Id,
                    TotalQuantity = view.TotalQuantity,
                    TotalPrice = view.TotalPrice ?? itemView.TotalPrice,
                    PurchaseTotalPrice = view.PurchaseTotalPrice ?? itemView.PurchaseTotalPrice,
                    PurchaseTotalGrossPrice = view.PurchaseTotalGrossPrice ?? itemView.PurchaseTotalGrossPrice,
                    RestockedQuantity = view.RestockedQuantity ?? itemView.RestockedQuantity,
                    AvailableQuantity = view.AvailableQuantity ?? itemView.AvailableQuantity,
                    ReceivedQuantity = view.ReceivedQuantity ?? itemView.ReceivedQuantity,
                    NotReceivedQuantity = view.NotReceivedQuantity ?? itemView.NotReceivedQuantity,
                    SerialNumber = view.SerialNumber ?? itemView.SerialNumber
                };

                // This applies the same received-versus-restocked rule as the branch for an
                // existing record.
                if (newQuantity.RestockedQuantity.HasValue && (!newQuantity.ReceivedQuantity.HasValue || newQuantity.RestockedQuantity > newQuantity.ReceivedQuantity))
                {
                    newQuantity.ReceivedQuantity = newQuantity.RestockedQuantity;
                }

                _quantitiesRepository.Add(newQuantity);
                quantity = newQuantity;
            }
            return quantity;
        }
	}
}

/*
 * Builds the read view of one item action by merging its base record with any daily-use record
 * sharing the id, then overlays a separately stored quantity record when that record matches the
 * chosen version. Both record sets are projected to one row shape, tagged with a Type (0 base, 1
 * daily-use) and an OrderVersion, and grouped by id so one row can be chosen as current. The raw
 * quantity record is returned alongside the view whether or not it was applied.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
    {
        private (ItemActionView, ItemActionQuantity) Get(string id)
        {
            // SingleOrDefault throws if more than one quantity record points at the same item
            // action id.
            var itemActionQuantity = _quantitiesRepository.Get()
                .SingleOrDefault(x => x.ItemActionId == id);

            var itemActions = _itemActionRepository.Get()
                .Where(x => x.Id == id);

            // Base rows use their own Version as OrderVersion, so their ordering is comparable
            // with the linked version on daily-use rows.
            var itemActionRows = itemActions
                .Select(itemAction => new
                {
                    itemAction.Id,
                    itemAction.ItemActionListId,
                    itemAction.ItemId,
                    itemAction.SerialNumber,
                    itemAction.TotalQuantity,
                    itemAction.AvailableQuantity,
                    itemAction.ReceivedQuantity,
                    itemAction.NotReceivedQuantity,
                    itemAction.RestockedQuantity,
                    itemAction.TotalPrice,
                    itemAction.PurchaseTotalPrice,
                    itemAction.PurchaseTotalGrossPrice,
                    itemAction.DeviceId,
                    itemAction.Units,
                    itemAction.Rule,
                    itemAction.LineReference,
                    itemAction.Version,
                    itemAction.IsDeleted,
                    Type = 0,
                    OrderVersion = itemAction.Version
                })
                .ToArray();

            // Daily-use rows carry no line reference and are ordered by the base version they were
            // derived from (LinkedEntityVersion).
            var dailyUseItemActions = _dailyUseItemActionRepository.Get()
                .Where(x => x.Id == id);

            // Every row has the same id, so at most one group forms. Current is the row with the
            // highest OrderVersion, and on a tie the daily-use row wins. For example, base Version
            // 5 and daily-use linked to 5 gives the daily-use row, while base Version 6 gives the
            // base row. Version prefers the daily-use row's own version, and LineReference comes
            // only from a base row.
            var entry = dailyUseItemActions
                .Select(itemAction => new
                {
                    itemAction.Id,
                    itemAction.ItemActionListId,
                    itemAction.ItemId,
                    itemAction.SerialNumber,
                    itemAction.TotalQuantity,
                    itemAction.AvailableQuantity,
                    itemAction.ReceivedQuantity,
                    itemAction.NotReceivedQuantity,
                    itemAction.RestockedQuantity,
                    itemAction.TotalPrice,
                    itemAction.PurchaseTotalPrice,
                    itemAction.PurchaseTotalGrossPrice,
                    itemAction.DeviceId,
                    itemAction.Units,
                    itemAction.Rule,
                    LineReference = string.Empty,
                    itemAction.Version,
                    itemAction.IsDeleted,
                    Type = 1,
                    OrderVersion = itemAction.LinkedEntityVersion
                })
                .ToArray()
                .Concat(itemActionRows)
                .GroupBy(itemAction => itemAction.Id)
                .Select(group => new
                {
                    Current = group
                        .OrderByDescending(itemAction => itemAction.OrderVersion)
                        .ThenByDescending(itemAction => itemAction.Type)
                        .FirstOrDefault(),
                    Version = (group.FirstOrDefault(itemAction => itemAction.Type == 1) ?? group.FirstOrDefault()).Version,
                    LineReference = group.FirstOrDefault(itemAction => itemAction.Type == 0)?.LineReference
                })
                .Where(itemAction => !itemAction.Current.IsDeleted)
                .SingleOrDefault();

            // Reached when neither repository has the id or the current row is deleted; the
            // quantity record is still returned to the caller.
            if (entry == null)
            {
                return (null, itemActionQuantity);
            }

            // The stored quantity is applied only if it belongs to this id and either matches the
            // current row's version or is still pending synchronization; otherwise the row's own
            // figures are used.
            var quantity = entry.Current.Id == itemActionQuantity?.ItemActionId &&
                           (entry.Current.Version == itemActionQuantity?.LinkedEntityVersion ||
                            itemActionQuantity?.PendingSynchronization == true)
                ? itemActionQuantity
                : null;

            // Quantities and prices fall back to the current row when no quantity record applies,
            // with missing nullable quantities becoming zero.
            var view = new ItemActionView
            {
                Id = entry.Current.Id,
                SerialNumber = entry.Current.SerialNumber,
                ItemActionListId = entry.Current.ItemActionListId,
                DeviceId = entry.Current.DeviceId,
                AvailableQuantity = quantity?.AvailableQuantity ?? entry.Current.AvailableQuantity.GetValueOrDefault(),
                RestockedQuantity = quantity?.RestockedQuantity ?? entry.Current.RestockedQuantity.GetValueOrDefault(),
                ReceivedQuantity = quantity?.ReceivedQuantity ?? entry.Current.ReceivedQuantity.GetValueOrDefault(),
                NotReceivedQuantity = quantity?.NotReceivedQuantity ?? entry.Current.NotReceivedQuantity.GetValueOrDefault(),
                TotalQuantity = quantity?.TotalQuantity ?? entry.Current.TotalQuantity,
                Units = entry.Current.Units,
                Version = entry.Current.Version,
                TotalPrice = quantity?.TotalPrice ?? entry.Current.TotalPrice,
                PurchaseTotalPrice = quantity?.PurchaseTotalPrice ?? entry.Current.PurchaseTotalPrice,
                PurchaseTotalGrossPrice = quantity?.PurchaseTotalGrossPrice ?? entry.Current.PurchaseTotalGrossPrice,
                Rule = entry.Current.Rule,
                LineReference = entry.LineReference
            };

            return (view, itemActionQuantity);
        }
    }
}

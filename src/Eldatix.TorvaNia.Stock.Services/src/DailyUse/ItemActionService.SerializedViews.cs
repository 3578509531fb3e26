/*
 * Builds serialized item action views by merging base item actions with their daily-use copies and
 * keeping one current record per Id. Each current record is paired with the quantity rows recorded
 * against older versions. Both repositories are projected to one shape and quantities are loaded
 * into memory. The merge, join and expansion all run in memory before the result is wrapped back
 * as a queryable.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
    {
        /// <summary>
        /// Each call reads both item action tables and every serialized quantity row, so its cost
        /// follows table size rather than any filter the caller applies afterwards.
        /// </summary>
        public IQueryable<ItemActionView> GetSerializedViews()
        {
            // Type 0 marks a base record, and its own Version is its ordering key. Both
            // projections keep the same member names, types and order so they share one anonymous
            // type that Concat can merge. AsEnumerable moves the later steps into memory.
            var itemActions = _itemActionRepository.Get().Where(x => x.SerialNumber != null)
                .Select(x => new
                {
                    x.Id, x.ItemActionListId, x.ItemId, x.SerialNumber, x.TotalQuantity, x.AvailableQuantity, x.ReceivedQuantity, x.NotReceivedQuantity, x.RestockedQuantity,
                    x.TotalPrice, x.PurchaseTotalPrice, x.PurchaseTotalGrossPrice, x.DeviceId, x.Units, x.Rule, x.Version, x.IsDeleted, Type = 0, OrderVersion = x.Version
                }).AsEnumerable();

            // A daily-use record is ordered by the version of the entity it was linked to, not by
            // its own Version. A copy linked to base version 5 therefore competes with that base
            // record at 5.
            var dailyUseItemActions = _dailyUseItemActionRepository.Get().Where(x => x.SerialNumber != null)
                .Select(x => new
                {
                    x.Id, x.ItemActionListId, x.ItemId, x.SerialNumber, x.TotalQuantity, x.AvailableQuantity, x.ReceivedQuantity, x.NotReceivedQuantity, x.RestockedQuantity,
                    x.TotalPrice, x.PurchaseTotalPrice, x.PurchaseTotalGrossPrice, x.DeviceId, x.Units, x.Rule, x.Version, x.IsDeleted, Type = 1, OrderVersion = x.LinkedEntityVersion
                }).AsEnumerable();

            // Loaded once as an array, so the GroupJoin below scans memory instead of querying
            // again for each item action.
            var itemActionQuantities = _quantitiesRepository.Get().Where(x => x.SerialNumber != null).ToArray();

            // Records from both sources are grouped by Id. The highest OrderVersion wins, and a
            // tie goes to the daily-use copy (Type 1). For example, a base Version 5 and an
            // override linked to 5 give the override, while a base Version 7 gives the base. If
            // the winner is deleted, the Id is dropped. One row is produced per quantity made
            // against a version older than LinkedEntityVersion, or a single row if there is none.
            var result = dailyUseItemActions.Concat(itemActions)
                .GroupBy(itemAction => itemAction.Id)
                .Select(group => new
                {
                    Current = group.OrderByDescending(itemAction => itemAction.OrderVersion).ThenByDescending(itemAction => itemAction.Type).FirstOrDefault(),
                    LinkedEntityVersion = (group.FirstOrDefault(itemAction => itemAction.Type == 1) ?? group.FirstOrDefault()).Version
                })
                .Where(itemAction => !itemAction.Current.IsDeleted)
                .ToArray()
                .GroupJoin(itemActionQuantities, pair => pair.Current.Id, quantity => quantity.ItemActionId, (pair, quantities) => new { pair, quantities })
                .SelectMany(a => a.quantities.Where(x => x.LinkedEntityVersion < a.pair.LinkedEntityVersion).DefaultIfEmpty(), (a, quantity) => new ItemActionView()
            {
                Id = a.pair.Current.Id,
                ItemActionListId = a.pair.Current.ItemActionListId,
                ItemId = a.pair.Current.ItemId,
                SerialNumber = a.pair.Current.SerialNumber,
                TotalQuantity = a.pair.Current.TotalQuantity,
                AvailableQuantity = a.pair.Current.AvailableQuantity,
                ReceivedQuantity = a.pair.Current.ReceivedQuantity,
                NotReceivedQuantity = a.pair.Current.NotReceivedQuantity,
                RestockedQuantity = a.pair.Current.RestockedQuantity,
                TotalPrice = a.pair.Current.TotalPrice,
                PurchaseTotalPrice = a.pair.Current.PurchaseTotalPrice,
                PurchaseTotalGrossPrice = a.pair.Current.PurchaseTotalGrossPrice,
                DeviceId = a.pair.Current.DeviceId,
                Units = a.pair.Current.Units,
                Rule = a.pair.Current.Rule,
                Version = a.pair.Current.Version,
                IsDeleted = a.pair.Current.IsDeleted
            }).AsQueryable();

            // The queryable wraps an in-memory sequence, so further Where or Select calls by the
            // caller run in memory, not in the database.
            return result;
        }
    }
}

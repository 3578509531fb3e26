/*
 * Builds pick rows for item actions by merging plain item action records with daily-use links that
 * share their Ids, keeping one current record per Id and expanding it against quantity records.
 * Both sources and all quantity records are loaded into memory first, so the grouping, ordering
 * and joining run as LINQ to Objects.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
    {
        /// <summary>
        /// The returned IQueryable wraps an in-memory array, so a caller's further Where or Select
        /// runs in memory and is not translated to a database query. Null optional quantities come
        /// out as 0, while TotalQuantity is copied as it is.
        /// </summary>
        public IQueryable<ItemActionPickView> GetPickViews()
        {
            // These Type tags break ties. When two records for one Id share an OrderVersion,
            // sorting Type descending puts the daily-use record (1) ahead of the item action (0).
            const int itemActionType = 0;
            const int dailyUseType = 1;

            // Here OrderVersion is the record's own Version. AsEnumerable ends the database query,
            // so the later Concat and GroupBy work on loaded objects.
            var itemActions = _itemActionRepository.Get()
                .Select(itemAction => new
                {
                    itemAction.Id,
                    itemAction.ItemActionListId,
                    itemAction.TotalQuantity,
                    itemAction.AvailableQuantity,
                    itemAction.RestockedQuantity,
                    itemAction.NotReceivedQuantity,
                    itemAction.DeviceId,
                    itemAction.ItemId,
                    itemAction.Version,
                    itemAction.IsDeleted,
                    Type = itemActionType,
                    OrderVersion = itemAction.Version
                })
                .AsEnumerable();

            // For a link, OrderVersion is LinkedEntityVersion rather than its own Version.
            // Example: Id 5 has an item action at Version 3 and a link with LinkedEntityVersion 3,
            // so the link becomes current; if the link's LinkedEntityVersion were 2, the item
            // action would win.
            var dailyUseLinks = _dailyUseItemActionRepository.Get().
                Select(itemAction => new
                {
                    itemAction.Id,
                    itemAction.ItemActionListId,
                    itemAction.TotalQuantity,
                    itemAction.AvailableQuantity,
                    itemAction.RestockedQuantity,
                    itemAction.NotReceivedQuantity,
                    itemAction.DeviceId,
                    itemAction.ItemId,
                    itemAction.Version,
                    itemAction.IsDeleted,
                    Type = dailyUseType,
                    OrderVersion = itemAction.LinkedEntityVersion
                })
                .AsEnumerable();

            // Loaded once into an array, so the GroupJoin below matches each current record
            // against it in memory by ItemActionId.
            var itemActionQuantities = _quantitiesRepository.Get().ToArray();

            // An Id whose newest record is deleted is dropped entirely, even if older records are
            // not. Each kept entry yields one row per quantity record whose LinkedEntityVersion matches
            // its Version, or a single row when none match.
            return dailyUseLinks.Concat(itemActions)
                    .GroupBy(itemAction => itemAction.Id)
                    .Select(group => new
                    {
                        Current = group.OrderByDescending(itemAction => itemAction.OrderVersion)
                            .ThenByDescending(itemAction => itemAction.Type)
                            .FirstOrDefault(),
                        Version = (group.FirstOrDefault(itemAction => itemAction.Type == dailyUseType) ?? group.FirstOrDefault()).Version
                    })
                    .Where(itemAction => !itemAction.Current.IsDeleted)
                    .ToArray()
                    .GroupJoin(itemActionQuantities, pair => pair.Current.Id, quantity => quantity.ItemActionId, (pair, quantities) => new { pair, quantities })
                    .SelectMany(a => a.quantities.Where(q => q.LinkedEntityVersion == a.pair.Current.Version).DefaultIfEmpty(),
                        (a, q) => new ItemActionPickView
                        {
                            Id = a.pair.Current.Id,
                            ItemActionListId = a.pair.Current.ItemActionListId,
                            TotalQuantity = a.pair.Current.TotalQuantity,
                            AvailableQuantity = a.pair.Current.AvailableQuantity ?? 0,
                            RestockedQuantity = a.pair.Current.RestockedQuantity ?? 0,
                            NotReceivedQuantity = a.pair.Current.NotReceivedQuantity ?? 0,
                            DeviceId = a.pair.Current.DeviceId,
                            ItemId = a.pair.Current.ItemId
                        }).AsQueryable();
        }
    }
}

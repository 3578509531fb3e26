/*
 * Administers pick records that are synced from daily use. It keeps the picked totals of pick-list
 * lines in step and reports how much of each picked item a device still holds. Add stores a pick,
 * recounts the matching pick-list line from all stored picks for that list and item, and then asks
 * the pick-list service whether the list is complete. Incoming daily-use picks are used as they
 * arrive, and a stored pick is replaced only when the incoming version is not older.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.Security;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
    using Eldatix.TorvaNia.Stock.Contracts.Services;
    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

    public sealed class AdministrationPickService : AdministrationStockEntityService<Pick, Pick>, IAdministrationPickService
    {
        private readonly IPickListService _pickListService;
        private readonly IPickListItemRelationRepository _pickListItemRelationRepository;
        private readonly IReturnedQuantityRepository _returnedRepository;

        public AdministrationPickService(IPickRepository repository, IPickListService pickListService, IPickListItemRelationRepository pickListItemRelationRepository, IReturnedQuantityRepository returnedRepository, IItemRepository itemRepository, ObjectCopier copier)
            : base(repository, copier)
        {
            this._pickListService = pickListService;
            this._pickListItemRelationRepository = pickListItemRelationRepository;
            this._returnedRepository = returnedRepository;
        }

        /// <summary>
        /// Returns the same instance it is given, so no copy is made, and properties is ignored.
        /// </summary>
        public override Pick CreateNewFromDailyUseEntity(Pick dailyUseEntity, string[] properties)
        {
            return dailyUseEntity;
        }

        /// <summary>
        /// Deleted picks are skipped. base.Add is called directly, so the pick-list recount in the
        /// Add override below does not run for mass updates.
        /// </summary>
        public void AddFromDailyUseMassUpdate(Pick dailyUseEntity)
        {
            var pick = CreateNewFromDailyUseEntity(dailyUseEntity, null);

            if (!dailyUseEntity.IsDeleted)
            {
                base.Add(pick);
            }
        }

        public override void Add(Pick item)
        {
            base.Add(item);
            // Picks without a pick list need no recount.
            if (!string.IsNullOrEmpty(item.PickListId))
            {
                // Only lines of pick lists without fixed quantities are recounted. SingleOrDefault
                // throws if more than one line matches the list and item.
                var pickListItem = _pickListItemRelationRepository.Get()
                                    .SingleOrDefault(
                                        x =>
                                            x.PickListId == item.PickListId &&
                                            x.PickList.FixedQuantities == false && x.ItemId == item.ItemId);

                if (pickListItem != null)
                {

                    // The total is rebuilt from every stored pick for this list and item rather
                    // than incremented, and DefaultIfEmpty(0) keeps it at 0 when none match. For
                    // example, picks of 4 and 6 give 10.
                    pickListItem.PickedQuantity = Repository.Get()
                                    .Where(x => x.PickListId == item.PickListId &&
                                                x.ItemId == item.ItemId)
                                    .Select(x => x.Quantity)
                                    .DefaultIfEmpty(0)
                                    .Sum();

                    _pickListItemRelationRepository.Update(pickListItem, pickListItem.Id);
                    // Runs after the line is updated, so the completeness check sees the new
                    // count.
                    _pickListService.CloseIfCompleted(item.PickListId);
                }
                else
                {
                    // When no line matches, either because it is missing or because the list has
                    // fixed quantities, the customer, item and list are logged and the add still
                    // stands.
                    StockEventSource.AdministrationLog.UnableToUpdatePickListItem(Thread.CurrentPrincipal.GetCustomerId(),
                        item.ItemId, item.PickListId);
                }
            }
        }

        public override bool ShouldUpdateExistingFromDailyUseEntity(Pick entity, Pick dailyUseEntity)
        {
            // Equal versions also update. A stored 3 with an incoming 3 gives true, and a stored 4
            // with an incoming 3 gives false.
            return entity.Version <= dailyUseEntity.Version;
        }


        /// <summary>
        /// For each requested device and item pair that still has stock out, returns the picked
        /// quantity not yet returned. Pairs with nothing left are absent from the result.
        /// </summary>
        public IReadOnlyCollection<(string DeviceId, string ItemId, int Quantity)> GetDurableItemsPickedQuantities(IReadOnlyCollection<(string DeviceId, string ItemId)> items)
        {
            // Null or empty input gives an empty array without querying.
            if (items == null || items.Count == 0)
            {
                return new (string DeviceId, string ItemId, int Quantity)[0];
            }

            var deviceIds = new HashSet<string>();
            foreach (var deviceId in items.Select(x => x.DeviceId))
            {
                deviceIds.Add(deviceId);
            }

            // Remaining subtracts the pick's own ReturnedQuantity, with null counted as 0, and
            // picks with nothing left are dropped in the query.
            var query = Repository.Get()
                .AsNoTracking()
                .Select(pick => new
                {
                    pick.Id,
                    pick.DeviceId,
                    pick.ItemId,
                    Remaining = pick.Quantity - (pick.ReturnedQuantity ?? 0)
                })
                .Where(pick => pick.Remaining > 0);

            // Loads into memory the summed Quantity of all returned records for each pick, across
            // all devices, for use in the subtraction after the join.
            var returnedQuantities = _returnedRepository.Get().AsNoTracking()
                .GroupBy(r => r.PickId)
                .Select(g => new
                {
                    PickId = g.Key,
                    TotalReturned = g.Sum(r => r.Quantity)
                })
                .ToDictionary(x => x.PickId, x => x.TotalReturned);

            var pickedItems = query
                .Select(pick => new
                             {
                                 pick.Id,
                                 pick.DeviceId,
                                 pick.ItemId,
                                 pick.Remaining
                             });

            // The device filter runs in the query only when a single device is requested. With
            // several devices, all remaining picks are loaded and the join narrows them.
            if (deviceIds.Count == 1)
            {
                var singleDevice = deviceIds.Single();
                pickedItems = pickedItems.Where(x => x.DeviceId == singleDevice);
            }

            var matchedPicks = new List<(string DeviceId, string ItemId, int Quantity)>();
            // The join runs in memory on DeviceId and ItemId, so a pair listed twice in items
            // matches twice and counts twice. Remaining is then reduced by the returned records:
            // Quantity 10, ReturnedQuantity 2 and returned records of 3 leave 5. Rows at 0 or
            // below are dropped before the sum per pair.
            matchedPicks.AddRange(pickedItems.ToList()
                .Join(items,
                    pick => new { pick.DeviceId, pick.ItemId, },
                    item => new { item.DeviceId, item.ItemId },
                    (pick, item) => new
                    {
                        pick.DeviceId,
                        pick.ItemId,
                        pick.Id,
                        Remaining = pick.Remaining - (returnedQuantities.TryGetValue(pick.Id, out var returned) ? returned : 0)
                    })
                .Where(picks => picks.Remaining > 0)
                .GroupBy(picks => new { picks.DeviceId, picks.ItemId })
                .Select(groupedPicks => (
                             groupedPicks.Key.DeviceId,
                             groupedPicks.Key.ItemId,
                             Quantity: groupedPicks.Sum(x => x.Remaining)
                         )));
            return matchedPicks.AsReadOnly();
        }
    }
}

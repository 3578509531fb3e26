/*
 * Records a new quantity for an item location assignment in the daily-use store. UpdateQuantity
 * loads the base assignment and any daily-use record with the same id. If a daily-use record
 * exists, it is updated in place. Otherwise the incoming view is mutated, converted by the
 * daily-use assignment service and added as a new record. Both branches apply the same rules for
 * maximum quantity, restock time and lot number, and stamp the base assignment's version on the
 * daily-use record, while Get passes the quantity repository's query straight through.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System;
    using System.Linq;
    using System.Data.Entity;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

    public class ItemLocationQuantityService : Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services.IDailyUseItemLocationQuantityService
    {
        private readonly IItemLocationQuantityRepository _repo;
        private readonly IDailyUseItemLocationAssignmentRepository _dailyUseItemLocationAssignmentRepository;
        private readonly Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services.IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.IItemLocationAssignmentRepository _itemLocationAssignmentRepository;

        public ItemLocationQuantityService(IItemLocationQuantityRepository repo, IDailyUseItemLocationAssignmentRepository dailyUseItemLocationAssignmentRepository, Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.IItemLocationAssignmentRepository itemLocationAssignmentRepository, Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services.IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService)
        {
            this._repo = repo;
            this._dailyUseItemLocationAssignmentRepository = dailyUseItemLocationAssignmentRepository;
            this._dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            this._itemLocationAssignmentRepository = itemLocationAssignmentRepository;
        }

        public void UpdateQuantity(ItemLocationAssignmentView itemLocationAssignment, int quantity, ChangeReason reason, string lotNumber = null, int? maxQuantity = null, DateTimeOffset? lastInventory = null)
        {
            // The base entity is read only for its Version; when it is not found the linked
            // version becomes 0.
            var entity = this._itemLocationAssignmentRepository.Get(itemLocationAssignment.Id);
            var dailyUseEntity = this._dailyUseItemLocationAssignmentRepository.Get(itemLocationAssignment.Id);

            if (dailyUseEntity != null)
            {
                dailyUseEntity.Quantity = quantity;
                // MaxQuantity is raised only on a withdrawal reason when the stored maximum is
                // below the target, which is maxQuantity or, if that is null, quantity; e.g.
                // stored 10, maxQuantity null, quantity 12 and ItemWithdrawn give 12. In every
                // other case the view's MaxQuantity is taken.
                dailyUseEntity.MaxQuantity = dailyUseEntity.MaxQuantity < (maxQuantity ?? quantity) && (reason == ChangeReason.ItemWithdrawn || reason == ChangeReason.ManualWithdrawal) ? (maxQuantity ?? quantity) : itemLocationAssignment.MaxQuantity;
                dailyUseEntity.LastInventory = lastInventory.HasValue ? lastInventory : itemLocationAssignment.LastInventory;
                dailyUseEntity.ChangeReason = reason;
                dailyUseEntity.LinkedEntityVersion = entity?.Version ?? 0;
                // Only a deposit stamps LastRestock with the current time; other reasons copy the
                // view's value.
                dailyUseEntity.LastRestock = reason == ChangeReason.ItemDeposited ? DateTimeOffset.Now : itemLocationAssignment.LastRestock;
                dailyUseEntity.Rule = itemLocationAssignment.Rule;
                // A quantity of zero or below clears the lot number; otherwise a supplied lot
                // replaces the stored one and a null lot keeps it.
                dailyUseEntity.LotNumber = quantity > 0 ? lotNumber ?? dailyUseEntity.LotNumber : null;
                this._dailyUseItemLocationAssignmentRepository.Update(dailyUseEntity, itemLocationAssignment.Id);
            }
            else
            {
                itemLocationAssignment.Quantity = quantity;
                itemLocationAssignment.MaxQuantity = itemLocationAssignment.MaxQuantity < (maxQuantity ?? quantity) && (reason == ChangeReason.ItemWithdrawn || reason == ChangeReason.ManualWithdrawal) ? (maxQuantity ?? quantity) : itemLocationAssignment.MaxQuantity;
                itemLocationAssignment.LastInventory = lastInventory.HasValue ? lastInventory : itemLocationAssignment.LastInventory;
                itemLocationAssignment.ChangeReason = reason;
                itemLocationAssignment.LastRestock = reason == ChangeReason.ItemDeposited ? DateTimeOffset.Now : itemLocationAssignment.LastRestock;
                itemLocationAssignment.Rule = itemLocationAssignment.Rule;
                itemLocationAssignment.LotNumber = quantity > 0 ? lotNumber ?? itemLocationAssignment.LotNumber : null;
                // Transform runs after the view has been updated, so the new record carries the
                // new values; its version is set afterwards because it comes from the base entity,
                // not the view.
                dailyUseEntity = this._dailyUseItemLocationAssignmentService.Transform(itemLocationAssignment);
                dailyUseEntity.LinkedEntityVersion = entity?.Version ?? 0;
                this._dailyUseItemLocationAssignmentRepository.Add(dailyUseEntity);
            }
        }

        public IQueryable<Eldatix.TorvaNia.Stock.DailyUse.ItemLocationQuantity> Get()
        {
            return this._repo.Get();
        }

    }
}

/*
 * Stores item location quantities and fills in the internal id of the linked item location
 * assignment before the base handles its own internal ids.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class ItemLocationQuantityDbRepository
        : DailyUseDeletableEntityDbRepository<ItemLocationQuantity>, IItemLocationQuantityRepository
    {
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;

        public ItemLocationQuantityDbRepository(DbContext context, IItemLocationAssignmentRepository itemLocationAssignmentRepository) : base(context)
        {
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
        }

        /// <summary>
        /// The assignment must exist: the result of Get is dereferenced without a null check. Its
        /// InternalId is copied first, then the base fills in the remaining internal ids.
        /// </summary>
        protected override void UpdateInternalIds(ItemLocationQuantity item)
        {
            item.ItemLocationAssignmentInternalId =
                _itemLocationAssignmentRepository.Get(item.ItemLocationAssignmentId).InternalId;

            base.UpdateInternalIds(item);
        }
    }
}

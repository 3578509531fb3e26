/*
 * Stores ItemTranslation entities through the change-tracking base repository. Before a save, it
 * resolves the translation's item internal id from the item repository. Before each initial-state
 * or current-state snapshot, it loads a missing TranslationEntry from the context. The static
 * constructor adds TranslationEntry to the resolver's always-serialized fields.
 */
namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Tracking;
    using Eldatix.TorvaNia.Stock.Contracts.Model;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

    /// <summary>
    /// The item translation repository.
    /// </summary>
    public class ItemTranslationDbRepository: ChangeTrackingEntityDbRepository<ItemTranslation>, IItemTranslationRepository
    {
        /// <summary>
        /// The item repository.
        /// </summary>
        private readonly IItemRepository _itemRepository;

        /// <summary>
        /// Runs once per type, before the first instance is created, so the field is registered
        /// before any snapshot is taken.
        /// </summary>
        static ItemTranslationDbRepository()
        {
            ChangeTrackingContractResolver.AlwaysSerializedFields.Add(nameof(ItemTranslation.TranslationEntry));            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemTranslationDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="itemRepository">
        /// The item repository.
        /// </param>
        public ItemTranslationDbRepository(DbContext dbContext, IItemRepository itemRepository) : base(dbContext)
        {
            this._itemRepository = itemRepository;
        }

        /// <summary>
        /// Update Internal Ids
        /// </summary>
        /// <param name="item"></param>
        protected override void UpdateInternalIds(ItemTranslation item)
        {
            
            // An ItemInternalId of zero or below counts as unset. A positive value is kept without
            // a query.
            if (item.ItemInternalId <= 0)
            {
                // Single throws if no item, or more than one, has this ItemId, so the save fails
                // rather than storing a missing link.
                item.ItemInternalId =
                    _itemRepository
                        .Get()
                        .Where(x => x.Id == item.ItemId)
                        .Select(x => x.InternalId).Single();
            }
            
            // Runs after the lookup, so the base step sees ItemInternalId already set.
            base.UpdateInternalIds(item);
        }

        /// <inheritdoc />
        protected override System.Dynamic.ExpandoObject GetEntityInitialState(ItemTranslation entity)
        {            

            if (entity.TranslationEntry == null)
            {
                // Find checks entities the context already tracks before querying. If no row
                // matches, it returns null and TranslationEntry stays null.
                entity.TranslationEntry = DbContext.Set<TranslationEntry>().Find(entity.TranslationEntryInternalId);
            }            
            

            return base.GetEntityInitialState(entity);
        }

        /// <inheritdoc />
        protected override System.Dynamic.
ExpandoObject GetEntityCurrentState(ItemTranslation entity)
        {

            if (entity.TranslationEntry == null)
            {
                // Loads the entry the same way as for the initial state, so both snapshots are
                // taken with TranslationEntry filled.
                entity.TranslationEntry = DbContext.Set<TranslationEntry>().Find(entity.TranslationEntryInternalId);
            }

            

            return base.GetEntityCurrentState(entity);
        }
    }
}

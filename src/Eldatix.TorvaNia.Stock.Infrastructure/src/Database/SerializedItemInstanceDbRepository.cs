namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using Contracts.Repositories;
    using Domain.Model;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Tracking;

    /// <summary>
    /// The serialized item instance db repository.
    /// </summary>
    public class SerializedItemInstanceDbRepository : ChangeTrackingEntityDbRepository<SerializedItemInstance>, ISerializedItemInstanceRepository
    {
        /// <summary>
        /// The item repository.
        /// </summary>
        private readonly IItemRepository _itemRepository;

        /// <summary>
        /// The stock location repository.
        /// </summary>
        private readonly IStockLocationRepository _stockLocationRepository;

        

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedItemInstanceDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="itemRepository">
        /// The item repository.
        /// </param>
        /// <param name="stockLocationRepository">
        /// The stock location repository.
        /// </param>
        public SerializedItemInstanceDbRepository(
            DbContext dbContext, 
            IItemRepository itemRepository, 
            IStockLocationRepository stockLocationRepository) 
            : base(dbContext)
        {
            _itemRepository = itemRepository;
            _stockLocationRepository = stockLocationRepository;
        }


        

        /// <summary>
        /// Update Internal Ids
        /// </summary>
        /// <param name="item">
        /// Item being updated
        /// </param>
        protected override void UpdateInternalIds(SerializedItemInstance item)
        {
            // A positive ItemInternalId is kept. Otherwise SingleOrDefault gives the default value
            // for an unknown ItemId instead of throwing, and throws only when several items share
            // the Id.
            item.ItemInternalId = item.ItemInternalId <= 0
                ? _itemRepository
                    .Get()
                    .Where(x => x.Id == item.ItemId)
                    .Select(x => x.InternalId)
                    .SingleOrDefault()
                : item.ItemInternalId;
            
            // The nullable key is resolved only when it has no value, so an existing value is
            // never replaced. A null or empty StockLocationId leaves it without a value and skips
            // the query.
            if (!item.StockLocationInternalId.HasValue)
            {
                item.StockLocationInternalId = string.IsNullOrEmpty(item.StockLocationId)
                                             ? default(int?)
                                             : _stockLocationRepository
                                                   .Get()
                                                   .Where(x => x.Id == item.StockLocationId)
                                                   .Select(x => x.InternalId)
                                                   .SingleOrDefault();
            }

            // When no location key is set, the Location navigation is cleared so it agrees with
            // the key. Left set, it could give Entity Framework a related entity to link or insert
            // on save.
            if (!item.StockLocationInternalId.HasValue)
            {
                item.Location = null;
            }

            base.UpdateInternalIds(item);
        }
    }
}

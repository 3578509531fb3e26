namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Tracking;

    /// <summary>
    /// The service list item db repository.
    /// </summary>
    public class ServiceListItemDbRepository : ChangeTrackingEntityDbRepository<ServiceListItem>,
        Contracts.Repositories.Administration.IAdministrationServiceListItemRepository
    {
        /// <summary>
        /// The item repository.
        /// </summary>
        private readonly Contracts.Repositories.IItemRepository _itemRepository;

        /// <summary>
        /// The service list.
        /// </summary>
        private readonly Contracts.Repositories.IServiceListRepository _lists;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceListItemDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="lists">
        /// The lists.
        /// </param>
        /// <param name="itemRepository">
        /// The item repository.
        /// </param>
        public ServiceListItemDbRepository(
            System.Data.Entity.DbContext dbContext,
            Contracts.Repositories.IServiceListRepository lists,
            Contracts.Repositories.IItemRepository itemRepository) : base(dbContext)
        {
            _lists = lists;
            _itemRepository = itemRepository;
        }


        /// <summary>
        /// The update internal ids.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        protected override void UpdateInternalIds(ServiceListItem item)
        {
            // Both keys are overwritten on every call, with no check for a key already set.
            // ServiceListId and ItemId must therefore always be filled in. The list is resolved
            // first, then the item.
            var list = _lists.Get(item.ServiceListId);
            item.ServiceListInternalId = list.InternalId;
            item.ItemInternalId = _itemRepository.Get(item.ItemId).InternalId;

            base.UpdateInternalIds(item);
        }


    }
}

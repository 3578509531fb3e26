namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System.Data.Entity;
    using System.Linq.Expressions;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Contracts.Model;

    /// <summary>
    /// The service list item history db repository.
    /// </summary>
    public class ServiceListItemHistoryDbRepository
       : EntityDbRepository<ServiceListItemHistory>, IServiceListItemHistoryRepository
    {
        /// <summary>
        /// The service list item repository.
        /// </summary>
        private readonly IServiceListItemRepository _serviceListItemRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceListItemHistoryDbRepository"/> class.
        /// </summary>
        /// <param name="dataContext">Database Context</param>
        /// <param name="serviceListItemRepository">The service list item repository.</param>
        public ServiceListItemHistoryDbRepository(DbContext dataContext, IServiceListItemRepository serviceListItemRepository) 
            : base(dataContext)
        {
            _serviceListItemRepository = serviceListItemRepository;
        }



        /// <summary>
        /// The update internal ids.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        protected override void UpdateInternalIds(ServiceListItemHistory item)
        {
            // The key is looked up on every save, even when already set. A history row must carry
            // the ServiceListItemId of an existing service list item before it is stored.
            item.ServiceListItemInternalId = _serviceListItemRepository.Get(item.ServiceListItemId).InternalId;
            base.UpdateInternalIds(item);
        }
    }
}

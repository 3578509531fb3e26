/*
 * Persists include-list assignments through EntityDbRepository. Before handing each item to the
 * base class, it sets the item's internal product access group key using the injected product
 * access group repository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class IncludeListAssignmentDbRepository : EntityDbRepository<IncludeListAssignment>, IIncludeListAssignmentRepository
    {
        private readonly IProductAccessGroupRepository _productAccessGroupRepository;

        public IncludeListAssignmentDbRepository(DbContext dbContext, IProductAccessGroupRepository productAccessGroupRepository) : base(dbContext)
        {
            _productAccessGroupRepository = productAccessGroupRepository;
        }

        protected override void UpdateInternalIds(IncludeListAssignment item)
        {
            // Always overwrites the internal key with the InternalId of the group fetched by
            // ProductAccessGroupId, whether or not the item already carries one.
            item.InternalProductAccessGroupId = _productAccessGroupRepository.Get(item.ProductAccessGroupId).InternalId;

            base.UpdateInternalIds(item);
        }
    }
}

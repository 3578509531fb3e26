/*
 * Persists exclude-list assignments through EntityDbRepository. Before handing each item to the
 * base class, it fills in the item's internal product access group key from the product access
 * group repository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class ExcludeListAssignmentDbRepository : EntityDbRepository<ExcludeListAssignment>, IExcludeListAssignmentRepository
    {
        private readonly IProductAccessGroupRepository _productAccessGroup;

        public ExcludeListAssignmentDbRepository(DbContext dbContext, IProductAccessGroupRepository productAccessGroup) : base(dbContext)
        {
            _productAccessGroup = productAccessGroup;
        }

        protected override void UpdateInternalIds(ExcludeListAssignment item)
        {
            // Always overwrites the internal key with the InternalId of the group fetched by
            // ProductAccessGroupId, even when a value is already set.
            item.InternalProductAccessGroupId = _productAccessGroup.Get(item.ProductAccessGroupId).InternalId;

            base.UpdateInternalIds(item);
        }
    }
}

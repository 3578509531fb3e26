/*
 * Exposes pick list item relations through the shared entity service with no behaviour of its own,
 * so Add keeps whatever id the caller set.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class PickListItemRelationService : StockEntityService<PickListItemRelation>, IPickListItemRelationService
    {
        public PickListItemRelationService(IPickListItemRelationRepository repository, ObjectCopier copier)
            : base(repository, copier)
        {
        }
    }
}

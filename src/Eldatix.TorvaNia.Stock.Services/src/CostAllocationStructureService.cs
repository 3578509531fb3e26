/*
 * Exposes cost allocation structures through the generic stock entity service with no behaviour of
 * its own; CostAllocationSetService uses it to find and remove the structures of deleted sets.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CostAllocationStructureService : StockEntityService<CostAllocationStructure>, ICostAllocationStructureService
    {
        public CostAllocationStructureService(ICostAllocationStructureRepository repository, ObjectCopier copier) 
            : base(repository, copier)
        {
        }
    }
}

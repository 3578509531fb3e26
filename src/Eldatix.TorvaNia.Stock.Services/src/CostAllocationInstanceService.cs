/*
 * Manages cost allocation instances, which form a tree through ParentId. Add fills a missing id
 * from the repository, and deleting an instance first removes its descendants.
 */
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CostAllocationInstanceService : StockEntityService<CostAllocationInstance>, ICostAllocationInstanceService
    {
        public CostAllocationInstanceService(ICostAllocationInstanceRepository repository, ObjectCopier copier) : base(repository, copier)
        {
        }

        public override void Add(CostAllocationInstance item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }
            base.Add(item);
        }

        public override bool Delete(string id)
        {
            var item = Repository.Get(id);
            return Delete(item);
        }

        public override bool Delete(CostAllocationInstance item)
        {
            // Children are found by ParentId and deleted recursively, depth first. The first
            // failure returns false, which leaves the parent and the remaining siblings in place,
            // while children already deleted stay deleted.
            var itemsToDelete = Repository.Get().Where(x => x.ParentId == item.Id).ToArray();
            foreach (var itemToDelete in itemsToDelete)
            {
                if (!Delete(itemToDelete))
                {
                    return false;
                }
            }

            return base.Delete(item);
        }
    }
}

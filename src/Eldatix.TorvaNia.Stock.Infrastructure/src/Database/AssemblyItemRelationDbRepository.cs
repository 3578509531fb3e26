/*
 * Stores relations between assemblies and their component items through the change-tracking base
 * repository. Before the base fills in its own internal ids, it resolves the internal id of both
 * the assembly and the component item. It does this by looking up their public ids in the item
 * repository.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock;


namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class AssemblyItemRelationDbRepository : ChangeTrackingEntityDbRepository<AssemblyItemRelation>, IAssemblyItemRelationRepository
    {
        private readonly IItemRepository _itemRepository;

        public AssemblyItemRelationDbRepository(IItemRepository itemRepository, DbContext dataContext) : base(dataContext)
        {
            _itemRepository = itemRepository;
        }

        protected override void UpdateInternalIds(AssemblyItemRelation item)
        {
            // An internal id of zero or below counts as unset and is looked up. A positive one is
            // kept. If no item matches, the result is 0, and if several match, SingleOrDefault
            // throws.
            item.InternalAssemblyId = item.InternalAssemblyId <= 0 ? _itemRepository.Get().Where(x => x.Id == item.AssemblyId).Select(x => x.InternalId).SingleOrDefault() : item.InternalAssemblyId;
            item.InternalAssemblyItemId = item.InternalAssemblyItemId <= 0 ? _itemRepository.Get().Where(x => x.Id == item.AssemblyItemId).Select(x => x.InternalId).SingleOrDefault() : item.InternalAssemblyItemId;
            base.UpdateInternalIds(item);
        }
    }
}

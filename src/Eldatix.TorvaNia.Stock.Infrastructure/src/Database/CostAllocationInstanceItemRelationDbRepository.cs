/*
 * Resolves both internal keys of a link between a cost allocation instance and an item from their
 * public ids, reading through two injected repositories. It then defers to the plain
 * EntityDbRepository base, which has no change tracking.
 */
using System.Linq;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CostAllocationInstanceItemRelationDbRepository
      : EntityDbRepository<CostAllocationInstanceItemRelation>, ICostAllocationDefinitionItemRelationRepository
  {
    private readonly IItemRepository _itemRepository;
    private readonly ICostAllocationInstanceRepository _costAllocationInstanceRepository;

    public CostAllocationInstanceItemRelationDbRepository(DbContext dataContext, IItemRepository itemRepository,
        ICostAllocationInstanceRepository costAllocationInstanceRepository)
        : base(dataContext)
    {
      _itemRepository = itemRepository;
      _costAllocationInstanceRepository = costAllocationInstanceRepository;
    }

    protected override void UpdateInternalIds(CostAllocationInstanceItemRelation item)
    {
      // Each key is resolved independently: a value at or below zero is replaced by the InternalId
      // found for the matching public id, and a positive value is left as is. For example, with
      // CostAllocationInstanceInternalId 0 and a CostAllocationInstanceId whose instance has
      // InternalId 12, the key becomes 12.
      item.CostAllocationInstanceInternalId = item.CostAllocationInstanceInternalId <= 0 
          ? _costAllocationInstanceRepository.Get()
              .Where(x => x.Id == item.CostAllocationInstanceId)
              .Select(x => x.InternalId)
              .SingleOrDefault() 
          : item.CostAllocationInstanceInternalId;

      item.ItemInternalId = item.ItemInternalId <= 0 
          ? _itemRepository.Get()
              .Where(x => x.Id == item.ItemId)
              .Select(x => x.InternalId)
              .SingleOrDefault() 
          : item.ItemInternalId;

      base.UpdateInternalIds(item);
    }
  }
}

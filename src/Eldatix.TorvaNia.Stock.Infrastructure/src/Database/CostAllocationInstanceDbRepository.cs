/*
 * Resolves two internal keys on a cost allocation instance: the definition key through the
 * definition repository and the parent key through this repository's own Get, then lets the
 * change-tracking base logic run.
 */
using System.Linq;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CostAllocationInstanceDbRepository
      : ChangeTrackingEntityDbRepository<CostAllocationInstance>, ICostAllocationInstanceRepository
  {
    private readonly ICostAllocationDefinitionRepository _definitionRepository;

    public CostAllocationInstanceDbRepository(DbContext dataContext, ICostAllocationDefinitionRepository definitionRepository) 
        : base(dataContext)
    {
      _definitionRepository = definitionRepository;
    }

    protected override void UpdateInternalIds(CostAllocationInstance item)
    {
      item.InternalDefintionId = item.InternalDefintionId <= 0 
          ? _definitionRepository.Get()
              .Where(x => x.Id == item.DefinitionId)
              .Select(x => x.InternalId)
              .SingleOrDefault() 
          : item.InternalDefintionId;

      // A null ParentId always clears the parent key. Otherwise a null or non-positive key is
      // looked up among instances by ParentId, so the parent must already be stored to be found;
      // with no match the default value is stored.
      item.InternalParentId = item.ParentId == null
          ? null
          : item.InternalParentId == null || item.InternalParentId <= 0
              ? Get()
                  .Where(x => x.Id == item.ParentId)
                  .Select(x => x.InternalId)
                  .SingleOrDefault()
              : item.InternalParentId;

      base.UpdateInternalIds(item);
    }
  }
}

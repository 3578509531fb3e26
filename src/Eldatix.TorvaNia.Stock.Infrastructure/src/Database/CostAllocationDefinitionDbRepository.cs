/*
 * Resolves the level's internal key on a cost allocation definition from its public LevelId by
 * querying the injected level repository, then hands the item to the change-tracking base for its
 * own key handling.
 */
using System.Linq;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CostAllocationDefinitionDbRepository
      : ChangeTrackingEntityDbRepository<CostAllocationDefinition>, ICostAllocationDefinitionRepository
  {
    private readonly ICostAllocationLevelRepository _levelRepository;

    public CostAllocationDefinitionDbRepository(DbContext dataContext,
        ICostAllocationLevelRepository levelRepository)
        : base(dataContext)
    {
      _levelRepository = levelRepository;
    }

    protected override void UpdateInternalIds(CostAllocationDefinition item)
    {
      // Only a value of zero or below is looked up, so a key that is already set is kept; if no
      // level matches, SingleOrDefault yields the default value.
      item.InternalLevelId = item.InternalLevelId <= 0 
          ? _levelRepository.Get()
              .Where(x => x.Id == item.LevelId)
              .Select(x => x.InternalId)
              .SingleOrDefault() 
          : item.InternalLevelId;
      base.UpdateInternalIds(item);
    }
  }
}

/*
 * Resolves a cost allocation level's internal keys for its level type and its set, reading each
 * through an injected repository, before the change-tracking base runs its own key update.
 */
using System.Linq;
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CostAllocationLevelDbRepository
      : ChangeTrackingEntityDbRepository<CostAllocationLevel>, ICostAllocationLevelRepository
  {
    private readonly ICostAllocationLevelTypeRepository _costAllocationLevelTypeRepository;
    private readonly ICostAllocationSetRepository _costAllocationSetRepository;

    public CostAllocationLevelDbRepository(DbContext dataContext, 
        ICostAllocationLevelTypeRepository costAllocationLevelTypeRepository,
        ICostAllocationSetRepository costAllocationSetRepository)
        : base(dataContext)
    {
      _costAllocationLevelTypeRepository = costAllocationLevelTypeRepository;
      _costAllocationSetRepository = costAllocationSetRepository;
    }

    protected override void UpdateInternalIds(CostAllocationLevel item)
    {
      // The level type key is queried only when it is zero or below; if no level type matches,
      // SingleOrDefault leaves its default value.
      item.LevelTypeInternalId = item.LevelTypeInternalId <= 0 
          ? _costAllocationLevelTypeRepository.Get()
              .Where(x => x.Id == item.LevelTypeId)
              .Select(x => x.InternalId)
              .SingleOrDefault() 
          : item.LevelTypeInternalId;

      // The set key also counts as unset when it is null, whereas the level type key is only
      // compared against zero; a missing match again yields SingleOrDefault's default.
      item.SetInternalId = item.SetInternalId == null || item.SetInternalId <= 0
          ? _costAllocationSetRepository.Get()
              .Where(x => x.Id == item.SetId)
              .Select(x => x.InternalId)
              .SingleOrDefault()
          : item.SetInternalId;

      base.UpdateInternalIds(item);
    }
  }
}

using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Cost allocation definition service for the daily-use area. It adds nothing beyond the
    /// constructor, so all query and save behaviour comes from StockEntityService.
    /// </summary>
    public class DailyUseCostAllocationDefinitionService : StockEntityService<CostAllocationDefinition>, IDailyUseCostAllocationDefinitionService
    {
        private readonly IEntityThumbnailRepository _thumbnailRepository;

        public DailyUseCostAllocationDefinitionService(ICostAllocationDefinitionRepository repository, IEntityThumbnailRepository thumbnailRepository, ObjectCopier copier)
            : base(repository, copier)
        {
            _thumbnailRepository = thumbnailRepository;
        }
    }
}

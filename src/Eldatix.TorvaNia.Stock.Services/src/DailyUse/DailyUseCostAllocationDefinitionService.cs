/*
 * Builds read-only views of cost allocation definitions, each carrying a thumbnail reference.
 * GetViews passes the base Get query and the thumbnail repository to ToViews. ToViews loads all
 * definition and level thumbnail keys into a set, reads four columns per definition, and resolves
 * each row's thumbnail in memory against that set.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Cost allocation definition service for the daily-use area. Query and save behaviour comes
    /// from StockEntityService; GetViews adds the view shape with thumbnails.
    /// </summary>
    public class DailyUseCostAllocationDefinitionService : StockEntityService<CostAllocationDefinition>, IDailyUseCostAllocationDefinitionService
    {
        private readonly IEntityThumbnailRepository _thumbnailRepository;

        public DailyUseCostAllocationDefinitionService(ICostAllocationDefinitionRepository repository, IEntityThumbnailRepository thumbnailRepository, ObjectCopier copier)
            : base(repository, copier)
        {
            _thumbnailRepository = thumbnailRepository;
        }

        public IQueryable<CostAllocationDefinitionView> GetViews()
        {
            return ToViews(Get(), _thumbnailRepository);
        }

        /// <summary>
        /// A definition shows its own thumbnail, else the one of its level; with neither,
        /// ThumbnailInfo stays null.
        /// </summary>
        internal static IQueryable<CostAllocationDefinitionView> ToViews(IQueryable<CostAllocationDefinition> definitions, IEntityThumbnailRepository thumbnailRepository)
        {
            // These strings must equal the EntityType values stored with thumbnails. They serve as
            // the filter, as the key prefix, and as the type put into ThumbnailInfo.
            const string definitionType = "CostAllocationDefinition";
            const string levelType = "CostAllocationLevel";
            // Keys take the form type|id, so definition 7 becomes "CostAllocationDefinition|7".
            // The set gives fast lookups and absorbs duplicate thumbnail rows.
            var thumbnails = new HashSet<string>(thumbnailRepository.Get()
                .Where(x => x.EntityType == definitionType || x.EntityType == levelType)
                .Select(x => x.EntityType + "|" + x.EntityId));

            // The anonymous projection limits the columns fetched. After AsEnumerable, the set
            // lookups run in memory. ToArray fixes the result as a snapshot, so any further LINQ
            // on the returned queryable also runs in memory.
            return definitions
                .Select(x => new { x.Id, x.LevelId, x.Value, x.AllowCustomValue })
                .AsEnumerable()
                .Select(x => new CostAllocationDefinitionView
                {
                    Id = x.Id,
                    CostAllocationDefinitionId = x.Id,
                    CostAllocationLevelId = x.LevelId,
                    Value = x.Value,
                    AllowCustomValue = x.AllowCustomValue,
                    ThumbnailInfo = thumbnails.Contains(definitionType + "|" + x.Id)
                        ? new ThumbnailInfo { EntityId = x.Id, EntityType = definitionType }
                        : thumbnails.Contains(levelType + "|" + x.LevelId)
                            ? new ThumbnailInfo { EntityId = x.LevelId, EntityType = levelType }
                            : null
                })
                .ToArray()
                .AsQueryable();
        }
    }
}

/*
 * Confirms that the ids given when asking for a cost-allocation level's values point to existing
 * records: the level, each earlier definition and the item. A null level id or item id skips that
 * check. A null previousIds is treated as empty. The first id with no match is logged through
 * StockLog and returns a Critical result named after the missing kind, so later ids are not
 * checked. If every given id matches, the result is Ok.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using System.Linq;

    using Contracts.DailyUse.Services;
    using Contracts.DailyUse.Validation;
    using Contracts.Services;

    using Domain.Model.Validation;

    using Infrastructure.Contracts.Repositories;

    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.Services.Validation;

    public class DailyUseCostAllocationStructureValidationService : StockEntityValidationService<CostAllocationStructure>, IDailyUseCostAllocationStructureValidationService
    {
        private readonly ICostAllocationDefinitionService _definitionService;
        private readonly ICostAllocationLevelService _levelService;
        private readonly IDailyUseItemService _itemService;

        public DailyUseCostAllocationStructureValidationService(ICostAllocationStructureRepository repository, ICostAllocationDefinitionService definitionService, ICostAllocationLevelService levelService, IDailyUseItemService itemService, StockEventSource log)
            : base(repository, log)
        {
            _definitionService = definitionService;
            _levelService = levelService;
            _itemService = itemService;
        }

        public EntityValidationResult OnGetValuesForLevel(string userName, string role, string levelId, string[] previousIds, string itemId)
        {
            if (levelId != null)
            {
                // SingleOrDefault also throws if more than one level shares this id, so ids are
                // expected to be unique.
                var level = _levelService.Get().SingleOrDefault(l => l.Id == levelId);
                if (level == null)
                {
                    StockLog.NonExistentCostAllocationLevel(levelId);
                    return Critical("NonExistentCostAllocationLevel");
                }
            }

            if (previousIds == null)
            {
                // An empty array lets the loop below run zero times instead of dereferencing null.
                previousIds = new string[0];
            }

            // Null and empty entries are skipped, so { "a", "", null, "b" } checks only "a" and
            // then "b", and stops at the first one that has no definition.
            foreach (var definitionId in previousIds.Where(x => !string.IsNullOrEmpty(x)))
            {
                var definition = _definitionService.Get().SingleOrDefault(d => d.Id == definitionId);
                if (definition == null)
                {
                    StockLog.NonExistentCostAllocationDefinition(definitionId);
                    return Critical("NonExistentCostAllocationDefinition");
                }
            }

            if (itemId != null)
            {
                var item = _itemService.Get().SingleOrDefault(i => i.Id == itemId);
                if (item == null)
                {
                    StockLog.NonExistentItem(itemId);
                    return Critical("NonExistentItem");
                }
            }

            // Returned when every supplied id resolved, including when all of them were null or
            // empty.
            return Ok();
        }
    }
}

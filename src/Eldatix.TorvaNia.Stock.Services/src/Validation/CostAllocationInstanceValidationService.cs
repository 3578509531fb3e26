/*
 * Checks that a cost-allocation instance fits the hierarchy of its set before it is added or
 * updated. Both paths run the same Validate, return its result when critical and otherwise fall
 * through to the base entity checks. Validate requires an existing definition on a hierarchy-step
 * level, places root instances on the first step and child instances exactly one step below their
 * parent. It also forbids two instances with the same parent and definition.
 */
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CostAllocationInstanceValidationService : StockEntityValidationService<CostAllocationInstance>, ICostAllocationInstanceValidationService
    {
        protected readonly ICostAllocationDefinitionRepository _definitionRepository;
        private readonly ICostAllocationLevelRepository _levelRepository;

        public CostAllocationInstanceValidationService(ICostAllocationInstanceRepository repository, ICostAllocationDefinitionRepository definitionRepository, ICostAllocationLevelRepository levelRepository, StockEventSource log)
            : base(repository, log)
        {
            _definitionRepository = definitionRepository;
            _levelRepository = levelRepository;
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, CostAllocationInstance entity)
        {
            // Structural checks come first; when one is critical the base checks are not run at
            // all.
            var validateResult = Validate(entity, Operation.Update);

            if (validateResult.IsCritical)
            {
                return validateResult;
            }
            else
            {
                return base.OnValidateBeforeUpdate(id, entity);
            }
        }

        protected override EntityValidationResult OnValidateBeforeAdd(CostAllocationInstance entity)
        {
            var validateResult = Validate(entity, Operation.Add);

            if (validateResult.IsCritical)
            {
                return validateResult;
            }
            else
            {
                return base.OnValidateBeforeAdd(entity);
            }
        }

        private EntityValidationResult Validate(CostAllocationInstance entity, Operation operation)
        {
            var definition = _definitionRepository.Get(entity.DefinitionId);
            if (definition == null)
            {
                StockLog.MissingCostAllocationDefinitionForUnit(entity.DefinitionId, entity, operation);
                return Critical("NonExistentDefinition");
            }

            if (definition.Level.Type != CostAllocationValueType.HierarchyStep)
            {
                StockLog.CostAllocationInstanceMustBeAssignedToHiearchyStep(entity, operation);
                return Critical("CostAllocationUnitMustBeAssignedToHierarchyStep");
            }

            var setId = definition.Level.SetId;
            // Hierarchy-step levels of the definition's set sorted by Order; list positions, not
            // raw Order values, decide which step is first and which follows which.
            var orderedLevelTypes = _levelRepository.Get().Where(l => l.SetId == setId && l.Type == CostAllocationValueType.HierarchyStep).OrderBy(l => l.Order).ToList();
            if (entity.ParentId == null)
            {
                // Without a parent the definition must sit on the lowest-ordered step; if the set
                // had levels with Order 1, 2 and 3, only the level at Order 1 is accepted.
                if (definition.LevelId != orderedLevelTypes.FirstOrDefault()?.Id)
                {
                    StockLog.CostAllocationInstanceWithoutParentMustBeAssignedToTheFirstStep(entity, operation);
                    return Critical("UnitWithoutParentMustBeAssignedToFirstStep");
                }
            }
            else
            {
                var parent = Repository.Get(entity.ParentId);
                if (parent == null)
                {
                    StockLog.MissingCostAllocationParentUnit(entity.ParentId, entity, operation);
                    return Critical("NonExistentParentUnit");
                }

                // Example: a parent at position 0 with a child at position 1 passes; a child at
                // position 2 skips a step and is rejected.
                var parentLevelIndex = orderedLevelTypes.FindIndex(level => level.Id == parent.Definition.LevelId);
                var currentLevelIndex = orderedLevelTypes.FindIndex(level => level.Id == definition.LevelId);

                if (parentLevelIndex + 1 != currentLevelIndex)
                {
                    StockLog.ParentUnitLevelMustBeDirectlyBeforeCurrentUnitLevel(parent, entity, operation);
                    return Critical("ParentUnitLevelMustBeDirectlyBeforeCurrentUnitLevel");
                }
            }

            // Excluding the entity's own Id lets an update keep its place; when ParentId is null
            // the comparison covers all root instances.
            if (Repository.Get().Any(x => x.Id != entity.Id && x.ParentId == entity.ParentId && x.DefinitionId == entity.DefinitionId))
            {
                var userId = Thread.CurrentPrincipal.GetCustomerId();
                StockLog.CostAllocationInstanceAlreadyExistsAtThisLevel(userId, entity, operation);
                return Critical("CostAllocationUnitAlreadyExistsAtThisLevel");
            }

            return Ok();
        }
    }
}

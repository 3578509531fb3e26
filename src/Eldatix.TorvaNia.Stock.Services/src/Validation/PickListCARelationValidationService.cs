/*
 * Checks a relation that ties a pick list to a cost-allocation level and, optionally, one of that
 * level's definitions, before the relation is created or updated. The add and update hooks run the
 * private Validate first and call the base class validation only when that result is not critical.
 * Validate keeps the pick list id fixed on update, rejects a second relation with the same pick
 * list, level and definition, and requires the pick list to exist. It then looks up the level and
 * definition and passes them to the static ValidateRelations for the per-relation rules, stopping
 * at the first failure.
 */
namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    using Crosscutting;
    using Domain.Model;
    using Domain.Model.EventSource;
    using Domain.Model.Validation;
    using Infrastructure.Contracts.Repositories;
    using System;
    using System.Linq;
    using Contracts.Validation;
    using Security;

    public class PickListCARelationValidationService : StockEntityValidationService<PickListCARelation>, IPickListCARelationValidationService
    {
        private readonly IPickListCARelationRepository _repository;
        private readonly IPickListRepository _pickListRepository;
        private readonly ICostAllocationLevelRepository _caLevelRepository;
        private readonly ICostAllocationDefinitionRepository _caDefinitionRepository;

        public PickListCARelationValidationService(IPickListCARelationRepository repository,
            IPickListRepository pickListRepository,
            ICostAllocationLevelRepository costAllocationLevelRepository,
            ICostAllocationDefinitionRepository costAllocationDefinitionRepository,
            StockEventSource log)
            : base(repository, log)
        {
            _repository = repository;
            _pickListRepository = pickListRepository;
            _caLevelRepository = costAllocationLevelRepository;
            _caDefinitionRepository = costAllocationDefinitionRepository;
        }

        /// <summary>
        /// The base validation runs only when Validate is not critical, so a failing relation is
        /// reported with this class's key alone.
        /// </summary>
        protected override EntityValidationResult OnValidateBeforeAdd(PickListCARelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Create);
            return result.IsCritical ? result : base.OnValidateBeforeAdd(entity);
        }

        protected override EntityValidationResult OnValidateBeforeUpdate(string id, PickListCARelation entity)
        {
            EntityValidationResult result = Validate(entity, Operation.Update);
            return result.IsCritical ? result : base.OnValidateBeforeUpdate(id, entity);
        }

        private EntityValidationResult Validate(PickListCARelation relation, Operation operation)
        {
            if (operation == Operation.Update)
            {
                // On update the stored relation is the reference, and the relation may not move to
                // another pick list; ids are compared ignoring case, so "PL1" and "pl1" count as
                // the same.
                var existingRelation = _repository.Get(relation.Id);
                if (!string.Equals(existingRelation.PickListId, relation.PickListId, StringComparison.OrdinalIgnoreCase))
                {
                    StockLog.PickListRelationMismatch(operation.ToString(), relation.Id, nameof(relation.PickListId), nameof(PickListCARelation));
                    return Critical("PickListPickListIdMismatch");
                }
            }

            // Excluding the relation's own Id lets an update save the relation without matching
            // itself. Any other relation with the same pick list, level and definition ids blocks
            // the save.
            bool isPickListCARelationDuplicated = _repository.Get().Any(x => x.Id != relation.Id &&
                                                                             x.PickListId == relation.PickListId &&
                                                                             x.CALevelId == relation.CALevelId &&
                                                                             x.CADefinitionId == relation.CADefinitionId);
            if (isPickListCARelationDuplicated)
            {
                StockLog.CADefinitionAlreadyAssignedToPickList(System.Threading.Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(),
                    relation.CALevelId, relation.CADefinitionId, relation.PickListId);
                return Critical("CAValueAlreadyDefinedInPickList");
            }

            // The pick list is fetched rather than only tested for existence because its Name is
            // passed on for logging.
            var pickList = _pickListRepository.Get().Where(x => x.Id == relation.PickListId).FirstOrDefault();
            if (pickList == null)
            {
                StockLog.PickListIdNotFound(operation.ToString(), relation.PickListId);
                return Critical("PickListCannotBeFound");
            }

            var costAllocationLevel = _caLevelRepository.Get().Where(x => x.Id == relation.CALevelId).FirstOrDefault();
            var cADefinition = _caDefinitionRepository.Get().Where(x => x.Id == relation.CADefinitionId).FirstOrDefault();

            // A level or definition that is not found becomes an empty array. The lookups in
            // ValidateRelations then return null and report the missing item under their own keys.
            var caLevels = costAllocationLevel == null ? new CostAllocationLevel[0] : new[] { costAllocationLevel };
            var caDefinitions = cADefinition == null ? new CostAllocationDefinition[0] : new[] { cADefinition };

            var validationResult = ValidateRelations(new[] { relation }, caLevels, caDefinitions, operation, pickList.Name, StockLog);

            if (validationResult.IsCritical)
            {
                return validationResult;
            }

            return Ok();
        }

        /// <summary>
        /// Applies the rules to each relation in order and returns at the first failure, so later
        /// relations are not checked; an empty array yields Ok. Levels and definitions are matched
        /// by Id only within the arrays given.
        /// </summary>
        public static EntityValidationResult ValidateRelations(PickListCARelation[] relations, CostAllocationLevel[] caLevels, CostAllocationDefinition[] caDefinitions, Operation operation, string pickListName, StockEventSource log)
        {
            foreach (var relation in relations)
            {
                var caLevel = caLevels.FirstOrDefault(x => x.Id == relation.CALevelId);
                if (caLevel == null)
                {
                    log.CAStepNotExistsWithOrder(operation.ToString(), pickListName, relation.CALevelId, relation.Order);
                    return Critical("CAStepNotExistsWithOrder");
                }

                // A definition that is not found is an error only when an id was given; a null or
                // empty CADefinitionId means no definition is assigned.
                var caDefinition = caDefinitions.FirstOrDefault(x => x.Id == relation.CADefinitionId);
                if (caDefinition == null && !string.IsNullOrEmpty(relation.CADefinitionId))
                {
                    log.CADefinitionNotExists(System.Threading.Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), pickListName, relation.CALevelId, relation.CADefinitionId);
                    return Critical("CAValueNotExists");
                }

                // For levels that are not of Text type, a required level needs a definition. A
                // definition whose AllowCustomValue is true also needs a non-blank Value.
                if (caLevel.Type != Lookups.CostAllocationValueType.Text)
                {
                    if (caDefinition == null && caLevel.IsRequired)
                    {
                        log.CAValueNotExistsForStep(operation.ToString(), pickListName, relation.CALevelId, relation.Value);
                        return Critical("CAValueNotExistsForStep");
                    }

                    if (caDefinition?.AllowCustomValue == true && string.IsNullOrWhiteSpace(relation.Value))
                    {
                        log.CAValueNotSpecified(operation.ToString(), pickListName, relation.CALevelId);
                        return Critical("CAValueNotSpecified");
                    }
                }

                // A required Text level rejects a null, empty or whitespace-only Value.
                if (caLevel.Type == Lookups.CostAllocationValueType.Text && caLevel.IsRequired && string.IsNullOrWhiteSpace(relation.Value))
                {
                    log.CAValueNotSpecified(operation.ToString(), pickListName, relation.CALevelId);
                    return Critical("CAValueNotSpecified");
                }

                // Content rules apply only when the level is validated and the value is not blank.
                // With MinLength 3 and MaxLength 10, "ab" fails because 2 < 3. With AllowedValues
                // {"A","B"}, "C" fails, while a null or empty list sets no restriction.
                if (caLevel.Type == Lookups.CostAllocationValueType.Text && caLevel.IsValidated && !string.IsNullOrWhiteSpace(relation.Value) &&
                    ((caLevel.AllowedValues != null && caLevel.AllowedValues.Any() && !caLevel.AllowedValues.Contains(relation.Value)) ||
                     (caLevel.MinLength.HasValue && relation.Value.Length < caLevel.MinLength) || (caLevel.MaxLength.HasValue && relation.Value.Length > caLevel.MaxLength)))
                {
                    log.CATextValueNotValid(System.Threading.Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), relation.Value, relation.CALevelId, pickListName);
                    return Critical("CATextValueNotValid");
                }

                // A Text level cannot carry a definition, so any non-blank CADefinitionId is
                // rejected.
                if (caLevel.Type == Lookups.CostAllocationValueType.Text && !string.IsNullOrWhiteSpace(relation.CADefinitionId))
                {
                    log.CADefinitionNotAllowedForTextType(System.Threading.Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), pickListName, relation.CALevelId, relation.CADefinitionId);
                    return Critical("CAValueNotAllowedForTextType");
                }

                // A found definition must belong to the relation's level, so a definition of one
                // level cannot be paired with another level.
                if (caDefinition != null && caDefinition.LevelId != caLevel.Id)
                {
                    log.CADefinitionNotBelongToStep(System.Threading.Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), pickListName, relation.CALevelId, relation.CADefinitionId);
                    return Critical("CAValueNotBelongToStep");
                }
            }

            return Ok();
        }
    }
}

/*
 * Validates spare-part relations, each linking an item to another item used as its spare part, and
 * runs the import/export form of these relations through the same checks. Both the single and the
 * batch path start with ValidateMany. It loads the referenced items and the stored relations that
 * touch the batch's IDs in two queries. It then checks each entity in a fixed order and stops at
 * the entity's first critical failure. Sets that track pairs across a batch live only inside one
 * ValidateMany call, so separate calls do not see each other's entities.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Security;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class SparePartRelationValidationService : StockEntityValidationService<SparePartRelation>, ISparePartRelationValidationService
    {
        /// <summary>
        /// Used to confirm that both ItemId and SparePartId name stored items.
        /// </summary>
        private readonly IItemRepository _itemRepository;

        public SparePartRelationValidationService(ISparePartRelationRepository repository, IItemRepository itemRepository, StockEventSource log) : base(repository, log)
        {
            _itemRepository = itemRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(SparePartRelation entity, Operation operation)
        {
            // Runs the batch logic on a one-element batch so both paths apply identical rules;
            // Single holds because one entity yields one dictionary entry.
            var result = ValidateMany(new[] { entity }, operation).Single().Value;

            return result.IsCritical ? result : base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<SparePartRelation, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<SparePartRelation> entities, Operation operation)
        {
            // These results go to AggregateCritical together with the base class's batch
            // validation as a callback.
            return ValidateMany(entities, operation).AggregateCritical(_ => base.OnValidateBeforeAddOrUpdateMany(_, operation));
        }

        private IDictionary<SparePartRelation, EntityValidationResult> ValidateMany(IReadOnlyCollection<SparePartRelation> entities, Operation operation)
        {
            var itemIds = new HashSet<string>(entities.Select(x => x.ItemId).Distinct());
            var spareIds = new HashSet<string>(entities.Select(x => x.SparePartId).Distinct());
            // A spare part is itself an item, so both ID sets are looked up together in the item
            // repository.
            var ids = new HashSet<string>(itemIds.Concat(spareIds).Distinct());
            var existingItemIds = new HashSet<string>(_itemRepository.Get().Filter(ids, x => ids.Contains(x.Id), x => x.Id, ids.Contains));
            // Fetches only Id, ItemId and SparePartId of stored relations that share an item or
            // spare-part ID with the batch. They are keyed in the same ItemId_SparePartId form
            // used for lookups below, and the exact pair is matched by that key.
            var relations = Repository.Get()
                .Filter(itemIds.Count + spareIds.Count, x => itemIds.Contains(x.ItemId) || spareIds.Contains(x.SparePartId), x => new { x.Id, x.ItemId, x.SparePartId },
                    x => itemIds.Contains(x.ItemId) || spareIds.Contains(x.SparePartId))
                .ToDictionary(x => x.ItemId + "_" + x.SparePartId);

            // Pairs already claimed by earlier entities of this batch, filled in collection order.
            var batchKeys = new HashSet<string>();

            return entities.ToDictionary(x => x, entity =>
            {
                // Checks run in this order, and the first failing check decides the one critical
                // result returned for the entity.
                if (!existingItemIds.Contains(entity.ItemId))
                {
                    StockLog.ItemInSparePartRelationDoesNotExist(operation.ToString(), entity.ItemId);
                    return Critical("ItemInSparePartRelationDoesNotExists");
                }

                if (!existingItemIds.Contains(entity.SparePartId))
                {
                    StockLog.ItemInSparePartRelationDoesNotExist(operation.ToString(), entity.SparePartId);
                    return Critical("ItemInSparePartRelationDoesNotExists");
                }

                if (entity.ItemId == entity.SparePartId)
                {
                    StockLog.SparePartRelationToSelf(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.SparePartId);
                    return Critical("SparePartRelationToSelf");
                }

                if (entity.Quantity <= 0)
                {
                    return Critical("SparePartQuantityLessThanOne");
                }

                // A stored relation with the same pair blocks the entity only when its Id differs.
                // For example, a stored Id 7 for A_B lets an update of Id 7 through but rejects a
                // new entity with Id 8.
                if (relations.TryGetValue(entity.ItemId + "_" + entity.SparePartId, out var r) && r.Id != entity.Id)
                {
                    StockLog.ItemSparePartAlreadyExist(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.SparePartId);
                    return Critical("ItemSparePartAlreadyExists");
                }


                if (string.IsNullOrWhiteSpace(entity.Positions))
                {
                    StockLog.ItemSparePartPositionsNotSet(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.ItemId, entity.SparePartId);
                    return Critical("SparePartPositionsIsMissing");
                }

                // Positions may hold at most 50 characters, so exactly 50 passes.
                if (entity.Positions.Length > 50)
                {
                    StockLog.ItemSparePartPositionsTooLong(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(),
                        entity.ItemId, entity.SparePartId, entity.Positions);
                    return Critical("SparePartPositionsTooLong");
                }

                // Within one batch, only the first otherwise valid entity may claim a pair.
                if (!batchKeys.Add(entity.ItemId + "_" + entity.SparePartId))
                {
                    // Because this check runs last, an entity that fails an earlier check never
                    // reserves its pair. If the first of two A_B entries has blank Positions, the
                    // second one still passes.
                    StockLog.ItemSparePartAlreadyExist(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity.SparePartId);
                    return Critical("ItemSparePartAlreadyExists");
                }

                return Ok();
            });
        }

        public IDictionary<ImportExportSparePartRelation, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportSparePartRelation> entities)
        {
            // Import/export relations are validated as plain relations, and the result keys are
            // cast back to the import/export type.
            return base.ValidateBeforeAddMany(entities.Cast<SparePartRelation>().ToArray())
                .ToDictionary(x => (ImportExportSparePartRelation)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportSparePartRelation, EntityValidationResult> ValidateBeforeUpdateMany(
            IReadOnlyCollection<ImportExportSparePartRelation> entities)
        {
            // Same adaptation as for adds, applied to the base class's update validation.
            return base.ValidateBeforeUpdateMany(entities.Cast<SparePartRelation>().ToArray())
                .ToDictionary(x => (ImportExportSparePartRelation)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportSparePartRelation, EntityValidationResult> ValidateBeforeDeleteMany(
            IReadOnlyCollection<ImportExportSparePartRelation> entities)
        {
            // Same adaptation again for delete validation, which goes straight to the base class
            // without these relation checks.
            return base.ValidateBeforeDeleteMany(entities.Cast<SparePartRelation>().ToArray())
                .ToDictionary(x => (ImportExportSparePartRelation)x.Key, x => x.Value);
        }
    }
}

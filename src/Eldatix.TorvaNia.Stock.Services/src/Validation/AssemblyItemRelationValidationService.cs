/*
 * Validates relations that link an assembly item to a component item before add, update or delete,
 * one at a time or in batches, including the import/export variant of the entity. The single and
 * batch add/update paths both run ValidateMany. ValidateMany loads the referenced items and the
 * stored relations of those ids once, then checks each entity in turn and stops at its first
 * critical failure. A single entity reaches the base class checks only if it has no critical
 * result. The batch path combines its results with the base batch checks through
 * AggregateCritical. The import/export methods cast to the domain type, delegate to the base class
 * and cast the keys back.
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
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class AssemblyItemRelationValidationService :
        StockEntityValidationService<AssemblyItemRelation>,
        IAssemblyItemRelationValidationService, IManyEntitiesValidationService<ImportExportAssemblyItemRelation>
    {
        private readonly IItemRepository _itemRepository;

        public AssemblyItemRelationValidationService(
            IAssemblyItemRelationRepository assemblyItemRelationRepository,
            IItemRepository itemRepository,
            StockEventSource log)
            : base(assemblyItemRelationRepository, log)
        {
            _itemRepository = itemRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(
            AssemblyItemRelation entity,
            Operation operation)
        {
            // The entity is wrapped as a one-element batch so it gets exactly the batch checks;
            // the resulting dictionary has one entry, which satisfies Single().
            var singleResult = ValidateMany(new[] { entity }, operation).Single().Value;

            if (singleResult.IsCritical)
                return singleResult;

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<AssemblyItemRelation, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(
            IReadOnlyCollection<AssemblyItemRelation> entities,
            Operation operation)
        {
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<AssemblyItemRelation, EntityValidationResult> ValidateMany(IReadOnlyCollection<AssemblyItemRelation> entities, Operation operation)
        {
            // Assembly and component ids are merged into one set, so one item query resolves both
            // sides of every relation.
            var ids = new HashSet<string>(entities.Select(x => x.AssemblyId).Concat(entities.Select(x => x.AssemblyItemId)).Distinct());

            // Only Id, IsAssembly and Type are projected, which is all the checks below read;
            // keying by Id gives constant-time lookups per entity.
            var items = _itemRepository.Get()
                .Filter(ids, x => ids.Contains(x.Id), x => new { x.Id, x.IsAssembly, x.Type }, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Stored relations of every id in the set are loaded, including component ids; the
            // extra rows are harmless because the position check matches on AssemblyId.
            var relations = Repository.Get()
                .Filter(ids, x => ids.Contains(x.AssemblyId), x => new { x.Id, x.AssemblyId, x.Position }, x => ids.Contains(x.AssemblyId))
                .ToArray();

            // Checks run in a fixed order and each returns on failure, so an entity reports only
            // its first problem, for example a zero quantity before an unknown assembly.
            return entities.ToDictionary(x => x, entity =>
            {
                if (entity.Quantity <= 0)
                {
                    StockLog.InvalidAssemblyQuantity(operation, entity);
                    return Critical("InvalidAssemblyQuantity");
                }

                if (string.IsNullOrWhiteSpace(entity.AssemblyId))
                {
                    StockLog.NonExistentItem(entity.AssemblyId);
                    return Critical("UnknownAssembly");
                }

                // TryGetValue leaves the variable null when the id was not found, which the null
                // check then reports as a nonexistent item.
                items.TryGetValue(entity.AssemblyId, out var assembly);
                if (assembly == null)
                {
                    StockLog.NonExistentItem(entity.AssemblyId);
                    return Critical("NonExistentItem");
                }

                if (string.IsNullOrWhiteSpace(entity.AssemblyItemId))
                {
                    StockLog.NonExistentItem(entity.AssemblyItemId);
                    return Critical("UnknownAssemblyItem");
                }

                items.TryGetValue(entity.AssemblyItemId, out var assemblyItem);
                if (assemblyItem == null)
                {
                    StockLog.NonExistentItem(entity.AssemblyItemId);
                    return Critical("NonExistentItem");
                }

                // Together with the next check, this allows one level of nesting only: the parent
                // must be marked as an assembly, and the component must not be.
                if (!assembly.IsAssembly)
                {
                    StockLog.ItemIsNotAssembly(operation.ToString(), assembly.Id);
                    return Critical("ItemIsNotAssembly");
                }

                if (assemblyItem.IsAssembly)
                {
                    StockLog.InvalidAssemblyItemType(
                        operation.ToString(),
                        assemblyItem.Id,
                        assemblyItem.Type.ToString(),
                        assemblyItem.IsAssembly);

                    return Critical("InvalidAssemblyItemType");
                }

                // A position must be unique per assembly. Stored rows with the same Id are
                // skipped, so an update does not clash with its own saved row. Batch rows are
                // compared by reference. Example: two new relations for assembly A at position 1
                // in one batch both fail.
                if (relations.Any(x => x.Id != entity.Id && x.AssemblyId == entity.AssemblyId && x.Position == entity.Position) ||
                    entities.Any(x => !ReferenceEquals(x, entity) && x.AssemblyId == entity.AssemblyId && x.Position == entity.Position))
                {
                    StockLog.HasNonUniqueAssemblyItemPosition(operation, entity);
                    return Critical("HasNonUniqueAssemblyItemPosition");
                }

                return Ok();
            });
        }

        public IDictionary<ImportExportAssemblyItemRelation, EntityValidationResult> ValidateBeforeAddMany(
            IReadOnlyCollection<ImportExportAssemblyItemRelation> entities)
        {
            // Import/export entities are passed as the domain type to the base validation; the
            // keys are cast back so callers can look up their own objects.
            return base.ValidateBeforeAddMany(entities.Cast<AssemblyItemRelation>().ToArray()).ToDictionary(x => (ImportExportAssemblyItemRelation)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportAssemblyItemRelation, EntityValidationResult> ValidateBeforeUpdateMany(
            IReadOnlyCollection<ImportExportAssemblyItemRelation> entities)
        {
            return base.ValidateBeforeUpdateMany(entities.Cast<AssemblyItemRelation>().ToArray()).ToDictionary(x => (ImportExportAssemblyItemRelation)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportAssemblyItemRelation, EntityValidationResult> ValidateBeforeDeleteMany(
            IReadOnlyCollection<ImportExportAssemblyItemRelation> entities)
        {
            return base.ValidateBeforeDeleteMany(entities.Cast<AssemblyItemRelation>().ToArray()).ToDictionary(x => (ImportExportAssemblyItemRelation)x.Key, x => x.Value);
        }
    }
}

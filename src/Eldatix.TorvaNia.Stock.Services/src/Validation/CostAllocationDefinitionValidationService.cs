/*
 * Validates cost allocation definitions before they are added or updated, and builds a report with
 * one page per definition for a failed delete. Single and batch validation both go through
 * ValidateMany. It loads the referenced levels and all stored definitions once, then checks each
 * entity in turn: value present, level exists, value unique per level, at most one custom-value
 * definition per level on a Text or List level, and level unchanged on update.
 * ValidateBeforeCreateReport confirms every id exists, which CreateErrorReport relies on.
 */
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using resources = Eldatix.TorvaNia.Stock.Resources.ErrorReportResources;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CostAllocationDefinitionValidationService : StockEntityValidationService<CostAllocationDefinition>, ICostAllocationDefinitionValidationService
    {
        /// <summary>
        /// Resolves the LevelId of each validated definition to its level's type and level type
        /// name.
        /// </summary>
        protected readonly ICostAllocationLevelRepository _levelRepository;

        public CostAllocationDefinitionValidationService(
            ICostAllocationDefinitionRepository repository,
            ICostAllocationLevelRepository levelRepository,
            StockEventSource log) : base(repository, log)
        {
            _levelRepository = levelRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(CostAllocationDefinition entity, Operation operation)
        {
            // Wrapping the entity in a one-element array lets the single path share the batch
            // rules, and Single() takes its only result.
            var result = ValidateMany(new CostAllocationDefinition[] { entity }, operation).Single().Value;

            // A critical result is returned at once, so the base checks run only for entities that
            // pass these rules.
            if (result.IsCritical)
                return result;

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<CostAllocationDefinition, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(
            IReadOnlyCollection<CostAllocationDefinition> entities,
            Operation operation)
        {
            // The base batch validation is handed to AggregateCritical as a callback, and that
            // extension decides how both result sets are combined.
            return ValidateMany(entities, operation).AggregateCritical(
                x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }
        
        private IDictionary<CostAllocationDefinition, EntityValidationResult> ValidateMany(
            IReadOnlyCollection<CostAllocationDefinition> entities,
            Operation operation)
        {
            // A null or empty input returns an empty dictionary without querying either
            // repository.
            if (entities == null || !entities.Any())
                return new Dictionary<CostAllocationDefinition, EntityValidationResult>();

            // The HashSet removes repeated level ids, so the filter receives each id once.
            HashSet<string> levelIds = new HashSet<string>(
                entities.Select(x => x.LevelId));

            var levels = _levelRepository
                .Get()
                .Filter(levelIds,
                    x => levelIds.Contains(x.Id),
                    x => new
                    {
                        x.Id,
                        x.Type,
                        LevelTypeName = x.LevelType.Name
                    },
                    x => levelIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Existing CA definitions.
            var existingDefinitions = Repository
                .Get()
                .Select(x => new
                {
                    x.Id,
                    x.LevelId,
                    x.AllowCustomValue,
                    x.Value
                })
                .ToDictionary(x => x.Id);
            (string Id, string LevelId, bool AllowCustomValue, string Value)[] validatedInput = entities.Select(x =>
                (x.Id, x.LevelId, x.AllowCustomValue, x.Value))
                .ToArray();
            // Tuple keys compare strings with the default comparer, so matching is case-sensitive:
            // "Sales" and "sales" on the same level are different keys.
            var existingByLevelAndValue = existingDefinitions.Values.ToLookup(
                x => (x.LevelId, x.Value),
                x => (x.Id, x.Value));
            // A group with more than one id means two entities in this request share a level and
            // value.
            var inputByLevelAndValue = validatedInput.ToLookup(
                x => (x.LevelId, x.Value),
                x => x.Id);
            // Only definitions with AllowCustomValue set are indexed, grouped by level alone.
            var existingByAllowCustomValue = existingDefinitions.Values
                .Where(x => x.AllowCustomValue)
                .ToLookup(
                    x => x.LevelId,
                    x => (x.Id, x.Value));
            var inputByAllowCustomValue = validatedInput
                .Where(x => x.AllowCustomValue)
                .ToLookup(
                    x => x.LevelId,
                    x => x.Id);

            // Results are keyed by entity instance, so passing the same instance twice makes
            // ToDictionary throw ArgumentException.
            return entities.ToDictionary(x => x, entity =>
            {
                // Checks run in a fixed order and the first failing one decides the result.
                if (string.IsNullOrEmpty(entity.Value))
                {
                    StockLog.CostAllocationDefinitionValueMissing(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), entity?.ToString());

                    return Critical("CADefinitionValueMissing");
                }

                if (!levels.TryGetValue(entity.LevelId, out var level))
                {
                    StockLog.LinkedCostAllocationStepDoesNotExists(operation.ToString(), entity?.ToString(), entity.LevelId);

                    return Critical("LinkedCostAllocationStepDoesNotExists");
                }

                // Case-sensitive validation of CA definition names for the given CA level.
                var entityByLevelAndValue = (entity.LevelId, entity.Value);

                // Block adding of non-unique value in the same CA validation request.
                var hasCriticalResultOnAdd = inputByLevelAndValue[entityByLevelAndValue]?.Count() > 1;

                // Block update/add operation that would result in a non-unique value.
                var hasCriticalResultOnUpdateOrInsertValidate = existingByLevelAndValue.Contains(entityByLevelAndValue)
                    && inputByLevelAndValue.Contains(entityByLevelAndValue)
                    && existingByLevelAndValue[entityByLevelAndValue].First().Id != inputByLevelAndValue[entityByLevelAndValue].First();

                // Only the first id of each group is compared. Example: stored A on level L has
                // value "X". Updating A with "X" compares A to A and passes, but adding B with "X"
                // compares A to B and fails.
                if (hasCriticalResultOnAdd || hasCriticalResultOnUpdateOrInsertValidate)
                {
                    // When only in-request duplicates triggered the failure, the stored group is
                    // empty, the default tuple is returned and a null value is logged.
                    var existingValue = existingByLevelAndValue[entityByLevelAndValue].FirstOrDefault().Value;
                    StockLog.NonUniqueNamesAreDisallowed(operation.ToString(), existingValue, entity.ToString());

                    return Critical("HasNonUniqueName");
                }

                // Same pattern as the name check, applied per level to definitions that allow a
                // custom value.
                if (entity.AllowCustomValue)
                {
                    // Block adding of more than one CA definition with AllowCustomValue=true for a single CA level in the same CA validation request.
                    var hasCriticalCustomValueResultOnAdd = inputByAllowCustomValue[entity.LevelId]?.Count() > 1;

                    // Block update/add operation that would result in more than one CA definitions with AllowCustomValue=true for a single CA level.
                    var hasCriticalCustomValueResultOnUpdateOrInsertValidate = existingByAllowCustomValue.Contains(entity.LevelId)
                        && inputByAllowCustomValue.Contains(entity.LevelId)
                        && existingByAllowCustomValue[entity.LevelId].First().Id != inputByAllowCustomValue[entity.LevelId].First();

                    if (hasCriticalCustomValueResultOnAdd || hasCriticalCustomValueResultOnUpdateOrInsertValidate)
                    {
                        var existingCustomValue = existingByAllowCustomValue[entity.LevelId].FirstOrDefault();
                        StockLog.ExistingAllowCustomValueFound(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), existingCustomValue.Value, entity.Value);

                        // The %STEP_NAME% placeholder is filled with the level type name loaded
                        // with the level.
                        return Critical("ExistingAllowCustomValueFound", new Dictionary<string, string>
                        {
                            {"%STEP_NAME%", level.LevelTypeName }
                        });
                    }

                    // Block of CA level type.
                    if (level.Type != CostAllocationValueType.Text && level.Type != CostAllocationValueType.List)
                    {
                        // Custom values are accepted only on Text or List levels. This check comes
                        // after the uniqueness check, so a duplicate is reported first.
                        StockLog.InvalidLevelTypeForAllowCustomValue(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(), level.Type.ToString(), entity.Value);

                        return Critical("InvalidLevelTypeForAllowCustomValue");
                    }
                }

                if (operation == Operation.Update)
                {
                    // The stored record is found by Id, and the indexer throws
                    // KeyNotFoundException if the Id is not stored.
                    var existing = existingDefinitions[entity.Id];

                    // Moving a definition to another level is rejected, even when all other rules
                    // pass.
                    if (entity.LevelId != existing.LevelId)
                        return Critical("CostAllocationDefinitionLevelIdCannotBeChanged");
                }

                return Ok();
            });
        }

        public Report CreateErrorReport(string[] ids)
        {
            // Runs before the resource name is read, so whatever culture the helper sets applies
            // to that lookup.
            CultureInfoHelper.SetCultureInfo();

            // A new GUID with an .xlsx extension gives each report a unique id.
            string reportId = $"{Guid.NewGuid()}.xlsx";

            return new Report
            {
                Id = reportId,
                Name = resources.UnableToDeleteCADefinitionsDetailedReport,
                Pages = ids.Select(id =>
                {
                    // Each id is fetched separately, and a missing definition would fail on the
                    // next line, which is why ValidateBeforeCreateReport should be called first.
                    CostAllocationDefinition definition = Repository.Get(id);
                    
                    // Pages start with no sections, and a null Value becomes an empty page name.
                    return new ReportPage
                    {
                        Id = id,
                        Name = definition.Value ?? string.Empty,
                        Sections = new List<ReportSection>()
                    };
                }).ToArray()
            };
        }

        public EntityValidationResult ValidateBeforeCreateReport(string[] ids)
        {
            // A null array or any unknown id gives a critical result, and All stops at the first
            // missing id. An empty array passes, because All over no elements is true.
            if (ids == null || !ids.All(id => Repository.Get(id) != null))
            {
                StockLog.CannotGenerateReportForNonExistentCostAllocationDefinition();
                return Critical("CannotGenerateReportForNonExistentCADefinition");
            }

            return Ok();
        }
    }
}

/*
 * Validates custom field list items before they are added, updated or deleted, and builds an error
 * report about list items that are still in use. For add and update, ValidateMany loads the
 * referenced custom fields and their stored list items once for the whole batch, then checks each
 * entity in turn while remembering the names it has already accepted per field. For deletion,
 * ValidateDeleteMany looks up item, stock and serialized-instance values whose stored value
 * matches any of the list item ids. Both batch paths combine their results with the base class
 * validation through AggregateCritical, and the single-entity paths run the base validation only
 * when these checks are not critical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting;
using Eldatix.TorvaNia.Stock.Resources;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Report = Eldatix.TorvaNia.Domain.Model.ErrorReport.Report;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CustomFieldListItemValidationService
        : StockEntityValidationService<CustomFieldListItem>, ICustomFieldListItemValidationService
    {
        private readonly ICustomFieldRepository _customFieldRepository;
        /// <summary>
        /// The three value repositories are searched by list item id in their Value property, so a
        /// list-type value holds the Id of the chosen list item.
        /// </summary>
        private readonly IItemCustomFieldValueRepository _itemCFValueRepository;
        private readonly IStockCustomFieldValueRepository _stockCFValueRepository;
        private readonly ISerializedItemInstanceCustomFieldValueRepository _serializedInstanceCFValueRepository;

        public CustomFieldListItemValidationService(ICustomFieldListItemRepository repository,
            ICustomFieldRepository customFieldRepository,
            IItemCustomFieldValueRepository itemCFValueRepository,
            IStockCustomFieldValueRepository stockCFValueRepository,
            ISerializedItemInstanceCustomFieldValueRepository serializedInstanceCFValueRepository,
            StockEventSource log) : base(repository, log)
        {
            _customFieldRepository = customFieldRepository;
            _itemCFValueRepository = itemCFValueRepository;
            _stockCFValueRepository = stockCFValueRepository;
            _serializedInstanceCFValueRepository = serializedInstanceCFValueRepository;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(CustomFieldListItem entity, Operation operation)
        {
            // The single entity is wrapped in a one-element array so it goes through the same
            // batch checks; the resulting dictionary has exactly one entry, so Single cannot fail.
            var result = this.ValidateMany(new[] {entity}, operation).Single().Value;

            // A critical result returns at once and skips the base validation.
            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<CustomFieldListItem, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(
            IReadOnlyCollection<CustomFieldListItem> entities, Operation operation)
        {
            // ValidateMany's per-entity results are combined with the base batch validation
            // through AggregateCritical.
            return
                this.ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<CustomFieldListItem, EntityValidationResult> ValidateMany(
            IReadOnlyCollection<CustomFieldListItem> entities, Operation operation)
        {
            // Collects the distinct custom field ids of the batch so the custom fields and list
            // items are each fetched in one query instead of one per entity.
            var fieldIds = new HashSet<string>(entities.Select(x => x.CustomFieldId).Distinct());

            // Only Id and Type are projected, because the checks below only need to know whether
            // the field exists and whether it is a List field.
            var existingCustomFields =
                _customFieldRepository.Get()
                    .Filter(fieldIds, x => fieldIds.Contains(x.Id), x => new {x.Id, x.Type}, x => fieldIds.Contains(x.Id))
                    .ToArray();

            // New entities will not be in the repository yet, so this will not include
            // list items from entities to be created.
            var existingListItems =
                this.Repository.Get()
                    .Where(x => fieldIds.Contains(x.CustomFieldId))
                    .Select(x => new { x.Id, x.Name, x.CustomFieldId })
                    .ToLookup(x => x.CustomFieldId);

            // List of list item names for list fields in the request. This is to detect non-unique names
            // among the created/updated entities.
            var entityNames = new Dictionary<string, List<string>>();

            // The checks run in order (field id, field exists and is a List, name present, name
            // length, name unique), and the first failing check gives the entity's critical
            // result. Entities that compare equal as dictionary keys make ToDictionary throw.
            return entities.ToDictionary(x => x, entity =>
            {
                if (String.IsNullOrWhiteSpace(entity.CustomFieldId))
                {
                    StockLog.CustomFieldIdMandatory(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(),
                        "CustomField list item " + entity.Id);
                    return EntityValidationServiceBase.Critical("CustomFieldIdMissing");
                }

                var customField = existingCustomFields.FirstOrDefault(x => x.Id == entity.CustomFieldId);

                if (customField == null || customField.Type != CustomFieldType.List)
                {
                    StockLog.CustomFieldIdDoesNotExist(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(),
                        entity.CustomFieldId);
                    return
                        EntityValidationServiceBase.Critical("CustomFieldNotFound");
                }

                if (string.IsNullOrWhiteSpace(entity.Name))
                {
                    StockLog.CustomFieldNameIsMandatory(Thread.CurrentPrincipal.GetCustomerId(), operation.ToString(),
                        "list item Name", entity.Id);
                    return EntityValidationServiceBase.Critical("CustomFieldListItemNameIsMandatory");
                }

                // The limit is inclusive: a 100-character name passes and a 101-character name is
                // rejected.
                if (entity.Name.Length > 100)
                {
                    StockLog.PropertyMaximumLengthReached(Thread.CurrentPrincipal.GetCustomerId(),
                        operation.ToString(), entity.ToString(), "CustomFieldListItem.Name");
                    return EntityValidationServiceBase.Critical("CustomFieldListItemNameLengthExceeded");
                }

                // The per-field list of accepted names is created the first time an entity of that
                // field passes the earlier checks.
                if (!entityNames.ContainsKey(entity.CustomFieldId))
                {
                    entityNames.Add(entity.CustomFieldId, new List<string>());
                }

                // Indexing the lookup with a field that has no stored items gives an empty
                // sequence, so the first item of a field passes. Names are compared in memory with
                // ordinal, case-sensitive equality. Example: stored item A named "Red" on field F
                // can be updated to "Red", since its own Id is skipped, but a new item B named
                // "Red" is rejected. Because stored names are read before the batch is applied, B
                // is still rejected even if A is renamed to "Green" in the same batch.
                if (existingListItems[entity.CustomFieldId].Any(x => x.Id != entity.Id && x.Name == entity.Name)
                    || entityNames[entity.CustomFieldId].Contains(entity.Name))
                {
                    StockLog.CustomFieldListItemNonUniqueNamesAreDisallowed(Thread.CurrentPrincipal.GetCustomerId(),
                        operation.ToString(), entity.Name, entity.CustomFieldId);
                    return EntityValidationServiceBase.Critical("HasNonUniqueName");
                }

                // Only names that passed every check are recorded, so a rejected entity does not
                // block a later entity that has the same name.
                entityNames[entity.CustomFieldId].Add(entity.Name);

                return EntityValidationServiceBase.Ok();
            });
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            // The stored entity is loaded so the delete checks can use its CustomFieldId and Name
            // for logging.
            var entity = this.Repository.Get(id);

            var result = this.ValidateDeleteMany(new[] { entity }).Single().Value;

            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeDelete(id);
        }

        protected override IDictionary<CustomFieldListItem, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<CustomFieldListItem> entities)
        {
            return this.ValidateDeleteMany(entities).AggregateCritical(x => base.OnValidateBeforeDeleteMany(x));
        }

        private IDictionary<CustomFieldListItem, EntityValidationResult> ValidateDeleteMany(
            IReadOnlyCollection<CustomFieldListItem> entities)
        {
            // An empty or null batch gives an empty result without querying any repository.
            if(entities == null || !entities.Any())
            {
                return new Dictionary<CustomFieldListItem, EntityValidationResult>();
            }

            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // The three lookups cover all ids at once and do not depend on the individual entity.
            // When any list item in the batch is referenced, every entity in the batch gets the
            // same critical result, and the log lists every reference found.
            string[] itemExternalIds = _itemCFValueRepository.Get().Where(x => ids.Contains(x.Value)).Select(x => x.Item.ExternalId).ToArray();
            string[] stockNames = _stockCFValueRepository.Get().Where(x => ids.Contains(x.Value)).Select(x => x.Stock.Name).ToArray();
            var instances = _serializedInstanceCFValueRepository.Get().Where(x => ids.Contains(x.Value))
                .Select(x => new {ExternalId = x.SerializedItemInstance.Item.ExternalId, SerialNumber = x.SerializedItemInstance.SerialNumber}).ToArray();

            return entities.ToDictionary(
                x => x,
                entity =>
                {
                    // Items are checked before stocks, and stocks before serialized instances, so
                    // only the first kind of reference found is reported.
                    if (itemExternalIds != null && itemExternalIds.Any())
                    {
                        StockLog.CannotRemoveCFListItemWithAssigned(Thread.CurrentPrincipal.GetCustomerId(),
                            Operation.Deletion.ToString(), entity.CustomFieldId, entity.Name,
                            "assigned in items (" + string.Join(",", itemExternalIds) + ")");
                        return EntityValidationServiceBase.Critical("CannotRemoveCFListItemWithAssignedItems");
                    }

                    if (stockNames != null && stockNames.Any())
                    {
                        StockLog.CannotRemoveCFListItemWithAssigned(Thread.CurrentPrincipal.GetCustomerId(),
                            Operation.Deletion.ToString(), entity.CustomFieldId, entity.Name,
                            "assigned in stocks (" + string.Join(",", stockNames) + ")");
                        return EntityValidationServiceBase.Critical("CannotRemoveCFListItemWithAssignedStocks");
                    }

                    if (instances != null && instances.Any())
                    {
                        // Each instance is shown as its item's external id followed by its serial
                        // number, e.g. "EXT-1 (sn=42)".
                        var instancesString = instances.Select(x => x.ExternalId + " (sn=" + x.SerialNumber + ")").ToArray();
                        StockLog.CannotRemoveCFListItemWithAssigned(Thread.CurrentPrincipal.GetCustomerId(),
                            Operation.Deletion.ToString(), entity.CustomFieldId, entity.Name,
                            "assigned in serialized instances (" + string.Join(",", instancesString) + ")");
                        return EntityValidationServiceBase.Critical("CannotRemoveCFListItemWithAssignedInstances");
                    }

                    return EntityValidationServiceBase.Ok();
                });
        }

        public Report CreateErrorReport(string[] ids)
        {
            // The report id is a new random GUID followed by ".xlsx", so every call gives a
            // distinct id.
            string reportId = $"{Guid.NewGuid()}.xlsx";

            return new Report()
            {
                Id = reportId,
                Name = ErrorReportResources.UnableToDeleteDevicesDetailedReport,
                Pages = ids.Select(id =>
                {
                    // Reads the list item's name together with its custom field's name for the
                    // page title, e.g. "Red (Colour)". First throws InvalidOperationException for
                    // an unknown id, and ValidateBeforeCreateReport checks that every id exists.
                    var name = Repository.Get().Where(x => x.Id == id).Select(x => new {Name = x.Name, CustomFieldName = x.CustomField.Name}).First();

                    // There is one page for each requested id. Each page's sections filter on the
                    // whole ids array, not on the page's own id, so every page gets the same item,
                    // stock and serialized-instance sections.
                    return new ReportPage
                    {
                        Id = id,
                        Name = $"{name.Name} ({name.CustomFieldName})",
                        Sections = new[]
                        {
                            _itemCFValueRepository.Get().Where(x => ids.Contains(x.Value)
                                ).Select(x => x.Item).CreateReportSection(),
                            _stockCFValueRepository.Get().Where(x => ids.Contains(x.Value)
                                ).Select(x => x.Stock).CreateCustomFieldListValueReportSection(),
                            _serializedInstanceCFValueRepository.Get().Where(x => ids.Contains(x.Value)
                                ).Select(x => x.SerializedItemInstance).CreateReportSection()
                        }
                    };
                }).ToArray()
            };
        }

        public EntityValidationResult ValidateBeforeCreateReport(string[] ids)
        {
            // A null array is rejected, as is any id whose entity cannot be found. An empty array
            // passes, because All is true for an empty sequence. Each id is looked up one at a
            // time.
            if (ids == null || !ids.All(id => Repository.Get(id) != null))
            {
                StockLog.CannotGenerateReportForNonExistentCustomFieldListItem();
                return EntityValidationServiceBase.Critical("CannotGenerateReportForNonExistentCustomFieldListItem");
            }

            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// The three explicit IManyEntitiesValidationService implementations pass batch add, update
        /// and delete validation directly to the base class.
        /// </summary>
        IDictionary<CustomFieldListItem, EntityValidationResult> IManyEntitiesValidationService<CustomFieldListItem>.ValidateBeforeAddMany(
            IReadOnlyCollection<CustomFieldListItem> entities) => base.ValidateBeforeAddMany(entities);

        IDictionary<CustomFieldListItem, EntityValidationResult> IManyEntitiesValidationService<CustomFieldListItem>.ValidateBeforeUpdateMany(
            IReadOnlyCollection<CustomFieldListItem> entities) => base.ValidateBeforeUpdateMany(entities);

        IDictionary<CustomFieldListItem, EntityValidationResult> IManyEntitiesValidationService<CustomFieldListItem>.ValidateBeforeDeleteMany(
            IReadOnlyCollection<CustomFieldListItem> entities) => base.ValidateBeforeDeleteMany(entities);
    }
}

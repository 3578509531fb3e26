/*
 * Validates cost allocation item restriction rows before import/export operations. Get always
 * passes. Add and update check that each row's ItemId resolves through the item id store. The
 * per-row results are then combined through AggregateCritical with the base class hierarchy check
 * for the operation. Delete first checks that the row's Id exists in the hierarchy store, and then
 * applies the same item and hierarchy checks in Delete mode. The single-entity methods wrap the
 * batch methods in one-element arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
  public class ImportExportCostAllocationItemRestrictionValidationService : ImportExportCostAllocationValidationServiceBase, IImportExportCostAllocationItemRestrictionValidationService
  {
    private readonly IItemIdStore _itemIdStore;
    private readonly ICostAllocationHierarchyStore _allocationHierarchyStore;

    public ImportExportCostAllocationItemRestrictionValidationService(
      ICostAllocationSetRepository setRepository,
      ICostAllocationInstanceRepository instanceRepository,
      IItemIdStore itemIdStore,
      ICostAllocationHierarchyStore allocationHierarchyStore,
      StockEventSource log)
      : base(setRepository, instanceRepository, log)
    {
      this._itemIdStore = itemIdStore;
      this._allocationHierarchyStore = allocationHierarchyStore;
    }

    /// <summary>
    /// No check is made before a get by id.
    /// </summary>
    public EntityValidationResult ValidateBeforeGet(string id) => EntityValidationServiceBase.Ok();

    public EntityValidationResult ValidateBeforeAdd(
      ImportExportCostAllocationItemRestriction entity)
    {
      // Single takes the one result, because a one-element array yields exactly one key.
      return this.ValidateBeforeAddMany(new ImportExportCostAllocationItemRestriction[1]
      {
        entity
      }).Single<KeyValuePair<ImportExportCostAllocationItemRestriction, EntityValidationResult>>().Value;
    }

    public IDictionary<ImportExportCostAllocationItemRestriction, EntityValidationResult> ValidateBeforeAddMany(
      IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities)
    {
      return this.ValidateMany(entities, Eldatix.TorvaNia.Domain.Model.EventSource.Operation.Add);
    }

    public EntityValidationResult ValidateBeforeUpdate(
      string id,
      ImportExportCostAllocationItemRestriction entity)
    {
      return this.ValidateBeforeUpdateMany(new ImportExportCostAllocationItemRestriction[1]
      {
        entity
      }).Single<KeyValuePair<ImportExportCostAllocationItemRestriction, EntityValidationResult>>().Value;
    }

    public IDictionary<ImportExportCostAllocationItemRestriction, EntityValidationResult> ValidateBeforeUpdateMany(
      IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities)
    {
      return this.ValidateMany(entities, Eldatix.TorvaNia.Domain.Model.EventSource.Operation.Update);
    }

    public EntityValidationResult ValidateBeforeDelete(string id)
    {
      // The lookup uses the hierarchy store, and the cast assumes the store returns a restriction
      // for this id.
      ImportExportCostAllocationItemRestriction existing = (ImportExportCostAllocationItemRestriction) this._allocationHierarchyStore.GetById(id);
      if (existing == null)
        return EntityValidationServiceBase.Critical("NotFound");
      return this.ValidateBeforeDeleteMany(new ImportExportCostAllocationItemRestriction[1]
      {
        existing
      }).Single<KeyValuePair<ImportExportCostAllocationItemRestriction, EntityValidationResult>>().Value;
    }

    public IDictionary<ImportExportCostAllocationItemRestriction, EntityValidationResult> ValidateBeforeDeleteMany(
      IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities)
    {
      // Null or empty input gives an empty result.
      if (entities == null || !entities.Any<ImportExportCostAllocationItemRestriction>())
        return new Dictionary<ImportExportCostAllocationItemRestriction, EntityValidationResult>();
      // Results are keyed by entity, so ToDictionary throws on duplicates under the entity type's
      // equality.
      return entities.ToDictionary<ImportExportCostAllocationItemRestriction, ImportExportCostAllocationItemRestriction, EntityValidationResult>(x => x, entity =>
      {
        // Existence is checked by the row's own Id, not by its ItemId.
        if (this._allocationHierarchyStore.GetById(entity.Id) == null)
        {
          this._log.CannotModifyNonExistentEntity(entity, Eldatix.TorvaNia.Domain.Model.EventSource.Operation.Delete);
          return EntityValidationServiceBase.Critical("NotFound");
        }
        return EntityValidationServiceBase.Ok();
      }).AggregateCritical<ImportExportCostAllocationItemRestriction>(x => this.ValidateMany(x, Eldatix.TorvaNia.Domain.Model.EventSource.Operation.Delete));
    }

    private IDictionary<ImportExportCostAllocationItemRestriction, EntityValidationResult> ValidateMany(
      IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities,
      Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
    {
      // Null or empty input gives an empty result, and nothing is logged.
      if (entities == null || !entities.Any<ImportExportCostAllocationItemRestriction>())
        return new Dictionary<ImportExportCostAllocationItemRestriction, EntityValidationResult>();
      return entities.ToDictionary<ImportExportCostAllocationItemRestriction, ImportExportCostAllocationItemRestriction, EntityValidationResult>(x => x, entity =>
      {
        // GetItemId is called with the row's ItemId, and a null, empty or whitespace result marks
        // the item as unknown.
        if (string.IsNullOrWhiteSpace(this._itemIdStore.GetItemId(entity.ItemId)))
        {
          this._log.NonExistentItem(entity.ItemId);
          return EntityValidationServiceBase.Critical("NonExistentItem");
        }
        return EntityValidationServiceBase.Ok();
      }).AggregateCritical<ImportExportCostAllocationItemRestriction>(x => this.ValidateManyHierarchies<ImportExportCostAllocationItemRestriction>(x, operation));
    }
  }
}

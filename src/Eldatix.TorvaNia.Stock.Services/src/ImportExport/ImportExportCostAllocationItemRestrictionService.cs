/*
 * Import and export of cost allocation item restrictions. Reading walks every cost allocation set,
 * flattens each set's instance hierarchy into restriction rows through CAHierarchyConverter, and
 * then rewrites each row's ItemId with the result of GetItemExternalId. Setup copies imported
 * properties onto new restriction objects and adds them to the hierarchy store shared with the
 * base class. Add, update and delete all run through one private UpdateMany, which differs only in
 * the RestrictionUpdateMode it passes. That method groups rows by set external id and sends
 * converted client instances to the instance service while a materialization disabler is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
  public sealed class ImportExportCostAllocationItemRestrictionService : ImportExportCostAllocationServiceBase, IImportExportCostAllocationItemRestrictionService
  {
    private readonly IItemIdStore _itemIdStore;
    private readonly IMaterializeCostAllocationsHandler _materializeCostAllocationsHandler;

    public ImportExportCostAllocationItemRestrictionService(
      IAdministrationCostAllocationInstanceService service,
      ICostAllocationSetRepository costAllocationSetRepository,
      ICostAllocationDefinitionRepository definitionRepository,
      ICostAllocationHierarchyStore allocationHierarchyStore,
      IItemIdStore itemIdStore,
      IMaterializeCostAllocationsHandler materializeCostAllocationsHandler)
      : base(service, costAllocationSetRepository, definitionRepository, allocationHierarchyStore)
    {
      this._itemIdStore = itemIdStore;
      this._materializeCostAllocationsHandler = materializeCostAllocationsHandler;
    }

    /// <summary>
    /// Count builds the complete list through GetMany, so it costs as much as reading every set.
    /// </summary>
    public int Count() => this.Get().Count<ImportExportCostAllocationItemRestriction>();

    public IQueryable<ImportExportCostAllocationItemRestriction> Get() => this.GetMany().AsQueryable<ImportExportCostAllocationItemRestriction>();

    public IReadOnlyCollection<ImportExportCostAllocationItemRestriction> GetMany()
    {
      // Only Id and ExternalId are projected, and ToArray runs the repository query before the
      // per-set hierarchy calls below.
      var sets = this._caSetRepository.Get().Select(x => new
      {
        Id = x.Id,
        ExternalId = x.ExternalId
      }).ToArray();
      List<ImportExportCostAllocationItemRestriction> itemsRestriction = new List<ImportExportCostAllocationItemRestriction>();
      foreach (var data in sets)
      {
        // One GetHierarchy call is made per set, so N sets mean N calls.
        var clientInstances = this._caInstanceService.GetHierarchy(data.ExternalId);
        itemsRestriction.AddRange(CAHierarchyConverter.ClienInstancesToItemRestrictionExport(clientInstances, data.ExternalId));
      }
      // Every row's ItemId is passed to GetItemExternalId and overwritten with the result, after
      // all sets have been converted.
      foreach (ImportExportCostAllocationItemRestriction itemRestriction in itemsRestriction)
        itemRestriction.ItemId = this._itemIdStore.GetItemExternalId(itemRestriction.ItemId);
      return itemsRestriction;
    }

    /// <summary>
    /// Single throws unless exactly one entry comes back, and a one-element input gives exactly one
    /// key.
    /// </summary>
    public ImportExportCostAllocationItemRestriction SetupInstance(IImportedInstance importedInstance) => this.SetupManyInstances(new IImportedInstance[1]
    {
      importedInstance
    }).Single<KeyValuePair<IImportedInstance, ImportExportCostAllocationItemRestriction>>().Value;

    public IDictionary<IImportedInstance, ImportExportCostAllocationItemRestriction> SetupManyInstances(
      IReadOnlyCollection<IImportedInstance> instances)
    {
      // Null or empty input returns an empty dictionary and adds nothing to the hierarchy store.
      if (instances == null || !instances.Any<IImportedInstance>())
      {
        return new Dictionary<IImportedInstance, ImportExportCostAllocationItemRestriction>();
      }
      EntityConfigurationHelper.GetImportedProperties(instances.First<IImportedInstance>());
      // Keys are the imported instances themselves, so passing the same instance twice makes
      // ToDictionary throw.
      return instances.ToDictionary<IImportedInstance, IImportedInstance, ImportExportCostAllocationItemRestriction>(x => x, importedInstance =>
      {
        // The cast throws InvalidCastException if Instance holds any other type.
        ImportExportCostAllocationItemRestriction source = (ImportExportCostAllocationItemRestriction) importedInstance.Instance;
        ImportExportCostAllocationItemRestriction restriction = new ImportExportCostAllocationItemRestriction();
        // Only the properties reported as imported for this instance are copied, so all other
        // properties keep the defaults of the new object.
        new ObjectCopier(true).CopyProperties<ImportExportCostAllocationItemRestriction, ImportExportCostAllocationItemRestriction>(source, restriction, EntityConfigurationHelper.GetImportedProperties(importedInstance), null);
        // IsDeleted is copied whether or not it is among the imported properties.
        restriction.IsDeleted = source.IsDeleted;
        // The restriction is added to the shared hierarchy store, and UpdateMany later passes this
        // same store to the converter.
        this._caHierarchyStore.Add(restriction);
        return restriction;
      });
    }

    public void Add(ImportExportCostAllocationItemRestriction item) => this.AddMany(new ImportExportCostAllocationItemRestriction[1]
    {
      item
    });

    /// <summary>
    /// Adding uses the same path and Update mode as updating, with no separate insert step.
    /// </summary>
    public void AddMany(IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities) => this.UpdateMany(entities);

    /// <summary>
    /// The id argument is ignored, and the method always returns true.
    /// </summary>
    public bool Update(ImportExportCostAllocationItemRestriction item, string id)
    {
      this.UpdateMany(new ImportExportCostAllocationItemRestriction[1]
      {
        item
      });
      return true;
    }

    public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities) => this.UpdateMany(entities, RestrictionUpdateMode.Update);

    private void UpdateMany(
      IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities,
      RestrictionUpdateMode mode)
    {
      if (entities == null || !entities.Any<ImportExportCostAllocationItemRestriction>())
        return;
      // Example: rows with set ids "A", "A" and "B" form two groups, so there are two
      // UpdateRestrictions calls, each carrying only its own set's converted instances.
      var setGroups = entities.GroupBy<ImportExportCostAllocationItemRestriction, string>(x => x.SetExternalId).ToArray();
      // The disabler stays active while every group is written and is disposed when the using
      // block ends, including when an exception is thrown.
      using (this._materializeCostAllocationsHandler.GetDisabler(false))
      {
        foreach (var group in setGroups)
          this._caInstanceService.UpdateRestrictions(group.SelectMany<ImportExportCostAllocationItemRestriction, ClientCostAllocationInstance>(x => CAHierarchyConverter.ExportToClientInstances(x, this._caHierarchyStore, x.ItemId, null, null))
            .ToArray<ClientCostAllocationInstance>(), group.Key, mode);
      }
    }

    /// <summary>
    /// Deletion by id always throws, so callers must pass the entity.
    /// </summary>
    public bool Delete(string id) => throw new NotSupportedException("Delete for ImportExportCostAllocationItemRestriction by ID is not supported.");

    /// <summary>
    /// Always returns true once DeleteMany has run.
    /// </summary>
    public bool Delete(ImportExportCostAllocationItemRestriction instance)
    {
      this.DeleteMany(new ImportExportCostAllocationItemRestriction[1]
      {
        instance
      });
      return true;
    }

    /// <summary>
    /// Deletion sends the same grouped conversion to the instance service, only in Delete mode.
    /// </summary>
    public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationItemRestriction> entities) => this.UpdateMany(entities, RestrictionUpdateMode.Delete);
  }
}

/*
 * Checks custom field definitions before they are created, updated or deleted, and builds a
 * workbook report that explains why fields cannot be deleted. Add and update checks run in
 * ValidateMany. It loads the stored fields of the entity kinds in the batch and, on update, the
 * stored values of fields marked mandatory, then judges each candidate in turn while keeping
 * running counts and names. Delete checks in ValidateDeleteMany ask the purchase service, the
 * reporting service and the setting service whether each field is still referenced. The report
 * builder repeats those four lookups. Both clients are shared by delete validation and report
 * building, and their asynchronous calls are waited on synchronously.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Eldatix.TorvaNia.Reporting.Client;
using Eldatix.TorvaNia.Reporting.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Resources;
using Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class CustomFieldValidationService : StockEntityValidationService<CustomField>, ICustomFieldValidationService, IManyEntitiesValidationService<CustomField>
    {
          private readonly IItemCustomFieldValueRepository _itemCFValueRepository;

          private readonly IStockCustomFieldValueRepository _stockCFValueRepository;

          private readonly ISerializedItemInstanceCustomFieldValueRepository _serialItemCFValueRepository;

          private readonly ISettingValueService _settingValueService;

          /// <summary>
          /// Wrapped in Lazy so the factory runs only when delete validation or report building
          /// first reads PurchaseClient, and at most once per service instance.
          /// </summary>
          private Lazy<IPurchaseClient> _purchaseClientLazy;

          /// <summary>
          /// Same deferral as the purchase client, through the ReportingClient property below.
          /// </summary>
          private Lazy<IReportingClient> _reportingClientLazy;

          private IPurchaseClient PurchaseClient
          {
              get
              {
                  return _purchaseClientLazy.Value;
              }
          }

          private IReportingClient ReportingClient
          {
              get
              {
                  return _reportingClientLazy.Value;
              }
          }

          public CustomFieldValidationService(
              ICustomFieldRepository repository,
              IItemCustomFieldValueRepository itemCFValueRepository,
              IStockCustomFieldValueRepository stockCFValueRepository,
              ISerializedItemInstanceCustomFieldValueRepository serializedInstanceCFValueRepository,
              ISettingValueService settingValueService,
              IPurchaseClientFactory purchaseClientFactory,
              IReportingClientFactory reportingClientFactory,
              StockEventSource log) : base(repository, log)
          {
              _settingValueService = settingValueService;
              _itemCFValueRepository = itemCFValueRepository;
              _stockCFValueRepository = stockCFValueRepository;
              _serialItemCFValueRepository = serializedInstanceCFValueRepository;
              _purchaseClientLazy = new Lazy<IPurchaseClient>(purchaseClientFactory.Create);
              // The administration base URI is read from ConnectivitySettings when the client is
              // first used, not when this service is constructed.
              _reportingClientLazy = new Lazy<IReportingClient>(() => reportingClientFactory.Create(ConnectivitySettings.Instance.AdministrationBaseUri));
          }

          /// <summary>
          /// Single-entity add or update runs the batch check on a one-element array. A critical
          /// result is returned before the base class checks run.
          /// </summary>
          protected override EntityValidationResult OnValidateBeforeAddOrUpdate(CustomField entity, Operation operation)
          {
              // Single() holds because ValidateMany yields one entry per input entity, and the
              // array is never empty.
              EntityValidationResult validationResult = this.ValidateMany(new[] { entity }, operation).Single().Value;
              if (validationResult.IsCritical)
              {
                  return validationResult;
              }

              return base.OnValidateBeforeAddOrUpdate(entity, operation);
          }

          protected override IDictionary<CustomField, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<CustomField> entities, Operation operation)
          {
              // The batch variant hands this service's results to AggregateCritical together with
              // a delegate that runs the base batch checks on the entities it passes in.
              return this.ValidateMany(entities, operation)
                  .AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
          }

          protected override EntityValidationResult OnValidateBeforeDelete(string id)
          {
              // The stored field is loaded by id because the delete checks work on a CustomField,
              // and they only read its Id.
              CustomField entity = this.Repository.Get(id);
              EntityValidationResult validationResult = this.ValidateDeleteMany(new[] { entity }).Single().Value;
              if (validationResult.IsCritical)
              {
                  return validationResult;
              }

              return base.OnValidateBeforeDelete(id);
          }

          protected override IDictionary<CustomField, EntityValidationResult> OnValidateBeforeDeleteMany(IReadOnlyCollection<CustomField> entities)
          {
              return this.ValidateDeleteMany(entities)
                  .AggregateCritical(x => base.OnValidateBeforeDeleteMany(x));
          }

          /// <summary>
          /// Results depend on the order of entities. Field counts and accepted names build up as
          /// the batch is walked, so an earlier entity can cause a later one to be rejected.
          /// </summary>
          private IDictionary<CustomField, EntityValidationResult> ValidateMany(IReadOnlyCollection<CustomField> entities, Operation operation)
          {
              // A null or empty batch gives an empty result without querying any repository.
              if (entities == null || !entities.Any())
              {
                  return new Dictionary<CustomField, EntityValidationResult>();
              }
              // Only stored fields of the entity kinds present in the batch are loaded, projected
              // to the four columns the checks compare.
              HashSet<CustomFieldEntity> fieldEntities = new HashSet<CustomFieldEntity>(entities.Select(x => x.Entity).Distinct());
              var existing = this.Repository.Get()
                  .Where(x => fieldEntities.Contains(x.Entity))
                  .Select(x => new
                  {
                      x.Id,
                      x.Name,
                      x.Entity,
                      x.Type
                  })
                  .ToLookup(x => x.Entity);
              // Each count starts at the number of stored fields of that kind. It is seeded for
              // Serialized, StockItem and Manufactured only, and indexing a missing key in a
              // lookup gives an empty sequence, so the count is then 0.
              Dictionary<CustomFieldEntity, int> entityTypeCounts = new Dictionary<CustomFieldEntity, int>
              {
                  { CustomFieldEntity.Serialized, existing[CustomFieldEntity.Serialized].Count() },
                  { CustomFieldEntity.StockItem, existing[CustomFieldEntity.StockItem].Count() }, 
                  { CustomFieldEntity.Manufactured, existing[CustomFieldEntity.Manufactured].Count() }
              };
              // Names accepted so far in this batch, per entity kind, used to catch duplicates
              // inside the batch itself.
              var entityNames = new Dictionary<CustomFieldEntity, List<string>>();
              // Only fields marked mandatory need their stored values checked, so only their ids
              // are used to filter the value queries.
              HashSet<string> ids = new HashSet<string>(entities.Where(x => x.IsMandatory).Select(x => x.Id));
              // On update, the stored item values of those fields, grouped by field id, with the
              // item ExternalId kept for the log message. On create this stays null because the
              // empty-value check runs only on update.
              var itemValues = operation == Operation.Update 
                  ? _itemCFValueRepository
                  .Get()
                  .Where(x => ids.Contains(x.CustomFieldId))
                  .Select(x => new
                  {
                      x.CustomFieldId,
                      x.Value,
                      x.Item.ExternalId
                  })
                  .ToLookup(x => x.CustomFieldId) 
                  : null;
              // Same as the item values, but for stock values, keeping the stock Name for the log.
              var stockValues = operation == Operation.Update 
                  ? _stockCFValueRepository.Get()
                  .Where(x => ids.Contains(x.CustomFieldId))
                  .Select(x => new
                  {
                      x.CustomFieldId,
                      x.Value,
                      x.Stock.Name
                  })
                  .ToLookup(x => x.CustomFieldId)
                  : null;
              // Same for serialized item instances, keeping both ExternalId and SerialNumber to
              // identify the instance in the log.
              var serializedInstanceValues = operation == Operation.Update 
                  ? _serialItemCFValueRepository.Get()
                  .Where(x => ids.Contains(x.CustomFieldId))
                  .Select(x => new
                  {
                      x.CustomFieldId,
                      x.Value,
                      x.SerializedItemInstance.Item.ExternalId,
                      x.SerializedItemInstance.SerialNumber
                  })
                  .ToLookup(x => x.CustomFieldId)
                  : null;
              // ToDictionary keys the results by the CustomField instances themselves, and each
              // lambda call returns at the first failing rule.
              return entities.ToDictionary(x => x, entity =>
              {
                  // The stored version is searched only among stored fields of the candidate's
                  // current kind. If the kind was changed, no source is found, and the update is
                  // rejected below as a type change.
                  var source = operation == Operation.Update 
                      ? existing[entity.Entity].FirstOrDefault(x => x.Id == entity.Id)
                      : null;
                  // A mandatory boolean field is rejected for any operation, before the type,
                  // count and name rules.
                  if (entity.Type == CustomFieldType.Boolean && entity.IsMandatory)
                  {
                      StockLog.BooleanCustomFieldMandatory(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.Id);
                      return EntityValidationServiceBase.Critical("CustomFieldBooleanCannotBeMandatory");
                  }
                  else if (operation == Operation.Update && (source == null || source.Type != entity.Type))
                  {
                      // Also reached when no stored field with this Id exists in the same kind.
                      StockLog.CustomFielTypeCannotBeChanged(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.Type.ToString(), entity.Id);
                      return EntityValidationServiceBase.Critical("CustomFieldTypeCannotBeChanged");
                  }
                  // Only creations raise the count, so updates are measured against the stored
                  // total. For example, with 29 stored StockItem fields, a batch creating two
                  // passes the first at 30 and rejects the second at 31. A creation rejected later
                  // for its name still counts.
                  if (operation == Operation.Create)
                  {
                      entityTypeCounts[entity.Entity]++;
                  }
                  // The limit of 30 is checked for updates too, against the seeded stored count.
                  if (entityTypeCounts[entity.Entity] > 30)
                  {
                      StockLog.MaxCustomFieldsCountReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), entity.Entity.ToString(), 30);
                      return EntityValidationServiceBase.Critical("MaxCustomFieldsForEntityExceeded");
                  }
                  else if (string.IsNullOrWhiteSpace(entity.Name))
                  {
                      StockLog.CustomFieldNameIsMandatory(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), "Name", entity.Id);
                      return EntityValidationServiceBase.Critical("CustomFieldNameIsMandatory");
                  }
                  else if (entity.Name.Length > 100)
                  {
                      StockLog.PropertyMaximumLengthReached(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.ToString(), "CustomField.Name");
                      return EntityValidationServiceBase.Critical("CustomFieldNameLengthExceeded");
                  }
                  else
                  {
                      // The per-kind list is created lazily the first time an entity of that kind
                      // gets past the name checks.
                      if (!entityNames.ContainsKey(entity.Entity))
                      {
                          entityNames.Add(entity.Entity, new List<string>());
                      }
                      // Uniqueness is case-sensitive string equality. It is checked against stored
                      // fields of the same kind other than this one, and against names accepted
                      // earlier in this batch, so updating a field without renaming it does not
                      // clash with itself.
                      if (existing[entity.Entity].Any(x => x.Id != entity.Id && x.Name == entity.Name) || entityNames[entity.Entity].Contains(entity.Name))
                      {
                          StockLog.CustomFieldNonUniqueNamesAreDisallowed(
                              UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.Name, entity.Entity.ToString());
                          return EntityValidationServiceBase.Critical("HasNonUniqueName");
                      }
                      else if (entity.IsMandatory && operation == Operation.Update)
                      {
                          // A lookup returns an empty sequence for an id with no stored values, so
                          // fields never filled in pass. Only whitespace-only or empty stored
                          // values block making the field mandatory.
                          var itemValue = itemValues[entity.Id].FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Value));
                          if (itemValue != null)
                          {
                              StockLog.CustomFieldCannotByMandatoryBecauseEmptyEntityValues(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.Name, itemValue.ExternalId + " (Item)");
                              return EntityValidationServiceBase.Critical("CustomFieldCannotBeMandatoryBecauseEmptyEntityValues");
                          }
                          // Checked only after every item value passed, so the log names the first
                          // offending source in item, stock, serialized instance order.
                          var stockValue = stockValues[entity.Id].FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Value));
                          if (stockValue != null)
                          {
                              StockLog.CustomFieldCannotByMandatoryBecauseEmptyEntityValues(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.Name, stockValue.Name + " (Stock)");
                              return EntityValidationServiceBase.Critical("CustomFieldCannotBeMandatoryBecauseEmptyEntityValues");
                          }
                          var instanceValue = serializedInstanceValues[entity.Id].FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Value));
                          if (instanceValue != null)
                          {
                              StockLog.CustomFieldCannotByMandatoryBecauseEmptyEntityValues(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), operation.ToString(), entity.Name, instanceValue.ExternalId + " sn:" + instanceValue.SerialNumber + " (SerializedItemInstance)");
                              return EntityValidationServiceBase.Critical("CustomFieldCannotBeMandatoryBecauseEmptyEntityValues");
                          }
                      }
                      // Only accepted entities record their name, so a rejected entity never
                      // causes a later duplicate failure.
                      entityNames[entity.Entity].Add(entity.Name);
                      return EntityValidationServiceBase.Ok();
                  }
              });
          }

          /// <summary>
          /// Deletion is refused while a field is referenced by scheduled custom scripts, reports,
          /// item identification settings or catalog import settings, tested in that order. The
          /// first hit decides the result, and each check makes its own call per entity.
          /// </summary>
          private IDictionary<CustomField, EntityValidationResult> ValidateDeleteMany(IReadOnlyCollection<CustomField> entities)
          {
              // A null or empty batch yields an empty result and makes no remote calls.
              if (entities == null || !entities.Any())
              {
                  return new Dictionary<CustomField, EntityValidationResult>();
              }
              return entities.ToDictionary(x => x, entity =>
              {
                  // .Result blocks until the purchase service answers. A faulted task surfaces
                  // here as an AggregateException.
                  IEnumerable<ScheduledScriptProxy> scheduledScriptsWithCustomField = this.PurchaseClient.GetScheduledScriptsWithCustomField(new[]{ entity.Id }).Result;
                  if (scheduledScriptsWithCustomField != null && scheduledScriptsWithCustomField.Any())
                  {
                      // The script proxies are joined through their ToString output, unlike
                      // reports, which are joined by Name.
                      StockLog.CannotRemoveCustomFieldWithAssigned(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), Operation.Delete.ToString(), entity.Id, "assigned in scheduled custom scripts (" + string.Join(",", scheduledScriptsWithCustomField) + ")");
                      return EntityValidationServiceBase.Critical("CannotRemoveCustomFieldWithAssignedScriptFilters");
                  }
                  else
                  {
                      // Reached only when no scheduled script uses the field, so the reporting
                      // service is not called for fields already rejected.
                      IEnumerable<ReportProxy> reportProxies = this.ReportingClient.GetReportsWithCustomFieldsAsync(new[]{ entity.Id }).Result;
                      if (reportProxies != null && reportProxies.Any())
                      {
                          StockLog.CannotRemoveCustomFieldWithAssigned(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), Operation.Delete.ToString(), entity.Id, "assigned in reports (" + string.Join(",", from x in reportProxies
                              select x.Name) + ")");
                          return EntityValidationServiceBase.Critical("CannotRemoveCustomFieldWithAssignedReports");
                      }
                      else
                      {
                          // Setting lookups are synchronous. A null result is treated the same as
                          // an empty one.
                          var itemIdentifications = this._settingValueService.GetItemIdentificationFieldsWithCustomField(entity.Id);
                          if (itemIdentifications != null && itemIdentifications.Any())
                          {
                              StockLog.CannotRemoveCustomFieldWithAssigned(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), Operation.Delete.ToString(), entity.Id, "assigned in SFI item identification fields (" + string.Join(",", itemIdentifications) + ")");
                              return EntityValidationServiceBase.Critical("CannotRemoveCustomFieldWithAssignedItemIdentification");
                          }
                          else
                          {
                              var catalogImportSettingGroups = this._settingValueService.GetCatalogImportSettingGroupsWithCustomField(entity.Id);
                              if (catalogImportSettingGroups != null && catalogImportSettingGroups.Any())
                              {
                                  StockLog.CannotRemoveCustomFieldWithAssigned(UserExtensions.GetCustomerId(Thread.CurrentPrincipal), Operation.Delete.ToString(), entity.Id, "assigned in catalog import settings (" + string.Join(",", catalogImportSettingGroups) + ")");
                                  return EntityValidationServiceBase.Critical("CannotRemoveCustomFieldWithAssignedCatalogImportSettings");
                              }
                              // Ok only when none of the four sources returned any reference.
                              return EntityValidationServiceBase.Ok();
                          }
                      }
                  }
              });
          }

          /// <summary>
          /// Each call gets a fresh GUID-based .xlsx id, with one page per requested field in the
          /// order of ids.
          /// </summary>
          public Report CreateErrorReport(string[] ids)
          {
              string reportId = $"{Guid.NewGuid()}.xlsx";
              return new Report()
              {
                  Id = reportId,
                  Name = ErrorReportResources.UnableToDeleteCustomFieldDetailedReport,
                  Pages = ids.Select(id => this.CreateErrorReportPage(id)).ToArray()
              };
          }

          /// <summary>
          /// Every id must resolve to a stored field, which CreateErrorReportPage relies on when it
          /// reads Name and Entity. A null array is rejected, while an empty array passes because
          /// All is true for no elements.
          /// </summary>
          public EntityValidationResult ValidateBeforeCreateReport(string[] ids)
          {
              if (ids == null || !ids.All(id => Repository.Get(id) != null))
              {
                  StockLog.CannotGenerateReportForNonExistentCustomField();
                  return EntityValidationServiceBase.Critical("CannotGenerateReportForNonExistentCustomField");
              }
              return EntityValidationServiceBase.Ok();
          }

          /// <summary>
          /// The explicit interface members route batch calls to the base class public batch
          /// methods.
          /// </summary>
          IDictionary<CustomField, EntityValidationResult> IManyEntitiesValidationService<CustomField>.ValidateBeforeAddMany(IReadOnlyCollection<CustomField> entities) => base.ValidateBeforeAddMany(entities);

          IDictionary<CustomField, EntityValidationResult> IManyEntitiesValidationService<CustomField>.ValidateBeforeUpdateMany(IReadOnlyCollection<CustomField> entities) => base.ValidateBeforeUpdateMany(entities);
          IDictionary<CustomField, EntityValidationResult> IManyEntitiesValidationService<CustomField>.ValidateBeforeDeleteMany(IReadOnlyCollection<CustomField> entities) => base.ValidateBeforeDeleteMany(entities);

          /// <summary>
          /// The page title is "Name (Entity)", for example "Colour (StockItem)". Its sections come
          /// from the same four sources as the delete checks, in the same order, gathered whether
          /// or not each source has any references.
          /// </summary>
          private ReportPage CreateErrorReportPage(string id)
          {
              CustomField forbiddenEntity = this.Repository.Get(id);
              return new ReportPage()
              {
                  Id = id,
                  Name = string.Format("{0} ({1})", forbiddenEntity.Name, forbiddenEntity.Entity),
                  Sections = new List<ReportSection>()
                  {
                      this.PurchaseClient.GetScheduledScriptsWithCustomField(new[]
                            {
                                id
                            }).Result.CreateReportSection(),
                      this.ReportingClient.GetReportsWithCustomFieldsAsync(new[]
                        {
                            id
                        }).Result.CreateReportSection(),
                      this._settingValueService
                          .GetItemIdentificationFieldsWithCustomField(id)
                          .CreateSystemSettingsReportSection(),
                      this._settingValueService
                          .GetCatalogImportSettingGroupsWithCustomField(id)
                          .CreateCatalogImportSettingReportSection()
                  }
              };
          }
    }
}

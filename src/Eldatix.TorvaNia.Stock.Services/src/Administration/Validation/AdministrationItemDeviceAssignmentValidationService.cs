/*
 * Adds two installation-dependent checks to item-device assignment validation: service addon
 * information needs durable items to be enabled in general settings, and consignment assignments
 * need consignment to be allowed in the purchase settings. The single-entity path runs these
 * checks first and goes to the base checks only when they pass; the batch path hands both sets of
 * results to AggregateCritical. The import/export methods cast their entities to
 * ItemDeviceAssignment, run the base batch validation and cast the result keys back.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Services;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using System;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationItemDeviceAssignmentValidationService : ItemDeviceAssignmentValidationService, IManyEntitiesValidationService<ImportExportItemDeviceAssignment>, IAdministrationItemDeviceAssignmentUndeleteValidationService
    {
        private readonly IGeneralSettingsService _generalSettingsService;
        private readonly IPurchaseClient _purchaseClient;

        public AdministrationItemDeviceAssignmentValidationService(
            IItemDeviceAssignmentRepository repository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            IDeviceRepository deviceRepository,
            IItemRepository itemRepository,
            IGeneralSettingsService generalSettingsService,
            IItemLocationAssignmentValidationService locationAssignmentValidationService,
            IPurchaseClientFactory purchaseClientFactory,
            StockEventSource log) : base(repository, itemLocationAssignmentRepository, deviceRepository, itemRepository, locationAssignmentValidationService, log)
        {
            _generalSettingsService = generalSettingsService;
            _purchaseClient = purchaseClientFactory.Create();
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ItemDeviceAssignment entity, Domain.Model.EventSource.Operation operation)
        {
            // Wraps the entity in a one-element array so the batch check can be reused; a
            // non-critical result here is dropped and the base result is returned instead.
            var result = ValidateMany(new[] { entity }, operation).Single().Value;
            if (result.IsCritical)
            {
                return result;
            }

            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override IDictionary<ItemDeviceAssignment, EntityValidationResult> OnValidateBeforeAddOrUpdateMany(IReadOnlyCollection<ItemDeviceAssignment> entities, Domain.Model.EventSource.Operation operation)
        {
            // Gives AggregateCritical this class's per-entity results and a callback that runs the
            // base batch validation on a collection.
            return ValidateMany(entities, operation).AggregateCritical(x => base.OnValidateBeforeAddOrUpdateMany(x, operation));
        }

        private IDictionary<ItemDeviceAssignment, EntityValidationResult> ValidateMany(IReadOnlyCollection<ItemDeviceAssignment> entities, Domain.Model.EventSource.Operation operation)
        {
            // Null or empty input yields an empty map and skips both the settings read and the
            // purchase call.
            if (entities == null || !entities.Any())
            {
                return new Dictionary<ItemDeviceAssignment, EntityValidationResult>();
            }

            // The setting is compared with != true, so a null value is treated the same as false.
            var allowDurableItems = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings.AllowDurableItems;
            // The Lazy fetches the consignment settings at most once per call, and only if some
            // entity reaches the consignment check; if every entity fails the addon check, the
            // purchase service is never called.
            var consignmentSettingsProxyLazy = new Lazy<ConsignmentInvoiceSettingsProxy>(() => _purchaseClient.GetConsignmentInvoiceSettingsAsync().Result);
            
            return entities.ToDictionary(x => x, entity =>
            {
                // Example: with AllowDurableItems null and ServiceAddonInformation "x", the result
                // is Critical whatever the consignment flag is, because this check runs first.
                if (allowDurableItems != true && !string.IsNullOrEmpty(entity.ServiceAddonInformation))
                {
                    return Critical("ServiceAddonInformationIsNotSupportedByCurrentInstallationType");
                }

                // A null settings proxy leaves AllowConsignment unknown, which counts as not
                // allowed, so any consignment entity fails.
                if (consignmentSettingsProxyLazy.Value?.AllowConsignment != true && entity.IsConsignment)
                {
                    StockLog.ConsignmentInvoicesAreNotAllowed(operation.ToString(), entity.ItemId, entity.DeviceId);
                    return Critical("ConsignmentInvoicesAreNotAllowed");
                }

                return Ok();
            });
        }

        public IDictionary<ImportExportItemDeviceAssignment, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<ImportExportItemDeviceAssignment> entities)
        {
            // The cast back to ImportExportItemDeviceAssignment works only while the base results
            // are keyed by the same objects that were passed in.
            return base.ValidateBeforeAddMany(entities.Cast<ItemDeviceAssignment>().ToArray()).ToDictionary(x => (ImportExportItemDeviceAssignment)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportItemDeviceAssignment, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<ImportExportItemDeviceAssignment> entities)
        {
            return base.ValidateBeforeUpdateMany(entities.Cast<ItemDeviceAssignment>().ToArray()).ToDictionary(x => (ImportExportItemDeviceAssignment)x.Key, x => x.Value);
        }

        public IDictionary<ImportExportItemDeviceAssignment, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<ImportExportItemDeviceAssignment> entities)
        {
            return base.ValidateBeforeDeleteMany(entities.Cast<ItemDeviceAssignment>().ToArray()).ToDictionary(x => (ImportExportItemDeviceAssignment)x.Key, x => x.Value);
        }

        public IDictionary<ItemDeviceAssignment, EntityValidationResult> ValidateBeforeUndelete(IReadOnlyCollection<Device> devices, IReadOnlyCollection<ItemDeviceAssignment> deviceAssignments)
        {
            // Forwards to the inherited batch undelete check, which receives the devices along
            // with the assignments.
            return ValidateBeforeUndeleteMany(devices, deviceAssignments);
        }
    }
}

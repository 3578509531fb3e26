/*
 * Configures import and export of item-to-location assignment rows. The constructor registers the
 * columns of ImportExportItemLocationAssignment, marking the item external id and the device,
 * storage device and stock location names as required, and Rule, ItemId and LocationId as
 * import-only. The validation, storage and setup hooks each open a short-lived Autofac scope from
 * the shared container, resolve their service there and hand it to the base class's callback.
 * CreateLifeTimeScopeContext keeps a scope open for callers that work beyond one callback.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using System;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportItemLocationAssignmentConfiguration : EntityConfiguration<ImportExportItemLocationAssignment>, ILifetimeScopeContextProvider<ImportExportItemLocationAssignment>
    {
        private readonly IContainer container;

        /// <summary>
        /// The base gets the domain type's name, here "ItemLocationAssignment", while the
        /// properties come from the import/export type.
        /// </summary>
        public ImportExportItemLocationAssignmentConfiguration(IContainer container) : base(null, null, typeof(ItemLocationAssignment).Name, false)
        {
            this.container = container;
            
            HasProperty(x => x.MaxQuantity);
            HasProperty(x => x.Rule)
                .ForImportOnly();
            HasProperty(x => x.AssignmentRule)
                .IsRequired();
            HasProperty(x => x.ItemId)
                .ForImportOnly();
            HasProperty(x => x.ItemExternalId)
                .IsRequired();
            HasProperty(x => x.LocationId)
                .ForImportOnly();
            HasProperty(x => x.DeviceName)
                .IsRequired();
            HasProperty(x => x.StorageDeviceName)
                .IsRequired();
            HasProperty(x => x.StorageModuleName);
            HasProperty(x => x.StockLocationName)
                .IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportItemLocationAssignment>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                // The validation service lives only as long as this scope, which ends when the
                // callback returns.
                action.Invoke(scope.Resolve<IImportExportItemLocationAssignmentValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportItemLocationAssignment>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                action.Invoke(scope.Resolve<IImportExportItemLocationAssignmentService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportItemLocationAssignment>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                // The context settings are changed before the service is resolved from the same
                // scope. With proxies off, entities loaded here are plain instances whose
                // navigation properties are not filled in on access.
                var context = scope.Resolve<DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action.Invoke(scope.Resolve<IImportExportItemLocationAssignmentService>());
            }
        }

        public ILifetimeScopeContext<ImportExportItemLocationAssignment> CreateLifeTimeScopeContext()
        {
            // The scope outlives this method; it is handed to the returned context together with
            // both services and is not disposed here.
            var scope = container.BeginLifetimeScope();

            return new LifetimeScopeImportExportStockContext<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemLocationAssignment>(scope, scope.Resolve<IImportExportItemLocationAssignmentValidationService>() as IManyEntitiesValidationService<ImportExportItemLocationAssignment>, scope.Resolve<IImportExportItemLocationAssignmentService>());
        }
    }
}

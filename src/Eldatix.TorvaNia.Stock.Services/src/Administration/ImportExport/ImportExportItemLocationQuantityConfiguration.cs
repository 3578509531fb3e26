/*
 * Defines the import/export layout of item quantities at stock locations. The constructor
 * registers the columns of ImportExportItemLocationQuantity, including a hidden Id, the required
 * quantity and location names, and an import-only IsDeleted flag. The validation, storage and
 * setup hooks each resolve their service in a fresh Autofac lifetime scope that ends when the base
 * class's callback returns. The setup hook also turns off lazy loading and proxy creation on the
 * DbContext first. CreateLifeTimeScopeContext returns an open scope packaged with both services.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    using Autofac;
    using Eldatix.TorvaNia.Domain.Services;
    using Eldatix.TorvaNia.Domain.Services.Contracts;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.ImportExport.Contracts;
    using Eldatix.TorvaNia.Stock.Administration.ImportExport;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
    using System;
    using System.Data.Entity;

    public class ImportExportItemLocationQuantityConfiguration : EntityConfiguration<ImportExportItemLocationQuantity>, ILifetimeScopeContextProvider<ImportExportItemLocationQuantity>
    {
        private readonly IContainer container;

        /// <summary>
        /// The name is given as a literal here instead of a typeof expression, so renaming a type
        /// does not change it.
        /// </summary>
        public ImportExportItemLocationQuantityConfiguration(IContainer container) : base(null, null, "ItemLocationQuantity", false)
        {
            this.container = container;
            
            // Id is registered but chained with AsHidden and AsInvisible, unlike the other columns
            // here.
            HasProperty(x => x.Id)
                .AsHidden()
                .AsInvisible();
            HasProperty(x => x.PhysicalQuantity)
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
            HasProperty(x => x.AssignmentRule)
                .IsRequired();
            HasProperty(x => x.LotNumber);
            // IsDeleted is the one column here passed false to AsInvisible, after being marked
            // import-only.
            HasProperty(x => x.IsDeleted)
                .ForImportOnly()
                .AsInvisible(false);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportItemLocationQuantity>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                action.Invoke(scope.Resolve<IImportExportItemLocationQuantityValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportItemLocationQuantity>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                // A new scope per call means that per-scope components used by the storage service
                // are not shared with those used in ValidatorAction.
                action.Invoke(scope.Resolve<IImportExportItemLocationQuantityService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportItemLocationQuantity>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                var context = scope.Resolve<DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action.Invoke(scope.Resolve<IImportExportItemLocationQuantityService>());
            }
        }

        public ILifetimeScopeContext<ImportExportItemLocationQuantity> CreateLifeTimeScopeContext()
        {
            var scope = container.BeginLifetimeScope();

            // Both services go through as-casts, so the context receives null for either one whose
            // resolved type lacks the many-entities interface. The scope is not disposed here.
            return new LifetimeScopeImportExportStockContext<ImportExportItemLocationQuantity>(scope, scope.Resolve<IImportExportItemLocationQuantityValidationService>() as IManyEntitiesValidationService<ImportExportItemLocationQuantity>, scope.Resolve<IImportExportItemLocationQuantityService>() as IManyEntitiesImportService<ImportExportItemLocationQuantity>);
        }
    }
}

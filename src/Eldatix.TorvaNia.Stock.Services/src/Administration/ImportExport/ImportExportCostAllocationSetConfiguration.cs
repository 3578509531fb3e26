/*
 * Describes how cost allocation sets are imported and exported under the entity name
 * "CostAllocationSets". It declares a required ExternalId shown as "CostAllocationSetExternalId",
 * a required Name and an IsDeleted flag. Validation, import-export storage and setup each resolve
 * their service from a new lifetime scope of the shared container. Each one runs the caller's
 * action and then disposes that scope, so nothing resolved may be used after the action returns.
 */
using System;
using System.Data.Entity;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationSetConfiguration : EntityConfiguration<ImportExportCostAllocationSet>, ILifetimeScopeContextProvider<ImportExportCostAllocationSet>
    {
        private readonly IContainer _container;

        public ImportExportCostAllocationSetConfiguration(IContainer container)
            : base(null, null, "CostAllocationSets")
        {
            _container = container;

            // ExternalId is the key users see, under its own display name. No numeric Id column is
            // registered for sets.
            HasProperty(x => x.ExternalId).WithDisplayName("CostAllocationSetExternalId").IsRequired();
            HasProperty(x => x.Name).IsRequired();
            // IsDeleted carries no IsRequired, unlike the two columns above.
            HasProperty(x => x.IsDeleted);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportCostAllocationSet>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<ICostAllocationSetValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportCostAllocationSet>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var service = scope.Resolve<IImportExportCostAllocationSetService>();

                action(service);
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportCostAllocationSet>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var dbScope = scope.Resolve<DbContext>();
                // Disabling lazy loading and proxy creation before resolving the service keeps
                // entities loaded during setup as plain objects with unloaded navigation
                // properties.
                dbScope.Configuration.LazyLoadingEnabled = false;
                dbScope.Configuration.ProxyCreationEnabled = false;

                var service = scope.Resolve<IImportExportCostAllocationSetService>();

                action(service);
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationSet> CreateLifeTimeScopeContext()
        {
            // Left open on purpose: the scope travels inside the returned context and outlives
            // this method.
            var scope = _container.BeginLifetimeScope();
            // If the resolved validator is not an IManyEntitiesValidationService, the 'as' cast
            // passes null to the context.
            ILifetimeScopeContext<ImportExportCostAllocationSet> context =
                new LifetimeScopeImportExportStockContext
                    <ImportExportCostAllocationSet>(scope, scope.Resolve<ICostAllocationSetValidationService>() as IManyEntitiesValidationService<ImportExportCostAllocationSet>,
                        scope.Resolve<IImportExportCostAllocationSetService>());

            return context;
        }
    }
}

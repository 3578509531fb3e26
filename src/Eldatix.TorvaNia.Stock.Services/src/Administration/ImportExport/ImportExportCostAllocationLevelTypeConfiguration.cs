/*
 * Describes how cost allocation level types are imported and exported: an Id column and a required
 * Name column under the entity name "CostAllocationStepType". The base class gets no service or
 * validator instance. Each override opens a fresh Autofac lifetime scope, resolves what it needs
 * there, runs the caller's action and disposes the scope. CreateLifeTimeScopeContext instead
 * leaves its scope open inside the returned context.
 */
using System;
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationLevelTypeConfiguration : EntityConfiguration<ImportExportCostAllocationLevelType>, ILifetimeScopeContextProvider<ImportExportCostAllocationLevelType>
    {
        /// <summary>
        /// Root container that every method opens its own scope from; nothing resolved is kept
        /// between calls.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportCostAllocationLevelTypeConfiguration(IContainer container)
            : base(null, null, "CostAllocationStepType")
        {
            _container = container;

            HasProperty(x => x.Id);
            HasProperty(x => x.Name).IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportCostAllocationLevelType>> action)
        {
            // The validator lives only for the duration of the action, because the scope and all
            // it resolved are disposed when the using block ends.
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<ICostAllocationLevelTypeValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportCostAllocationLevelType>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var service = scope.Resolve<IImportExportCostAllocationLevelTypeService>();

                action(service);
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportCostAllocationLevelType>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var dbScope = scope.Resolve<DbContext>();
                // These flags are set on this scope's DbContext before the service is resolved.
                // Entities read during setup are then plain instances whose navigation properties
                // are not loaded on access.
                dbScope.Configuration.LazyLoadingEnabled = false;
                dbScope.Configuration.ProxyCreationEnabled = false;

                var service = scope.Resolve<IImportExportCostAllocationLevelTypeService>();

                action(service);
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationLevelType> CreateLifeTimeScopeContext()
        {
            // This scope is not disposed here; it passes into the returned context, so whoever
            // holds the context decides when it ends.
            var scope = _container.BeginLifetimeScope();
            ILifetimeScopeContext<ImportExportCostAllocationLevelType> context =
                new LifetimeScopeImportExportStockContext
                    <ImportExportCostAllocationLevelType>(scope, scope.Resolve<ICostAllocationLevelTypeValidationService>() as IManyEntitiesValidationService<ImportExportCostAllocationLevelType>,
                        scope.Resolve<IImportExportCostAllocationLevelTypeService>());

            return context;
        }
    }
}

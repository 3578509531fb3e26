/*
 * Declares the import/export columns of a cost allocation definition and supplies its validation
 * and storage services through Autofac. The base class calls ValidatorAction, ServiceAction or
 * SetupAction with a callback. Each of these methods resolves the matching service in a fresh
 * lifetime scope and disposes that scope when the callback returns. Only SetupAction adjusts the
 * Entity Framework context first. CreateLifeTimeScopeContext packages a still-open scope with both
 * services for batch imports.
 */
using System;

using Autofac;

using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationDefinitionConfiguration : EntityConfiguration<ImportExportCostAllocationDefinition>, ILifetimeScopeContextProvider<ImportExportCostAllocationDefinition>
    {
        private readonly IContainer _container;

        /// <summary>
        /// The entity name passed to the base is typeof(CostAllocationDefinition).Name, which is
        /// "CostAllocationDefinition".
        /// </summary>
        public ImportExportCostAllocationDefinitionConfiguration(IContainer container) : base(null, null, typeof(CostAllocationDefinition).Name, false)
        {
            _container = container;

            // LevelId is ForImportOnly, while LevelTypeName, the level's name, is the required
            // column.
            HasProperty(x => x.LevelId).ForImportOnly();
            HasProperty(x => x.LevelTypeName).IsRequired();

            HasProperty(x => x.Value).IsRequired();
            HasProperty(x => x.IsActive).IsRequired();

            // CostCarrier, IsDeleted and AllowCustomValue are registered without IsRequired,
            // unlike the other columns.
            HasProperty(x => x.CostCarrier);
            HasProperty(x => x.IsDeleted);
            HasProperty(x => x.SetExternalId).IsRequired();
            HasProperty(x => x.AllowCustomValue);
        }

        protected override void ValidatorAction(Action<Domain.Services.Validation.IEntityValidationService<ImportExportCostAllocationDefinition>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportCostAllocationDefinitionValidationService>());
            }
        }

        protected override void ServiceAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportCostAllocationDefinition>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportCostAllocationDefinitionService>());
            }
        }

        protected override void SetupAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportCostAllocationDefinition>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // SetupAction is the only callback that turns off lazy loading and proxy creation
                // on the scope's DbContext, and it does so before resolving the service.
                var context = scope.Resolve<System.Data.Entity.DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportCostAllocationDefinitionService>());
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationDefinition> CreateLifeTimeScopeContext()
        {
            // The scope is not disposed here; its lifetime passes to the returned context together
            // with both services. Each 'as' cast yields null if the resolved service does not
            // implement that interface.
            var scope = _container.BeginLifetimeScope();
            return new LifetimeScopeImportExportStockContext<ImportExportCostAllocationDefinition>(scope, scope.Resolve<IImportExportCostAllocationDefinitionValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportCostAllocationDefinition>,
                scope.Resolve<IImportExportCostAllocationDefinitionService>() as Domain.Services.IManyEntitiesImportService<ImportExportCostAllocationDefinition>);
        }
    }
}

/*
 * Sets up import/export of cost allocation levels under the sheet name "CostAllocationStep" and
 * binds it to the level validation and storage services. Each action method opens its own Autofac
 * scope from the shared container, resolves a service, runs the caller's delegate and then
 * disposes the scope. CreateLifeTimeScopeContext keeps its scope alive inside the returned
 * context. This class does not override IsExcelIdValid, so the base class id check applies here.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Services.ImportExport;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationLevelConfiguration : EntityConfiguration<ImportExportCostAllocationLevel>, ILifetimeScopeContextProvider<ImportExportCostAllocationLevel>
    {
        /// <summary>
        /// This is the container used to begin a fresh child scope for every action and context.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportCostAllocationLevelConfiguration(IContainer container)
            : base(null, null, "CostAllocationStep", false)
        {
            _container = container;

            // Order, MaxLength and MinLength are registered without IsRequired, unlike Type,
            // IsRequired and IsValidated.
            HasProperty(x => x.Order);

            HasProperty(x => x.Type)
                .IsRequired();

            HasProperty(x => x.IsRequired)
                .IsRequired();

            HasProperty(x => x.IsValidated)
                .IsRequired();

            HasProperty(x => x.MaxLength);

            HasProperty(x => x.MinLength);

            HasProperty(x => x.IsDeleted);

            // LevelTypeId is marked import-only, while LevelTypeName is the required column
            // identifying the level type.
            HasProperty(x => x.LevelTypeId)
                .ForImportOnly();

            HasProperty(x => x.LevelTypeName)
               .IsRequired();

            HasProperty(x => x.SetExternalId)
                .IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportCostAllocationLevel>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The validation service is resolved by its concrete class, not by an interface,
                // so the container must be able to supply that class directly.
                var validationService = scope.Resolve<ImportExportCostAllocationLevelValidationService>();

                action.Invoke(validationService);
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportCostAllocationLevel>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var service = scope.Resolve<IImportExportCostAllocationLevelService>();

                action.Invoke(service);
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportCostAllocationLevel>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var dbContext = scope.Resolve<DbContext>();
                // Both EF options are turned off on the scope's DbContext before the service is
                // resolved, so queries made through this context return plain entities.
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                var service = scope.Resolve<IImportExportCostAllocationLevelService>();
                action.Invoke(service);
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationLevel> CreateLifeTimeScopeContext()
        {
            // The scope stays open after this method returns, because the context below owns it
            // together with the services.
            var scope = _container.BeginLifetimeScope();

            var result = new LifetimeScopeImportExportStockContext<ImportExportCostAllocationLevel>(
                scope,
                scope.Resolve<ImportExportCostAllocationLevelValidationService>(),
                scope.Resolve<IImportExportCostAllocationLevelService>());

            return result;
        }
    }
}

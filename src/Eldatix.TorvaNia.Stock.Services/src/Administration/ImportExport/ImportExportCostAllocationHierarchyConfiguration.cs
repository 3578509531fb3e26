/*
 * Maps cost allocation hierarchy rows to import/export columns and connects the generic entity
 * configuration to the services that validate and store them. The constructor registers the
 * columns once. Validator, service and setup actions each open a short-lived Autofac scope from
 * the shared container. Each action resolves one service, runs the caller's delegate on it, and
 * disposes the scope when the delegate returns. CreateLifeTimeScopeContext instead leaves its
 * scope open and passes it, together with both services, to a context that outlives the call.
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
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationHierarchyConfiguration : EntityConfiguration<ImportExportCostAllocationHierarchy>, ILifetimeScopeContextProvider<ImportExportCostAllocationHierarchy>
    {
        /// <summary>
        /// This is the root container from which every method here begins its own child scope. The
        /// class keeps no other state between calls.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportCostAllocationHierarchyConfiguration(IContainer container)
            : base(null, null, nameof(ImportExportCostAllocationHierarchy).Replace("ImportExport", ""), false)
        {
            _container = container;

            HasProperty(x => x.Id)
                .AsHidden()
                .AsInvisible();

            HasProperty(x => x.SetExternalId)
                    .IsRequired();

            HasProperty(x => x.IsDeleted);

            // Only the first hierarchy column is required. Columns 2 through 8 are registered but
            // marked invisible.
            HasProperty(x => x.CAHierarchy)
               .IsRequired();

            HasProperty(x => x.CAHierarchy2)
               .AsInvisible();

            HasProperty(x => x.CAHierarchy3)
               .AsInvisible();

            HasProperty(x => x.CAHierarchy4)
               .AsInvisible();

            HasProperty(x => x.CAHierarchy5)
               .AsInvisible();

            HasProperty(x => x.CAHierarchy6)
               .AsInvisible();

            HasProperty(x => x.CAHierarchy7)
               .AsInvisible();

            HasProperty(x => x.CAHierarchy8)
               .AsInvisible();
        }

        /// <summary>
        /// This check accepts every id and ignores knownKeys entirely, so no row is rejected here
        /// for its id.
        /// </summary>
        protected override bool IsExcelIdValid(string[] knownKeys, string excelId)
        {
            return true;
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportCostAllocationHierarchy>> action)
        {
            // The scope, and anything it created, is disposed as soon as the delegate returns, so
            // the delegate must not keep the service for later use.
            using (var scope = _container.BeginLifetimeScope())
            {
                var validationService = scope.Resolve<IImportExportCostAllocationHierarchyValidationService>();

                action.Invoke(validationService);
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportCostAllocationHierarchy>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var service = scope.Resolve<IImportExportCostAllocationHierarchyService>();

                action.Invoke(service);
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportCostAllocationHierarchy>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var dbContext = scope.Resolve<DbContext>();
                // Lazy loading and proxy creation are switched off on this scope's DbContext
                // before the service is resolved, so the settings are already in place for any
                // query made through that context.
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                var service = scope.Resolve<IImportExportCostAllocationHierarchyService>();
                action.Invoke(service);
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationHierarchy> CreateLifeTimeScopeContext()
        {
            // This scope is not disposed here. It stays open inside the returned context, which
            // holds it alongside the services resolved from it.
            var scope = _container.BeginLifetimeScope();

            var result = new LifetimeScopeImportExportStockContext<ImportExportCostAllocationHierarchy>(
                scope,
                scope.Resolve<IImportExportCostAllocationHierarchyValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportCostAllocationHierarchy>,
                scope.Resolve<IImportExportCostAllocationHierarchyService>() as Domain.Services.IManyEntitiesImportService<ImportExportCostAllocationHierarchy>);

            return result;
        }
    }
}

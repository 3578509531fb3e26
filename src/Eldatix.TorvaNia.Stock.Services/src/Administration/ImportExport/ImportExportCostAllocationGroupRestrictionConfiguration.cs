/*
 * Declares the import/export columns of a cost allocation group restriction, which links a user
 * group to a position in a cost allocation hierarchy, and wires its validation and storage
 * services through Autofac. Unlike the sibling configurations, it hides the Id column and accepts
 * any Excel id. Each callback resolves its service in a new lifetime scope that ends with the
 * callback. SetupAction disables lazy loading and proxy creation on the DbContext first.
 * CreateLifeTimeScopeContext keeps a scope open for batch work.
 */
using System;

using Autofac;

using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationGroupRestrictionConfiguration : EntityConfiguration<ImportExportCostAllocationGroupRestriction>,
        ILifetimeScopeContextProvider<ImportExportCostAllocationGroupRestriction>
    {
        private readonly IContainer _container;

        /// <summary>
        /// The entity name is the literal "CostAllocationGroupRestriction".
        /// </summary>
        public ImportExportCostAllocationGroupRestrictionConfiguration(IContainer container)
            : base(null, null, "CostAllocationGroupRestriction", false)
        {
            _container = container;

            // Id is registered but marked both AsHidden and AsInvisible(true).
            HasProperty(x => x.Id).AsHidden().AsInvisible(true);

            HasProperty(x => x.SetExternalId).IsRequired();
            // GroupId is required and shown under the display name "UserGroupName" instead of its
            // property name.
            HasProperty(x => x.GroupId).IsRequired().WithDisplayName("UserGroupName");
            HasProperty(x => x.IsDeleted);

            // Only the first hierarchy column is required; CAHierarchy2 through CAHierarchy8,
            // seven columns, are registered with AsInvisible(true) and without IsRequired.
            HasProperty(x => x.CAHierarchy).IsRequired();
            HasProperty(x => x.CAHierarchy2).AsInvisible(true);
            HasProperty(x => x.CAHierarchy3).AsInvisible(true);
            HasProperty(x => x.CAHierarchy4).AsInvisible(true);
            HasProperty(x => x.CAHierarchy5).AsInvisible(true);
            HasProperty(x => x.CAHierarchy6).AsInvisible(true);
            HasProperty(x => x.CAHierarchy7).AsInvisible(true);
            HasProperty(x => x.CAHierarchy8).AsInvisible(true);
        }

        /// <summary>
        /// Overrides the base check to accept every Excel id, whatever knownKeys holds; an id
        /// absent from knownKeys, empty or null still returns true.
        /// </summary>
        protected override bool IsExcelIdValid(string[] knownKeys, string excelId)
        {
            return true;
        }

        protected override void ValidatorAction(Action<Domain.Services.Validation.IEntityValidationService<ImportExportCostAllocationGroupRestriction>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportCostAllocationGroupRestrictionValidationService>());
            }
        }

        protected override void ServiceAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportCostAllocationGroupRestriction>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportCostAllocationGroupRestrictionService>());
            }
        }

        protected override void SetupAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportCostAllocationGroupRestriction>> action)
        {
            // The scope and everything resolved in it are disposed as soon as the action returns.
            using (var scope = _container.BeginLifetimeScope())
            {
                // The DbContext is configured before the service is resolved, so a service given
                // this same context in the scope sees the settings.
                var context = scope.Resolve<System.Data.Entity.DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportCostAllocationGroupRestrictionService>());
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationGroupRestriction> CreateLifeTimeScopeContext()
        {
            // This scope is not disposed here; it travels inside the returned context. The
            // validation and import services are cast with 'as', which yields null where a service
            // lacks the many-entities interface.
            var scope = _container.BeginLifetimeScope();
            return new LifetimeScopeImportExportStockContext<ImportExportCostAllocationGroupRestriction>(scope,
                scope.Resolve<IImportExportCostAllocationGroupRestrictionValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportCostAllocationGroupRestriction>,
                scope.Resolve<IImportExportCostAllocationGroupRestrictionService>() as Domain.Services.IManyEntitiesImportService<ImportExportCostAllocationGroupRestriction>);
        }
    }
}

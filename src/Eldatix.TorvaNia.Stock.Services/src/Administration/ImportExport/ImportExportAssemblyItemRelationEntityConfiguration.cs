/*
 * Declares the import/export columns of an assembly item relation and supplies the services that
 * validate and store such rows. The constructor registers the columns once. Each callback the base
 * class invokes opens its own Autofac lifetime scope, resolves a fresh service, runs the action
 * and disposes the scope, so nothing resolved there should be kept after the action returns.
 * CreateLifeTimeScopeContext instead leaves its scope open for batch work.
 */
using System;

using Autofac;

using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportAssemblyItemRelationEntityConfiguration : EntityConfiguration<ImportExportAssemblyItemRelation>, ILifetimeScopeContextProvider<ImportExportAssemblyItemRelation>
    {
        /// <summary>
        /// Root container; each method starts a new child scope from it, and no scope is shared
        /// between calls.
        /// </summary>
        private readonly IContainer _container;

        /// <summary>
        /// typeof(AssemblyItemRelation).Name yields the short name "AssemblyItemRelation", taken
        /// from the domain type rather than from ImportExportAssemblyItemRelation, with no
        /// namespace prefix.
        /// </summary>
        public ImportExportAssemblyItemRelationEntityConfiguration(IContainer container) : base(null, null, typeof(AssemblyItemRelation).Name, false)
        {
            _container = container;

            // Both internal ids are ForImportOnly, while their external id counterparts are
            // required.
            HasProperty(x => x.AssemblyId).ForImportOnly();
            HasProperty(x => x.AssemblyExternalId).IsRequired();
            HasProperty(x => x.AssemblyItemId).ForImportOnly();
            HasProperty(x => x.AssemblyItemExternalId).IsRequired();
            HasProperty(x => x.Quantity).IsRequired();
            HasProperty(x => x.Position).IsRequired();
        }

        protected override void ValidatorAction(Action<Domain.Services.Validation.IEntityValidationService<ImportExportAssemblyItemRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IAssemblyItemRelationValidationService>());
            }
        }

        protected override void ServiceAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportAssemblyItemRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportAssemblyItemRelationService>());
            }
        }

        protected override void SetupAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportAssemblyItemRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var context = scope.Resolve<System.Data.Entity.DbContext>();
                // These settings are applied before the service is resolved, so they reach it only
                // if it receives this same context instance from the scope.
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportAssemblyItemRelationService>());
            }
        }

        public ILifetimeScopeContext<ImportExportAssemblyItemRelation> CreateLifeTimeScopeContext()
        {
            // No using block here: the scope outlives this call and is handed to the returned
            // context. The 'as' casts give null if a resolved service lacks the many-entities
            // interface.
            var scope = _container.BeginLifetimeScope();
            return new LifetimeScopeImportExportStockContext<ImportExportAssemblyItemRelation>(scope, scope.Resolve<IAssemblyItemRelationValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportAssemblyItemRelation>,
                scope.Resolve<IImportExportAssemblyItemRelationService>() as Domain.Services.IManyEntitiesImportService<ImportExportAssemblyItemRelation>);
        }
    }
}

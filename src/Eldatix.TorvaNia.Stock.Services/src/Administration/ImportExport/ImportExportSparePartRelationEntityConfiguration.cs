/*
 * Registers spare-part relations between two items with the import/export pipeline under the
 * simple type name "SparePartRelation". Besides the per-call validator, storage and setup
 * callbacks, each run in its own Autofac lifetime scope disposed after the callback, the class
 * implements ILifetimeScopeContextProvider. Through that interface it creates a scope that
 * outlives the call. In that scope a validator and an import service are resolved together as
 * many-entities services and handed over with the scope to a context object. Setup first disables
 * lazy loading and proxy creation on the scope's DbContext.
 */
using System;
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportSparePartRelationEntityConfiguration
        : EntityConfiguration<ImportExportSparePartRelation>, ILifetimeScopeContextProvider<ImportExportSparePartRelation>
    {
        /// <summary>
        /// Root container for both the short per-call scopes and the long-lived scope created by
        /// CreateLifeTimeScopeContext.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportSparePartRelationEntityConfiguration(IContainer container)
            : base(null, null, typeof(SparePartRelation).Name)
        {
            _container = container;

            // Both ids are registered with ForImportOnly, and their external-id counterparts,
            // quantity and positions are required.
            HasProperty(x => x.ItemId).ForImportOnly();

            HasProperty(x => x.ItemExternalId).IsRequired();

            HasProperty(x => x.SparePartId).ForImportOnly();

            HasProperty(x => x.SparePartExternalId).IsRequired();

            HasProperty(x => x.Quantity).IsRequired();

            HasProperty(x => x.Positions).IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportSparePartRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The resolved service is disposed with the scope once the callback returns.
                action(scope.Resolve<ISparePartRelationValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportSparePartRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportSparePartRelationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportSparePartRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // Flags are set on the scope's DbContext before the service is resolved and used,
                // so the callback's queries run without lazy loading or proxies.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportSparePartRelationService>());
            }
        }

        public ILifetimeScopeContext<ImportExportSparePartRelation> CreateLifeTimeScopeContext()
        {
            // Unlike the overrides, this scope is not disposed here; it is passed to the returned
            // context, which is then responsible for ending it.
            var scope = _container.BeginLifetimeScope();

            // The 'as' casts yield null instead of throwing when the resolved service does not
            // implement the many-entities interface, so the context can receive null for either
            // service.
            var validationService = scope.Resolve<ISparePartRelationValidationService>() as IManyEntitiesValidationService<ImportExportSparePartRelation>;
            var importService = scope.Resolve<IImportExportSparePartRelationService>() as IManyEntitiesImportService<ImportExportSparePartRelation>;

            return new LifetimeScopeImportExportStockContext<ImportExportSparePartRelation>(scope, validationService, importService);
        }
    }
}

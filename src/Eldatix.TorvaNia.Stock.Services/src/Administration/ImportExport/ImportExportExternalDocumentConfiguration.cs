/*
 * Maps external item documents, which point to a file through RemotePath, for import and export
 * under the entity name ExternalItemDocument. It shares the ImportExportDocument type and
 * IImportExportDocumentValidationService with the internal document configuration, but stores
 * through IImportExportExternalDocumentService. Each per-call hook opens and disposes its own
 * lifetime scope. The class can also build a longer-lived context that bundles a scope, a
 * many-entities validator and the storage service.
 */
using System;
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportExternalDocumentConfiguration : EntityConfiguration<ImportExportDocument>, ILifetimeScopeContextProvider<ImportExportDocument>
    {
        private readonly IContainer _container;

        public ImportExportExternalDocumentConfiguration(IContainer container)
            : base(null, null, "ExternalItemDocument")
        {
            _container = container;

            HasProperty(x => x.Name).IsRequired();
            // RemotePath is exchanged under the display name Path.
            HasProperty(x => x.RemotePath).IsRequired().WithDisplayName("Path");
            HasProperty(x => x.ItemExternalId).IsRequired();
            HasProperty(x => x.ItemId).ForImportOnly();
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportDocument>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportExternalDocumentService>());
            }
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportDocument>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportDocumentValidationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportDocument>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var context = scope.Resolve<DbContext>();
                // As in the device setup, the context settings change before the service is
                // resolved from the same scope.
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportExternalDocumentService>());
            }
        }

        public ILifetimeScopeContext<ImportExportDocument> CreateLifeTimeScopeContext()
        {
            // Unlike in the hooks above, this scope is not disposed here; it is passed into the
            // returned context together with the components resolved from it.
            var scope = _container.BeginLifetimeScope();
            // If the validator does not implement IManyEntitiesValidationService, the as cast
            // passes null instead of throwing.
            return new LifetimeScopeImportExportStockContext<ImportExportDocument>(scope, scope.Resolve<IImportExportDocumentValidationService>() as IManyEntitiesValidationService<ImportExportDocument>
                , scope.Resolve<IImportExportExternalDocumentService>());
        }
    }
}

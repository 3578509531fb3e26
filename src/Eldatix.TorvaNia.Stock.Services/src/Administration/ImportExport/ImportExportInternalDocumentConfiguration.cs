/*
 * Maps internal item documents under the entity name InternalItemDocument; their Data column is
 * tied to a Path property through WithStream. It uses the same ImportExportDocument type and
 * validation service as the external document configuration, but stores through
 * IImportExportInternalDocumentService. The per-call hooks run a callback inside a scope that they
 * dispose. CreateLifeTimeScopeContext leaves its scope open for the returned object.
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
    public class ImportExportInternalDocumentConfiguration : EntityConfiguration<ImportExportDocument>, ILifetimeScopeContextProvider<ImportExportDocument>
    {
        private readonly IContainer _container;

        public ImportExportInternalDocumentConfiguration(IContainer container)
            : base(null, null, "InternalItemDocument")
        {
            _container = container;

            HasProperty(x => x.Name).IsRequired();
            HasProperty(x => x.DocumentType).IsRequired();
            // Data is linked to the Path property through WithStream and carries the display name
            // Path, so the column shown as Path holds this property's content.
            HasProperty(x => x.Data).WithStream(x => x.Path).WithDisplayName("Path").IsRequired();
            HasProperty(x => x.ItemExternalId).IsRequired();
            HasProperty(x => x.ItemId).ForImportOnly();

            // ShowOnSfi is optional and carries an AddedFromVersion marker.
            HasProperty(x => x.ShowOnSfi).AddedFromVersion(new Version(1, 43, 0, 2711));
            // Path is registered a second time as its own column, with false passed to AsInvisible
            // and a single-space display name. This keeps it apart from the Data column that is
            // already labelled Path.
            HasProperty(x => x.Path).AsInvisible(false).WithDisplayName(" ");
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportDocument>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportInternalDocumentService>());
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
                // The context settings are changed before the service is resolved from the same
                // scope.
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportInternalDocumentService>());
            }
        }

        public ILifetimeScopeContext<ImportExportDocument> CreateLifeTimeScopeContext()
        {
            var scope = _container.BeginLifetimeScope();
            // The validator argument becomes null, not an exception, when the resolved service
            // lacks IManyEntitiesValidationService.
            return new LifetimeScopeImportExportStockContext<ImportExportDocument>(scope, scope.Resolve<IImportExportDocumentValidationService>() as IManyEntitiesValidationService<ImportExportDocument>
                , scope.Resolve<IImportExportInternalDocumentService>());
        }
    }
}

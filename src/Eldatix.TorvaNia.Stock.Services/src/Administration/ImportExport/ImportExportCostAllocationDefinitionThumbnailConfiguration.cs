/*
 * Declares the import/export columns of a cost allocation definition thumbnail, including a binary
 * Content column, and wires its validation and storage services through Autofac. Each callback
 * method runs the caller's action against a service resolved in a short-lived lifetime scope that
 * is disposed afterwards. SetupAction also disables lazy loading and proxy creation on the scope's
 * DbContext. CreateLifeTimeScopeContext returns a context that keeps its scope open while batch
 * validation and import run.
 */
using System;

using Autofac;

using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationDefinitionThumbnailConfiguration : EntityConfiguration<ImportExportCostAllocationDefinitionThumbnail>,
        ILifetimeScopeContextProvider<ImportExportCostAllocationDefinitionThumbnail>
    {
        private readonly IContainer _container;

        /// <summary>
        /// The entity name is given as the literal "CostAllocationDefinitionThumb" rather than
        /// taken from a type name as the other configurations do.
        /// </summary>
        public ImportExportCostAllocationDefinitionThumbnailConfiguration(IContainer container)
            : base(null, null, "CostAllocationDefinitionThumb", false)
        {
            _container = container;

            // EntityId is ForImportOnly; the thumbnail is identified by LevelTypeName,
            // DefinitionValue and SetExternalId, all of which are required.
            HasProperty(x => x.EntityId).ForImportOnly();
            HasProperty(x => x.LevelTypeName).IsRequired();
            HasProperty(x => x.DefinitionValue).IsRequired();
            // Content is required and is the only column here configured through WithStream,
            // called with a null argument.
            HasProperty(x => x.Content).IsRequired().WithStream(null);
            HasProperty(x => x.SetExternalId).IsRequired();
        }

        protected override void ValidatorAction(Action<Domain.Services.Validation.IEntityValidationService<ImportExportCostAllocationDefinitionThumbnail>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportCostAllocationDefinitionThumbnailValidationService>());
            }
        }

        protected override void ServiceAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportCostAllocationDefinitionThumbnail>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportCostAllocationDefinitionThumbnailService>());
            }
        }

        protected override void SetupAction(Action<Domain.Services.Contracts.IDataTransferStorage<ImportExportCostAllocationDefinitionThumbnail>> action)
        {
            // The using block disposes the scope, and with it the scope's DbContext, once the
            // action returns.
            using (var scope = _container.BeginLifetimeScope())
            {
                // Context settings come first so that the service resolved next in this scope can
                // see them if it shares the context.
                var context = scope.Resolve<System.Data.Entity.DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportCostAllocationDefinitionThumbnailService>());
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationDefinitionThumbnail> CreateLifeTimeScopeContext()
        {
            // Left undisposed on purpose: the returned context holds this scope and both services,
            // so their lifetime ends with that context.
            var scope = _container.BeginLifetimeScope();
            return new LifetimeScopeImportExportStockContext<ImportExportCostAllocationDefinitionThumbnail>(scope, scope.Resolve<IImportExportCostAllocationDefinitionThumbnailValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportCostAllocationDefinitionThumbnail>,
                scope.Resolve<IImportExportCostAllocationDefinitionThumbnailService>() as Domain.Services.IManyEntitiesImportService<ImportExportCostAllocationDefinitionThumbnail>);
        }
    }
}

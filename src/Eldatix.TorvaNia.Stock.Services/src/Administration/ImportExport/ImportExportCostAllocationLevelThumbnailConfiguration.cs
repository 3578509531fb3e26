/*
 * Declares the import/export columns for cost allocation level thumbnails under the sheet name
 * "CostAllocationStepThumb". It supplies the thumbnail validation and storage services to the
 * generic entity configuration. Every action method runs the caller's delegate against a service
 * resolved from a new Autofac scope, and that scope is disposed when the delegate finishes.
 * CreateLifeTimeScopeContext returns a context that keeps its scope open. IsExcelIdValid is not
 * overridden, so ids go through the base class check.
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
    public class ImportExportCostAllocationLevelThumbnailConfiguration : EntityConfiguration<ImportExportCostAllocationLevelThumbnail>, ILifetimeScopeContextProvider<ImportExportCostAllocationLevelThumbnail>
    {
        /// <summary>
        /// Each action method and the context factory begins its own child scope from this
        /// container.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportCostAllocationLevelThumbnailConfiguration(IContainer container)
            : base(null, null, "CostAllocationStepThumb", false)
        {
            _container = container;

            // EntityId is marked for import only. LevelTypeName, Content and SetExternalId are the
            // required columns.
            HasProperty(x => x.EntityId)
                .ForImportOnly();

            HasProperty(x => x.LevelTypeName)
                 .IsRequired();

            HasProperty(x => x.Content)
                .IsRequired()
                .WithStream();

            HasProperty(x => x.SetExternalId)
                .IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportCostAllocationLevelThumbnail>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The validator lives only inside this using block, so the delegate must finish
                // all its work with it before returning.
                var validationService = scope.Resolve<IImportExportCostAllocationLevelThumbnailValidationService>();

                action.Invoke(validationService);
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportCostAllocationLevelThumbnail>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var service = scope.Resolve<IImportExportCostAllocationLevelThumbnailService>();

                action.Invoke(service);
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportCostAllocationLevelThumbnail>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var dbContext = scope.Resolve<DbContext>();
                // Lazy loading and proxy creation are disabled on this scope's DbContext before
                // the storage service is resolved from the same scope.
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                var service = scope.Resolve<IImportExportCostAllocationLevelThumbnailService>();
                action.Invoke(service);
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationLevelThumbnail> CreateLifeTimeScopeContext()
        {
            // Unlike the action methods, this scope is not disposed here. The returned context
            // carries it onward.
            var scope = _container.BeginLifetimeScope();

            var result = new LifetimeScopeImportExportStockContext<ImportExportCostAllocationLevelThumbnail>(
                scope,
                scope.Resolve<IImportExportCostAllocationLevelThumbnailValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportCostAllocationLevelThumbnail>,
                scope.Resolve<IImportExportCostAllocationLevelThumbnailService>() as Domain.Services.IManyEntitiesImportService<ImportExportCostAllocationLevelThumbnail>);

            return result;
        }
    }
}

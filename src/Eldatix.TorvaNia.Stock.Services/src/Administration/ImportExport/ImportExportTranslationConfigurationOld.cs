/*
 * Maps the translation entity for import and export, with an id column shown as ItemId and one
 * column per language property. It does not override IsExcelIdValid, so the base class's own Excel
 * id check applies. Service, validator and setup actions each run inside a short-lived Autofac
 * lifetime scope that is disposed when the action returns. CreateLifeTimeScopeContext passes an
 * open scope to a context object that takes over its disposal.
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

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportTranslationConfigurationOld : EntityConfiguration<ImportExportTranslation>, ILifetimeScopeContextProvider<ImportExportTranslation>
    {
        /// <summary>
        /// Container used to begin a new lifetime scope on each call.
        /// </summary>
        private readonly IContainer _container;
        public ImportExportTranslationConfigurationOld(IContainer container) : base(null, null, "ImportExportTranslation", true)
        {
            _container = container;

            HasProperty(x => x.Id).WithDisplayName("ItemId");
            HasProperty(x => x.enUS);
            HasProperty(x => x.ruRU);
            HasProperty(x => x.csCZ);
            HasProperty(x => x.csCZ);
            HasProperty(x => x.deDE);
            HasProperty(x => x.zhCHS);
            HasProperty(x => x.frFR);
            HasProperty(x => x.itIT);
            HasProperty(x => x.koKR);
            HasProperty(x => x.nnNO);
            HasProperty(x => x.plPL);
            HasProperty(x => x.slSI);
            HasProperty(x => x.esES);
            HasProperty(x => x.svSE);
            HasProperty(x => x.trTR);
            HasProperty(x => x.huHU);
            HasProperty(x => x.fiFI);
            HasProperty(x => x.daDK);
            HasProperty(x => x.ptPT);

        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportTranslation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportTranslationService>());
            }
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportTranslation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The validation service lives only as long as this scope, so any results must be
                // taken out inside the action.
                action(scope.Resolve<IImportExportTranslationValidationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportTranslation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // With lazy loading and proxy creation off, the context returns plain entity
                // objects whose navigation properties are not loaded on access; this holds for the
                // service only if it uses this scope's DbContext.
                var context = scope.Resolve<DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportTranslationService>());
            }
        }
        public ILifetimeScopeContext<ImportExportTranslation> CreateLifeTimeScopeContext()
        {
            // The scope is left open: the returned context disposes it in its Dispose method, so
            // the caller must dispose that context.
            var scope = _container.BeginLifetimeScope();

            // The as casts give null instead of throwing when a resolved service does not
            // implement the many-entities interface, and that null is passed into the context.
            return new LifetimeScopeImportExportStockContext<ImportExportTranslation>(
                scope,
                scope.Resolve<IImportExportTranslationValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportTranslation>,
                scope.Resolve<IImportExportTranslationService>() as Domain.Services.IManyEntitiesImportService<ImportExportTranslation>);
        }

    }
}

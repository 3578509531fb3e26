/*
 * Maps the translation entity for import and export: the constructor registers an id column shown
 * as ItemId and one column per language property, and the overrides supply the services the base
 * class works with. Each ServiceAction, ValidatorAction and SetupAction call opens its own Autofac
 * lifetime scope, resolves one service, runs the given action and disposes the scope when the
 * action returns. CreateLifeTimeScopeContext instead hands an open scope, with services resolved
 * from it, to a context object that owns and later disposes it.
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
    public class ImportExportTranslationConfiguration : EntityConfiguration<ImportExportTranslation>, ILifetimeScopeContextProvider<ImportExportTranslation>
    {
        /// <summary>
        /// Root container from which every per-call lifetime scope below is started.
        /// </summary>
        private readonly IContainer _container;
        public ImportExportTranslationConfiguration(IContainer container) : base(null, null, "ItemTranslation", true)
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

        /// <summary>
        /// Accepts any Excel id, whatever keys are already known, so no row is rejected by this
        /// check.
        /// </summary>
        protected override bool IsExcelIdValid(string[] knownKeys, string excelId)
        {
            return true;
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportTranslation>> action)
        {
            // The resolved service and its scope-owned dependencies are disposed when the action
            // returns, so the action must not keep the service for later use.
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportTranslationService>());
            }
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportTranslation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportTranslationValidationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportTranslation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The settings change the DbContext of this same scope before the service is
                // resolved, so they reach the service only if it gets this scope's DbContext
                // instance.
                var context = scope.Resolve<DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportTranslationService>());
            }
        }

        public ILifetimeScopeContext<ImportExportTranslation> CreateLifeTimeScopeContext()
        {
            // The scope is not disposed here; the returned context owns it, so the caller must
            // dispose that context to release the scope.
            var scope = _container.BeginLifetimeScope();

            return new LifetimeScopeImportExportStockContext<ImportExportTranslation>(
                scope,
                scope.Resolve<IImportExportTranslationValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportTranslation>,
                scope.Resolve<IImportExportTranslationService>() as Domain.Services.IManyEntitiesImportService<ImportExportTranslation>);
        }
    }
}

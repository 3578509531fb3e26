/*
 * Configures import/export of cost allocation item restrictions, meaning rows that tie an item to
 * a cost allocation hierarchy path. It also routes validation and storage to the matching
 * services. Columns are declared once in the constructor, under the sheet name
 * "CostAllocationItemRestriction". Validation, storage and setup each run inside their own
 * disposable Autofac scope taken from the shared container, so no service instance survives
 * between calls. The only exception is CreateLifeTimeScopeContext, whose scope remains open inside
 * the context it returns.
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
    public class ImportExportCostAllocationItemRestrictionConfiguration : EntityConfiguration<ImportExportCostAllocationItemRestriction>, ILifetimeScopeContextProvider<ImportExportCostAllocationItemRestriction>
    {
        /// <summary>
        /// All child scopes in this class are started from this container. Nothing else is shared
        /// between method calls.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportCostAllocationItemRestrictionConfiguration(IContainer container)
            : base(null, null, nameof(ImportExportCostAllocationItemRestriction).Replace("ImportExport", ""), false)
        {
            _container = container;

            HasProperty(x => x.Id)
                .AsHidden()
                .AsInvisible();

            HasProperty(x => x.SetExternalId)
                .IsRequired();

            // A row needs an external id, an item id and the first hierarchy column. Hierarchy
            // columns 2 to 8 below are present but invisible.
            HasProperty(x => x.ItemId)
                .IsRequired();

            HasProperty(x => x.IsDeleted);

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
        /// This check always returns true, so any excelId passes whatever keys are already known.
        /// </summary>
        protected override bool IsExcelIdValid(string[] knownKeys, string excelId)
        {
            return true;
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportCostAllocationItemRestriction>> action)
        {
            // Resolving inside a using block ties the validation service's lifetime to this one
            // delegate call.
            using (var scope = _container.BeginLifetimeScope())
            {
                var validationService = scope.Resolve<IImportExportCostAllocationItemRestrictionValidationService>();

                action.Invoke(validationService);
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportCostAllocationItemRestriction>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var service = scope.Resolve<IImportExportCostAllocationItemRestrictionService>();

                action.Invoke(service);
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportCostAllocationItemRestriction>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var dbContext = scope.Resolve<DbContext>();
                // The DbContext resolved here comes from the same scope as the service resolved
                // next. Proxies and lazy loading are disabled on it before that service is
                // created.
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                var service = scope.Resolve<IImportExportCostAllocationItemRestrictionService>();
                action.Invoke(service);
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationItemRestriction> CreateLifeTimeScopeContext()
        {
            // This scope is not wrapped in using. Its disposal is left to whoever ends up holding
            // the returned context.
            var scope = _container.BeginLifetimeScope();

            var result = new LifetimeScopeImportExportStockContext<ImportExportCostAllocationItemRestriction>(
                scope,
                scope.Resolve<IImportExportCostAllocationItemRestrictionValidationService>() as Domain.Services.Validation.IManyEntitiesValidationService<ImportExportCostAllocationItemRestriction>,
                scope.Resolve<IImportExportCostAllocationItemRestrictionService>() as Domain.Services.IManyEntitiesImportService<ImportExportCostAllocationItemRestriction>);

            return result;
        }
    }
}

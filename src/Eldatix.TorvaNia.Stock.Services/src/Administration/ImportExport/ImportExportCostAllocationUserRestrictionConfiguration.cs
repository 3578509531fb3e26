/*
 * Describes how user restrictions on cost allocation are imported and exported under the entity
 * name "CostAllocationUserRestriction". A restriction ties a user, shown as
 * "ImportExportUserName", to a set by its external id. It also holds one required CAHierarchy
 * value plus seven further invisible hierarchy columns. Excel id checking is switched off by
 * accepting every id. The service calls follow a pattern: open a new lifetime scope from the
 * shared container, resolve the validation or import service, run the action, then dispose the
 * scope. The context factory keeps its scope alive inside the context and casts both services to
 * their many-entities interfaces.
 */
using System;
using System.Data.Entity;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCostAllocationUserRestrictionConfiguration : EntityConfiguration<ImportExportCostAllocationUserRestriction>, ILifetimeScopeContextProvider<ImportExportCostAllocationUserRestriction>
    {
        private readonly IContainer _container;

        public ImportExportCostAllocationUserRestrictionConfiguration(IContainer container)
            : base(null, null, "CostAllocationUserRestriction")
        {
            _container = container;

            // Id is both hidden and invisible, so rows are matched through SetExternalId and
            // UserId rather than a visible id.
            HasProperty(x => x.Id).AsHidden().AsInvisible();
            HasProperty(x => x.SetExternalId).IsRequired();
            HasProperty(x => x.UserId).IsRequired().WithDisplayName("ImportExportUserName");
            HasProperty(x => x.IsDeleted);
            // Only the first hierarchy level is required. Levels 2 to 8 are registered but
            // invisible and carry no IsRequired.
            HasProperty(x => x.CAHierarchy).IsRequired();
            HasProperty(x => x.CAHierarchy2).AsInvisible();
            HasProperty(x => x.CAHierarchy3).AsInvisible();
            HasProperty(x => x.CAHierarchy4).AsInvisible();
            HasProperty(x => x.CAHierarchy5).AsInvisible();
            HasProperty(x => x.CAHierarchy6).AsInvisible();
            HasProperty(x => x.CAHierarchy7).AsInvisible();
            HasProperty(x => x.CAHierarchy8).AsInvisible();
        }

        /// <summary>
        /// Returns true whatever knownKeys and excelId hold, so any Excel id passes this check,
        /// including empty or duplicate ones.
        /// </summary>
        protected override bool IsExcelIdValid(string[] knownKeys, string excelId)
        {
            return true;
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportCostAllocationUserRestriction>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The validation service is resolved from the ImportExport validation contracts
                // namespace and is disposed with the scope after the action.
                action(scope.Resolve<IImportExportCostAllocationUserRestrictionValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportCostAllocationUserRestriction>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var service = scope.Resolve<IImportExportCostAllocationUserRestrictionService>();

                action(service);
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportCostAllocationUserRestriction>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var dbScope = scope.Resolve<DbContext>();
                // Set before the service is resolved, so entities read in setup come back as plain
                // instances without lazy-loaded navigation properties.
                dbScope.Configuration.LazyLoadingEnabled = false;
                dbScope.Configuration.ProxyCreationEnabled = false;

                var service = scope.Resolve<IImportExportCostAllocationUserRestrictionService>();

                action(service);
            }
        }

        public ILifetimeScopeContext<ImportExportCostAllocationUserRestriction> CreateLifeTimeScopeContext()
        {
            // Not disposed here; ownership of the scope passes to the returned context.
            var scope = _container.BeginLifetimeScope();
            // Both resolved services go through 'as' casts. A service that lacks
            // IManyEntitiesValidationService or IManyEntitiesImportService reaches the context as
            // null.
            ILifetimeScopeContext<ImportExportCostAllocationUserRestriction> context =
                new LifetimeScopeImportExportStockContext
                    <ImportExportCostAllocationUserRestriction>(scope, scope.Resolve<IImportExportCostAllocationUserRestrictionValidationService>() as IManyEntitiesValidationService<ImportExportCostAllocationUserRestriction>,
                        scope.Resolve<IImportExportCostAllocationUserRestrictionService>() as IManyEntitiesImportService<ImportExportCostAllocationUserRestriction>);

            return context;
        }
    }
}

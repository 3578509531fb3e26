using System;
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using File = System.IO.File;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    /// <summary>
    /// Column setup for items, with custom fields handled by the base class. It also supplies a
    /// lifetime scope context for importing many items at once.
    /// </summary>
    public class ImportExportItemConfiguration : ImportExportCustomFieldsEntityConfiguration<ImportExportItem>, ILifetimeScopeContextProvider<ImportExportItem>
    {
        private readonly IContainer _container;
        /// <summary>
        /// Both lazies defer their lookup until a currency is first needed.
        /// </summary>
        private readonly Lazy<string> _systemCurrencyLazy;

        private string SystemCurrency
        {
            get { return _systemCurrencyLazy.Value; }
        }

        private readonly Lazy<IMasterDataIdsStore> _masterDataIdsStoreLazy;

        private IMasterDataIdsStore MasterDataIdsStore
        {
            get { return _masterDataIdsStoreLazy.Value; }
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportItem>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IItemValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportItem>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportItemService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportItem>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var context = scope.Resolve<DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportItemService>());
            }
        }

        /// <summary>
        /// The entity must be an Item, or the cast throws. An item without a vendor id has no
        /// currency. Otherwise the vendor's currency is looked up by VendorName, or by
        /// ServiceVendorName when metadata is "service". An empty result falls back to the system
        /// currency.
        /// </summary>
        protected override string GetEntityCurrency(ImportExportItem entity, string metadata = null)
        {
            if (string.IsNullOrEmpty(((Item)entity).VendorItem?.VendorId))
                return null;

            var vendorCurrency = MasterDataIdsStore.GetVendorCurrency(metadata == "service" ? entity.ServiceVendorName : entity.VendorName);
            return string.IsNullOrEmpty(vendorCurrency) ? SystemCurrency : vendorCurrency;
        }

        public ILifetimeScopeContext<ImportExportItem> CreateLifeTimeScopeContext()
        {
            var scope = _container.BeginLifetimeScope();
            // Both services are cast with "as", so a service lacking the many-entity interface
            // reaches the context as null. The scope is owned by the returned context.
            return new LifetimeScopeImportExportStockContext<ImportExportItem>(
                scope,
                scope.Resolve<IItemValidationService>() as IManyEntitiesValidationService<ImportExportItem>,
                scope.Resolve<IImportExportItemService>() as IManyEntitiesImportService<ImportExportItem>);
        }
    }
}

/*
 * Registers the item columns with the base configuration, passing CustomFieldEntity.Item and the
 * container so the base can add custom-field columns. The validator, service and setup actions
 * each open a fresh child scope of the container, resolve one service, run the callback and
 * dispose the scope. Setup also switches off lazy loading and proxy creation on that scope's
 * DbContext before it resolves the service. Currency lookup reads vendor currencies from a
 * master-data store that is filled on first use and falls back to the system currency.
 * CreateLifeTimeScopeContext hands an undisposed scope to the context it returns.
 */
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
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using File = System.IO.File;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    /// <summary>
    /// Column setup for items, with custom fields handled by the base class. It also supplies a
    /// lifetime scope context for importing many items at once.
    /// </summary>
    public class ImportExportItemConfiguration : ImportExportCustomFieldsEntityConfiguration<ImportExportItem>, ILifetimeScopeContextProvider<ImportExportItem>
    {
        /// <summary>
        /// Root container: each action opens a child scope from it, while the two lazies below
        /// resolve straight from it and not from a per-action scope.
        /// </summary>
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

        /// <summary>
        /// The base gets the custom-field entity kind, the container and the Item type's name,
        /// which serves as this configuration's name.
        /// </summary>
        public ImportExportItemConfiguration(IContainer container)
            : base(CustomFieldEntity.Item, container, null, null, typeof(Item).Name)
        {
            _container = container;
            // The setting is read once, on the first SystemCurrency access, and then cached for
            // this instance, so a later change to the setting is not seen by the same
            // configuration.
            _systemCurrencyLazy = new Lazy<string>(() => _container.Resolve<ISettingValueService>().GetSystemCurrency());
            // With Lazy's default thread-safe mode this factory runs once, and FillIfRequired
            // completes before the store is handed out, so GetVendorCurrency always reads a filled
            // store.
            _masterDataIdsStoreLazy = new Lazy<IMasterDataIdsStore>(() =>
            {
                var store = _container.Resolve<IMasterDataIdsStore>();
                store.FillIfRequired();
                return store;
            });

            // Name and Type are the only columns marked as required here. Every other fixed item
            // column is optional.
            HasProperty(x => x.Name).IsRequired();
            HasProperty(x => x.Type).IsRequired();
            HasProperty(x => x.ExternalId);
            HasProperty(x => x.Description);
            HasProperty(x => x.Status);
            HasProperty(x => x.Classification);
            HasProperty(x => x.CatalogId);
            HasProperty(x => x.PackageQuantity);
            HasProperty(x => x.CriticalLevel);
            HasProperty(x => x.IsSerialized);
            HasProperty(x => x.HasLotNumbersTracking);
            HasProperty(x => x.IsAssembly);
            HasProperty(x => x.GLAccount);
            HasProperty(x => x.StandardCost);
            HasProperty(x => x.AlternativeItemExternalId);
            HasProperty(x => x.ManufacturerName);
            HasProperty(x => x.VendorName);
            HasProperty(x => x.ServiceVendorName);
            HasProperty(x => x.ServiceType);

            // The category path: the first level is shown, levels 2 to 20 are registered but
            // invisible.
            HasProperty(x => x.CategoryTreeItem);
            HasProperty(x => x.CategoryTreeItem2).AsInvisible();
            HasProperty(x => x.CategoryTreeItem3).AsInvisible();
            HasProperty(x => x.CategoryTreeItem4).AsInvisible();
            HasProperty(x => x.CategoryTreeItem5).AsInvisible();
            HasProperty(x => x.CategoryTreeItem6).AsInvisible();
            HasProperty(x => x.CategoryTreeItem7).AsInvisible();
            HasProperty(x => x.CategoryTreeItem8).AsInvisible();
            HasProperty(x => x.CategoryTreeItem9).AsInvisible();
            HasProperty(x => x.CategoryTreeItem10).AsInvisible();
            HasProperty(x => x.CategoryTreeItem11).AsInvisible();
            HasProperty(x => x.CategoryTreeItem12).AsInvisible();
            HasProperty(x => x.CategoryTreeItem13).AsInvisible();
            HasProperty(x => x.CategoryTreeItem14).AsInvisible();
            HasProperty(x => x.CategoryTreeItem15).AsInvisible();
            HasProperty(x => x.CategoryTreeItem16).AsInvisible();
            HasProperty(x => x.CategoryTreeItem17).AsInvisible();
            HasProperty(x => x.CategoryTreeItem18).AsInvisible();
            HasProperty(x => x.CategoryTreeItem19).AsInvisible();
            HasProperty(x => x.CategoryTreeItem20).AsInvisible();

            // Registered after all fixed columns. The custom-field columns for
            // CustomFieldEntity.Item all come from this one property.
            HasCustomFieldsProperty(x => x.CustomFields);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportItem>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // IItemValidationService is the same service that CreateLifeTimeScopeContext casts
                // to the many-entity interface.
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
                // ServiceAction does not change these settings, so only the setup callback gets a
                // service on a context without lazy loading or proxies.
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
            // The cast to Item happens before any check. If VendorItem is null, "?." yields null,
            // IsNullOrEmpty is true, and the item gets no currency.
            if (string.IsNullOrEmpty(((Item)entity).VendorItem?.VendorId))
                return null;

            // Example: metadata "service" looks up ServiceVendorName. Null (the default) or any
            // other value, including "Service", looks up VendorName, because the comparison is
            // ordinal and case-sensitive.
            var vendorCurrency = MasterDataIdsStore.GetVendorCurrency(metadata == "service" ? entity.ServiceVendorName : entity.VendorName);
            // A null or empty vendor currency both fall back. SystemCurrency is read only on this
            // path, so the setting is never resolved for items whose vendor has a currency.
            return string.IsNullOrEmpty(vendorCurrency) ? SystemCurrency : vendorCurrency;
        }

        public ILifetimeScopeContext<ImportExportItem> CreateLifeTimeScopeContext()
        {
            // Unlike the scopes in the actions above, this one is not in a using block. It stays
            // alive until the returned context is disposed.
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

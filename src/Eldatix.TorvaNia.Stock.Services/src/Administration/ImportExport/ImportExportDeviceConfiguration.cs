/*
 * Describes how device records and their nested DeviceSettings are laid out for import and export,
 * and supplies the validator and storage service that work on them. The constructor registers each
 * column through HasProperty and chained markers such as IsRequired, ForImportOnly,
 * WithDisplayName and AddedFromVersion. Each overridden hook opens a fresh Autofac lifetime scope
 * from the shared container, resolves one component, passes it to the caller's callback and
 * disposes the scope when the callback returns.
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
    public class ImportExportDeviceConfiguration : EntityConfiguration<ImportExportDevice>
    {
        private IContainer _container;

        /// <summary>
        /// The base receives the name of the Device type, not ImportExportDevice, as the entity
        /// name.
        /// </summary>
        public ImportExportDeviceConfiguration(IContainer container)
            : base(null, null, typeof(Device).Name)
        {
            _container = container;

            HasProperty(x => x.StockId).ForImportOnly();
            HasProperty(x => x.StockName).IsRequired();
            HasProperty(x => x.Name).IsRequired();
            HasProperty(x => x.Description);
            HasProperty(x => x.PhysicalLocation);
            HasProperty(x => x.DeviceAdministrator);
            HasProperty(x => x.ContactPerson);
            HasProperty(x => x.IsCloud).IsRequired();

            // This column is exchanged under the name CostAllocationSetField instead of its
            // property name.
            HasProperty(x => x.CostAllocationSetExternalId).WithDisplayName("CostAllocationSetField");

            // Settings columns reach into the nested DeviceSettings object through the expression
            // path.
            HasProperty(x => x.DeviceSettings.ShouldAutoUpdate);
            HasProperty(x => x.DeviceSettings.AutoUpdateAtHours);
            HasProperty(x => x.DeviceSettings.AutoUpdateAtMinutes);
            HasProperty(x => x.DeviceSettings.AuthenticationType);
            HasProperty(x => x.DeviceSettings.ShouldAutoLogout);
            HasProperty(x => x.DeviceSettings.TimeForLogout);
            HasProperty(x => x.DeviceSettings.Language);
            HasProperty(x => x.DeviceSettings.PickingFlow).IsRequired();
            HasProperty(x => x.DeviceSettings.AreLoanItemsShown);
            HasProperty(x => x.DeviceSettings.ArePricesShown);
            HasProperty(x => x.DeviceSettings.IsNewsFeedShown);
            HasProperty(x => x.DeviceSettings.IsQuantityChangeAllowed);
            HasProperty(x => x.DeviceSettings.DefaultPickQuantity).IsRequired();
            HasProperty(x => x.DeviceSettings.PickQuantityType).IsRequired();
            // From here on, each setting carries an AddedFromVersion marker with its own four-part
            // Version.
            HasProperty(x => x.DeviceSettings.RestockSortType).IsRequired().AddedFromVersion(new Version(1, 41, 0, 5805));
            HasProperty(x => x.DeviceSettings.ShowOccupiedLocationsDuringAssign).AddedFromVersion(new Version(1, 43, 0, 1908));
            HasProperty(x => x.DeviceSettings.DefaultItemView).IsRequired().AddedFromVersion(new Version(1, 43, 0, 4512));
            HasProperty(x => x.DeviceSettings.ShowPriceAs).IsRequired().AddedFromVersion(new Version(1, 44, 0, 313));
            HasProperty(x => x.DeviceSettings.ShouldShowCategoryFilter).IsRequired().AddedFromVersion(new Version(1, 48, 0, 1409));
        }  

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportDevice>> action)
        {
            // Disposing the scope when the callback returns ends the resolved validator's scope,
            // so the action should not keep it after the call.
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportDeviceValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportDevice>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportDeviceService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportDevice>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var context = scope.Resolve<DbContext>();
                // Lazy loading and proxy creation are switched off before the service is resolved
                // and run, so a service using this scope's DbContext loads plain entities whose
                // navigation properties are not filled on demand.
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportDeviceService>());
            }
        }
    }
}

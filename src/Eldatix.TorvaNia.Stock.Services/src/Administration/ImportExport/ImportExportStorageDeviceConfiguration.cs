/*
 * Configures import and export of storage devices with no long-lived scope context. The
 * constructor lists the exported members, including the From/To ranges of three dimensions and of
 * the tray dimensions, plus the default stock location size. It marks the names, status and device
 * type as required. ValidatorAction, ServiceAction and SetupAction each open their own Autofac
 * lifetime scope, resolve one service, call the callback with it and dispose the scope.
 * SetupAction first disables lazy loading and proxy creation on the scope's DbContext.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    using System;
    using System.Data.Entity;
    using Autofac;
    using Eldatix.TorvaNia.Domain.Services.Contracts;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.ImportExport.Contracts;
    using Eldatix.TorvaNia.Stock.Administration.ImportExport;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
    using Eldatix.TorvaNia.Stock.Contracts.Validation;

    public class ImportExportStorageDeviceConfiguration : EntityConfiguration<ImportExportStorageDevice>
    {
        private readonly IContainer _container;

        public ImportExportStorageDeviceConfiguration(IContainer container)
            : base(null, null, typeof(StorageDevice).Name, false)
        {
            this._container = container;

            this.HasProperty(x => x.DefaultStockLocationDimension.X);
            this.HasProperty(x => x.DefaultStockLocationDimension.Y);
            this.HasProperty(x => x.DefaultStockLocationDimension.Z);
            this.HasProperty(x => x.DeviceId).ForImportOnly();
            this.HasProperty(x => x.DeviceName).IsRequired();
            this.HasProperty(x => x.Name).IsRequired();
            this.HasProperty(x => x.Status).IsRequired();
            this.HasProperty(x => x.DeviceType).IsRequired();
            this.HasProperty(x => x.Manufacturer);
            this.HasProperty(x => x.CommunicationPort);
            this.HasProperty(x => x.IPAddress);
            this.HasProperty(x => x.BoxNumber);
            this.HasProperty(x => x.CabinetType);
            this.HasProperty(x => x.SerialNumber);
            this.HasProperty(x => x.OpeningAddress);
            this.HasProperty(x => x.NumberOfTrays);
            this.HasProperty(x => x.TrayGridSize);
            // None of the From/To bounds is marked required here, although the nested range
            // members themselves are registered as required further down.
            this.HasProperty(x => x.FirstDimension.From);
            this.HasProperty(x => x.FirstDimension.To);
            this.HasProperty(x => x.SecondDimension.From);
            this.HasProperty(x => x.SecondDimension.To);
            this.HasProperty(x => x.ThirdDimension.From);
            this.HasProperty(x => x.ThirdDimension.To);
            this.HasProperty(x => x.TrayDimensions.From);
            this.HasProperty(x => x.TrayDimensions.To);
            // Every nested member registered here also has its components listed above, and these
            // registrations follow all the member paths.
            this.HasRequiredNestedProperty(x => x.FirstDimension);
            this.HasRequiredNestedProperty(x => x.SecondDimension);
            this.HasRequiredNestedProperty(x => x.ThirdDimension);
            this.HasRequiredNestedProperty(x => x.DefaultStockLocationDimension);
            this.HasRequiredNestedProperty(x => x.TrayDimensions);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportStorageDevice>> action)
        {
            using (var scope = this._container.BeginLifetimeScope())
            {
                // The validator comes from the general Stock.Contracts.Validation namespace rather
                // than from the import/export validation namespace that the module and stock
                // location configurations use.
                action(scope.Resolve<IStorageDeviceValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportStorageDevice>> action)
        {
            // The service is valid only inside the callback; the using block disposes the scope
            // and its components as soon as the action returns or throws.
            using (var scope = this._container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportStorageDeviceService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportStorageDevice>> action)
        {
            using (var scope = this._container.BeginLifetimeScope())
            {
                // The settings are applied to this scope's DbContext before the storage service is
                // resolved from the same scope, so they are already set when the callback starts.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportStorageDeviceService>());
            }
        }
    }
}

/*
 * Describes how item-to-device assignment rows are imported and exported: the constructor lists
 * the columns of ImportExportItemDeviceAssignment and flags some as required or import-only. The
 * overridden hooks give the base class a validation service and a storage service. Each is
 * resolved inside a fresh Autofac lifetime scope, and that scope is disposed once the caller's
 * callback returns. CreateLifeTimeScopeContext instead leaves its scope open and hands it on with
 * both services.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using System;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    using Eldatix.TorvaNia.Stock.Administration.ImportExport;

    public class ImportExportItemDeviceAssignmentConfiguration : EntityConfiguration<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>, ILifetimeScopeContextProvider<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>
    {
        private readonly IContainer container;

        /// <summary>
        /// The base receives the simple name of the domain type, "ItemDeviceAssignment", rather
        /// than the name of the import/export type configured here.
        /// </summary>
        public ImportExportItemDeviceAssignmentConfiguration(IContainer container) : base(null, null, typeof(ItemDeviceAssignment).Name, false)
        {
            this.container = container;

            HasProperty(x => x.MinQuantity);
            HasProperty(x => x.MaxQuantity)
                .IsRequired();
            HasProperty(x => x.OrderPoint)
                .IsRequired();
            HasProperty(x => x.IsConsignment);
            HasProperty(x => x.ServiceAddonInformation);
            HasProperty(x => x.ItemId)
                .ForImportOnly();
            HasProperty(x => x.ItemExternalId)
                .IsRequired();
            HasProperty(x => x.DeviceId)
                .ForImportOnly();
            HasProperty(x => x.DeviceName)
                .IsRequired();
            HasProperty(x => x.OrderDirectlyToSatellite);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>> action)
        {
            // Disposing the scope after the callback also disposes the disposable components it
            // resolved, so the callback must not keep the validation service.
            using (var scope = container.BeginLifetimeScope())
            {
                action.Invoke(scope.Resolve<IItemDeviceAssignmentValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                action.Invoke(scope.Resolve<IImportExportItemDeviceAssignmentService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>> action)
        {
            using (var scope = container.BeginLifetimeScope())
            {
                // Lazy loading and proxy creation are turned off before the storage service is
                // resolved, so a service given this scope's DbContext already sees those settings.
                // ServiceAction leaves them unchanged.
                var context = scope.Resolve<DbContext>();
                context.Configuration.LazyLoadingEnabled = false;
                context.Configuration.ProxyCreationEnabled = false;

                action.Invoke(scope.Resolve<IImportExportItemDeviceAssignmentService>());
            }
        }

        public ILifetimeScopeContext<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment> CreateLifeTimeScopeContext()
        {
            // The scope is not disposed here; it travels with the returned context, and whoever
            // holds that context is left to end it.
            var scope = container.BeginLifetimeScope();

            // If the resolved validation service does not implement
            // IManyEntitiesValidationService, the as-cast passes null instead of throwing.
            return new LifetimeScopeImportExportStockContext<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>(scope, scope.Resolve<IItemDeviceAssignmentValidationService>() as IManyEntitiesValidationService<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>, scope.Resolve<IImportExportItemDeviceAssignmentService>());
        }
    }
}

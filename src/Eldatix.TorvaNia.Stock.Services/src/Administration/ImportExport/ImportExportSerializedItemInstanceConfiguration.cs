/*
 * Registers serialized item instances with the import/export pipeline, including their custom
 * fields through the custom-fields base configuration. The base receives the container, the
 * SerializedItemInstance custom-field entity and the simple type name "SerializedItemInstance".
 * The constructor declares the columns, including location names down to module level and a
 * custom-fields column. Validator, storage and setup callbacks each get a service resolved from a
 * per-call Autofac lifetime scope, which is disposed when the callback returns. Setup also turns
 * off lazy loading and proxy creation on the scope's DbContext first.
 */
using System;
using Autofac;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportSerializedItemInstanceConfiguration
        : ImportExportCustomFieldsEntityConfiguration<ImportExportSerializedItemInstance>
    {
        /// <summary>
        /// The container is also passed to the base constructor; this copy serves the three
        /// overrides below.
        /// </summary>
        private readonly IContainer _container;

        /// <summary>
        /// typeof(...).Name yields the simple type name without namespace, so the base receives
        /// "SerializedItemInstance".
        /// </summary>
        public ImportExportSerializedItemInstanceConfiguration(IContainer container)
            : base(CustomFieldEntity.SerializedItemInstance, container, null, null, typeof(SerializedItemInstance).Name)
        {
            _container = container;

            // Used for import
            HasProperty(x => x.ItemId).ForImportOnly();

            // ItemExternalId, SerialNumber and InstanceStatus are the only properties marked
            // required; the rest, apart from the two import-only ids, have no modifier.
            HasProperty(x => x.ItemExternalId).IsRequired();

            HasProperty(x => x.IsDeleted);

            HasProperty(x => x.StockLocationId).ForImportOnly();

            HasProperty(x => x.DeviceName);

            HasProperty(x => x.StorageDeviceName);

            HasProperty(x => x.StorageModuleName);

            HasProperty(x => x.StockLocationName);

            HasProperty(x => x.SerialNumber).IsRequired();

            HasProperty(x => x.InstanceStatus).IsRequired();

            HasProperty(x => x.TargetServiceDate);

            HasProperty(x => x.LotNumber);

            // Custom fields are registered through the base-class helper rather than HasProperty.
            HasCustomFieldsProperty(x => x.CustomFields);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportSerializedItemInstance>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The validator is owned by the scope and released when the using block ends.
                action(scope.Resolve<IImportExportSerializedItemInstanceValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportSerializedItemInstance>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportSerializedItemInstanceService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportSerializedItemInstance>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The DbContext is taken from the same scope as the service below, and its flags
                // are set before the callback queries anything; EF then returns plain entities and
                // leaves navigation properties unloaded unless they are loaded explicitly.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportSerializedItemInstanceService>());
            }
        }
    }
}

/*
 * Registers stock records with the import/export pipeline, including custom fields through the
 * custom-fields base configuration with the Stock custom-field entity. The constructor declares
 * address, type, central-stock and cost-allocation columns. Validator, storage and setup callbacks
 * each get a service resolved from an Autofac lifetime scope created per call and disposed when
 * the callback returns. The setup path also switches off lazy loading and proxy creation on that
 * scope's DbContext before the callback runs.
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
    public class ImportExportStockConfiguration : ImportExportCustomFieldsEntityConfiguration<ImportExportStock>
    {
        private readonly IContainer _container;

        /// <summary>
        /// The type is written fully qualified because inside this namespace a bare Stock would
        /// bind to the Eldatix.TorvaNia.Stock namespace; .Name yields "Stock".
        /// </summary>
        public ImportExportStockConfiguration(IContainer container)
            : base(CustomFieldEntity.Stock, container, null, null, typeof(Eldatix.TorvaNia.Stock.Stock).Name)
        {
            _container = container;

            // Type and Name are the only required columns; CentralId is registered with
            // ForImportOnly, and the remaining columns carry no modifier.
            HasProperty(x => x.Type).IsRequired();

            HasProperty(x => x.CentralId).ForImportOnly();

            HasProperty(x => x.CentralStockName);

            HasProperty(x => x.Street);

            HasProperty(x => x.StreetNumber);

            HasProperty(x => x.PostalCode);

            HasProperty(x => x.City);

            HasProperty(x => x.CountryCode);

            HasProperty(x => x.RegionCode);

            HasProperty(x => x.Description);

            HasProperty(x => x.Name).IsRequired();

            // The column is given the display name "CostAllocationSetField" instead of its
            // property name.
            HasProperty(x => x.CostAllocationSetExternalId).WithDisplayName("CostAllocationSetField");

            HasCustomFieldsProperty(x => x.CustomFields);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportStock>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The validator exists only while the callback runs; the scope is disposed right
                // after.
                action(scope.Resolve<IImportExportStockValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportStock>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportStockService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportStock>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The scope's DbContext is reconfigured before the service is resolved, so
                // entities read in the callback come back as plain objects and navigation
                // properties are not loaded on access.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportStockService>());
            }
        }
    }
}

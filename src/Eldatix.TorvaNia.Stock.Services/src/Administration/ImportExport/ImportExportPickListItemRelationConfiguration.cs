/*
 * Registers the pick-list-to-item relation with the import/export pipeline under the name
 * "PickListItems". The constructor records which columns the relation carries. The three overrides
 * each hand the base class one service, a validator or a storage service, resolved from a fresh
 * Autofac lifetime scope that is disposed once the callback returns. The setup path matches the
 * plain service path except that it first turns off lazy loading and proxy creation on that
 * scope's DbContext.
 */
using System;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportPickListItemRelationConfiguration : EntityConfiguration<ImportExportPickListItemRelation>
    {
        /// <summary>
        /// Root container; every override opens its own child scope from it, so no resolved service
        /// is shared between calls.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportPickListItemRelationConfiguration(IContainer container) : base(null, null, "PickListItems")
        {
            _container = container;

            HasProperty(x => x.PickListId).IsRequired();

            // ItemId is registered with ForImportOnly, while the external item id and the pick
            // quantity beside it are marked required.
            HasProperty(x => x.ItemId).ForImportOnly();

            HasProperty(x => x.ItemExternalId).IsRequired();

            HasProperty(x => x.QuantityForPick).IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportPickListItemRelation>> action)
        {
            // The validator lives only for the duration of the callback; leaving the using block
            // disposes the scope and what it owns, so the callback must not keep the reference.
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IPickListItemRelationValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportPickListItemRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportPickListItemRelationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportPickListItemRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The DbContext comes from the same scope as the service resolved below, and its
                // settings are changed before the callback runs any query; with both flags off, EF
                // loads plain entity objects and does not fetch navigation properties on access.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportPickListItemRelationService>());
            }
        }
    }
}

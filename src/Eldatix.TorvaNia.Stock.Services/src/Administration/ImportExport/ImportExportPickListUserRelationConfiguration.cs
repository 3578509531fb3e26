/*
 * Registers the pick-list-to-user relation with the import/export pipeline under the name
 * "PickListUsers". The constructor lists the columns, and the overrides supply a validator and a
 * storage service to base-class callbacks. Each service is resolved in its own Autofac lifetime
 * scope that ends when the callback returns. The setup variant additionally disables lazy loading
 * and proxy creation on that scope's DbContext before handing out the service.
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
    public class ImportExportPickListUserRelationConfiguration : EntityConfiguration<ImportExportPickListUserRelation>
    {
        /// <summary>
        /// Root container; scopes are opened per call and never stored.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportPickListUserRelationConfiguration(IContainer container) : base(null, null, "PickListUsers")
        {
            _container = container;

            HasProperty(x => x.PickListId).IsRequired();

            // UserId is registered with ForImportOnly, while the user name column and the
            // pick-list id are marked required.
            HasProperty(x => x.UserId).ForImportOnly();

            HasProperty(x => x.ImportExportUserName).IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportPickListUserRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IPickListUserRelationValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportPickListUserRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The storage service is only valid inside the callback; the scope that owns it is
                // disposed right after.
                action(scope.Resolve<IImportExportPickListUserRelationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportPickListUserRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The context settings are changed before the service is resolved and the callback
                // runs, so every query in the callback sees them.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportPickListUserRelationService>());
            }
        }
    }
}

/*
 * Registers the pick-list-to-user-group relation with the import/export pipeline under the name
 * "PickListUserGroups". It declares the relation's columns and supplies the validator, the storage
 * service and a setup-time storage service. Each of these is resolved from a short-lived Autofac
 * scope created per call and disposed after the supplied callback finishes. Setup differs from the
 * plain service path only in adjusting the scope's DbContext first.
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
    public class ImportExportPickListUserGroupRelationConfiguration : EntityConfiguration<ImportExportPickListUserGroupRelation>
    {
        /// <summary>
        /// Container from which each call begins and ends its own lifetime scope.
        /// </summary>
        private readonly IContainer _container;

        public ImportExportPickListUserGroupRelationConfiguration(IContainer container) : base(null, null, "PickListUserGroups")
        {
            _container = container;

            HasProperty(x => x.PickListId).IsRequired();

            // UserGroupId is registered with ForImportOnly; the group name and the pick-list id
            // are the required columns.
            HasProperty(x => x.UserGroupId).ForImportOnly();

            HasProperty(x => x.UserGroupName).IsRequired();
        }

        protected override void ValidatorAction(Action<IEntityValidationService<ImportExportPickListUserGroupRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The scope is disposed after the callback returns, so the validator must not be
                // used beyond it.
                action(scope.Resolve<IPickListUserGroupRelationValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<ImportExportPickListUserGroupRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IImportExportPickListUserGroupRelationService>());
            }
        }

        protected override void SetupAction(Action<IDataTransferStorage<ImportExportPickListUserGroupRelation>> action)
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // The scope's DbContext has lazy loading and proxy creation switched off before
                // the storage service is handed out, so entities read during setup are plain
                // objects without on-demand navigation loading.
                var dbContext = scope.Resolve<DbContext>();
                dbContext.Configuration.LazyLoadingEnabled = false;
                dbContext.Configuration.ProxyCreationEnabled = false;

                action(scope.Resolve<IImportExportPickListUserGroupRelationService>());
            }
        }
    }
}

/*
 * Configures import and export of EntityThumbnail rows for a single entity type. The constructor
 * names the entity set after the filter plus "Thumb" and marks four properties required, with
 * Content handled through WithStream. Validation and storage each resolve a service from a fresh
 * Autofac lifetime scope, which is disposed once the supplied action returns.
 */
using System;
using System.Linq.Expressions;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using ContractsDataTransferStorage = Eldatix.TorvaNia.ImportExport.Contracts.DataTransferStorage<Eldatix.TorvaNia.Stock.EntityThumbnail>;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class EntityThumbnailConfiguration : EntityConfiguration<EntityThumbnail>
    {
        private readonly IContainer _container;

        private readonly string _typeFilter;

        public EntityThumbnailConfiguration(IContainer container, string typeFilter)
            : base(null, null, typeFilter + "Thumb", true)
        {
            _container = container;
            _typeFilter = typeFilter;

            HasProperty(x => x.EntityId).IsRequired();
            HasProperty(x => x.EntityType).IsRequired();
            HasProperty(x => x.MimeType).IsRequired();
            HasProperty(x => x.Content).IsRequired().WithStream(x => null);
        }

        protected override void ValidatorAction(Action<IEntityValidationService<EntityThumbnail>> action)
        {
            // The scope ends when the action returns, so the action must not keep the resolved
            // validation service for later use.
            using (ILifetimeScope scope = _container.BeginLifetimeScope())
            {
                action(scope.Resolve<IEntityThumbnailValidationService>());
            }
        }

        protected override void ServiceAction(Action<IDataTransferStorage<EntityThumbnail>> action)
        {
            using (ILifetimeScope scope = _container.BeginLifetimeScope())
            {
                // GetPredicate limits the wrapped service to thumbnails whose EntityType equals
                // the filter, so rows of other types stay out of this entity set.
                action(new ContractsDataTransferStorage(scope.Resolve<IEntityThumbnailService>()) { GetPredicate = x => x.EntityType == _typeFilter });
            }
        }
    }
}

/*
 * Registers the EntityPermission members that synchronize. The entity type comes from the
 * access-control model, not the stock namespace. The base gets storage, validator and the name
 * "EntityPermission", and four HasProperty calls then add the members.
 */
using System;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class EntityPermissionEntityConfiguration : SynchronizationEntityConfiguration<EntityPermission>
    {
        public EntityPermissionEntityConfiguration(IDataTransferStorage<EntityPermission> service, IEntityValidationService<EntityPermission> validator)
            : base(service, validator, typeof(EntityPermission).Name)
        {
            HasProperty((Expression<Func<EntityPermission, object>>)((entityPermission) => entityPermission.Name));
            // Type and EntityType are separate members registered as separate paths. The lambdas
            // bind to the members at compile time, so renaming either one on the entity breaks
            // these lines.
            HasProperty((Expression<Func<EntityPermission, object>>)((entityPermission) => entityPermission.Type));
            HasProperty((Expression<Func<EntityPermission, object>>)((entityPermission) => entityPermission.Permissions));
            HasProperty((Expression<Func<EntityPermission, object>>)((entityPermission) => entityPermission.EntityType));
        }
    }
}

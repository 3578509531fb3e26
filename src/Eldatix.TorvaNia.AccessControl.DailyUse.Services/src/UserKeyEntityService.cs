/*
 * Base for user key entity services that keeps the shared ObjectCopier available to subclasses
 * while passing the repository and copier to EntityService.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    public abstract class UserKeyEntityService<TEntity> : EntityService<TEntity>
        where TEntity: class, Domain.Model.IEntity, new()
    {
        protected ObjectCopier Copier;

        protected UserKeyEntityService(IEntityRepository<TEntity> repository, ObjectCopier copier) : base(repository, copier)
        {
            Copier = copier;
        }
        
    }
}

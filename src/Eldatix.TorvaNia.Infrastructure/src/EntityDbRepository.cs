/*
 * Repository for EntityBase entities whose Find looks at entities already tracked by the context
 * before querying the store through Get.
 */
using System.Data.SqlClient;
using System.Linq;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// Provides implementation of IRepository for Entity Framework.
    /// </summary>
    /// <typeparam name="TEntity">The type of the t entity.</typeparam>
    public abstract class EntityDbRepository<TEntity> : EntityDbRepositoryBase<TEntity>, IFindSupportRepository<TEntity>
        where TEntity : EntityBase
    {
        protected EntityDbRepository(System.Data.Entity.DbContext dbContext)
            : base(dbContext)
        {
        }

        protected TEntity FindLocal(string id)
        {
            // Only tracked, non-deleted entities match; SingleOrDefault throws if two tracked
            // entities share the id.
            return DbContext.Set<TEntity>().Local.SingleOrDefault(entity => entity.Id == id && !entity.IsDeleted);
        }

        public virtual TEntity Find(string id)
        {
            return FindLocal(id) ?? Get(id);
        }
    }
}

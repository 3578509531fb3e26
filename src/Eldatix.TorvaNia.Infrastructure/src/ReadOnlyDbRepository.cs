/*
 * Base for read-only repositories over an Entity Framework DbContext, where reads go through the
 * optional repository decorator and fall back to the context's own set.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;

namespace Eldatix.TorvaNia.Infrastructure
{
    public abstract class ReadOnlyDbRepository<T> : IReadOnlyRepository<T>, IConfigurableRepository where T : class, IIdentifyableType
    {
        public IRepositoryDecorator RepositoryDecorator { get; set; }

        protected ReadOnlyDbRepository(DbContext dbContext)
        {
            DbContext = dbContext;
        }

        protected readonly DbContext DbContext;

        public virtual IQueryable<T> Get()
        {
            // Both a null decorator and a null query from it fall back to the tracked DbContext
            // set.
            return RepositoryDecorator?.Query<T>() ?? DbContext.Set<T>();
        }

        public virtual T Get(string id)
        {
            // Returns null when no entity has the id and throws if more than one does; it builds
            // on Get(), so an override of Get also changes this lookup.
            return Get().SingleOrDefault(entity => entity.Id == id);
        }
    }
}

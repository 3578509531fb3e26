/*
 * Gives a repository over a DbContext the ICustomerDeletable DeleteAll operation for TComplexType
 * by passing the context and exclusion ids to EntityFramework.DbContextExtensions.DeleteAll.
 */
using System.Data.Entity;

namespace Eldatix.TorvaNia.Infrastructure
{
    public abstract class CustomerDeletableRepository<TComplexType> : ICustomerDeletable
    {
        private readonly DbContext _dbContext;

        protected CustomerDeletableRepository(DbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public int DeleteAll(string[] idsExcludeFilter = null)
        {
            return EntityFramework.DbContextExtensions.DeleteAll<TComplexType>(_dbContext, idsExcludeFilter);
        }
    }
}

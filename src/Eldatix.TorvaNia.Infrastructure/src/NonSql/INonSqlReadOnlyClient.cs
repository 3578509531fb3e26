using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.NonSql
{
    public interface INonSqlReadOnlyClient
    {
        IQueryable<T> Get<T>() where T : class;
    }
}

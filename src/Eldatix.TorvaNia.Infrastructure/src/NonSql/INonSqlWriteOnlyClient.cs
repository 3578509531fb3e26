using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.NonSql
{
    public interface INonSqlWriteOnlyClient
    {
        bool Insert<T>(T data) where T : class;

        Task<bool> InsertAsync<T>(T data) where T : class;
    }
}

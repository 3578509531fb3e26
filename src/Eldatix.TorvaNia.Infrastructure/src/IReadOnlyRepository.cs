using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure
{
    public interface IReadOnlyRepository<T>
    {
        IQueryable<T> Get();

        T Get(string id);
    }
}

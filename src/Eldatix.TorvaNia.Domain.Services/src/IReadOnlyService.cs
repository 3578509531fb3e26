/*
 * Exposes entities as a query; T is covariant because it appears only as output.
 */
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IReadOnlyService<out T>
    {
        IQueryable<T> Get();
    }
}

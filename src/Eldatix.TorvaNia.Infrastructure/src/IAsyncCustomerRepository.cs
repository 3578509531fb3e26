using System.Collections.Generic;
using System.Dynamic;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure
{
    public interface IAsyncCustomerRepository<T>
    {
        Task<object> CreateAsync(T item, CancellationToken cancellationToken);

        Task<bool> BulkUpsertAsync(ICollection<T> items);

        Task<object> PatchAsync(string id, ExpandoObject partialItem, CancellationToken cancellationToken);
    }
}

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Events.Contracts.Services
{
    /// <summary>
    /// Stores and reads events of one type.
    /// </summary>
    public interface IEventService<T> where T : Event
    {
        IQueryable<T> Get();

        T Get(string id);

        void Insert(T @event);

        void Update(T @event);

        Task<CreateOrIgnoreResult> CreateOrIgnoreAsync(T[] events, CancellationToken token);

        bool Delete(string id);
    }
}

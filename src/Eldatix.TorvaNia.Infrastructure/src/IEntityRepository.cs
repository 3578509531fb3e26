using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// The entity repository the domain services work on (implemented by EntityDbRepositoryBase).
    /// </summary>
    public interface IEntityRepository<T> : IRepository<T>
    {
        bool Delete(T item);

        string GetId();

        IReadOnlyCollection<string> GetIds(int count);
    }
}

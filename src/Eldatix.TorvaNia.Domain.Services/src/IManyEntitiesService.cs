/*
 * Declares batch operations over entities: get all, add, update and delete, each taking a
 * collection.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IManyEntitiesService<T>
    {
        IReadOnlyCollection<T> GetMany();

        void AddMany(IReadOnlyCollection<T> entities);

        void UpdateMany(IReadOnlyCollection<T> entities);

        void DeleteMany(IReadOnlyCollection<T> entities);
    }
}

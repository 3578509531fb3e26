/*
 * Extends read-only access with add, update by id, and delete by id or item.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IEntityService<T> : IReadOnlyService<T>
    {
        void Add(T item);

        bool Update(T item, string id);

        bool Delete(string id);

        bool Delete(T item);
    }
}

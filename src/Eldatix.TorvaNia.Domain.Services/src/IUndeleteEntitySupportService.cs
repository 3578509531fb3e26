/*
 * Declares restoring a deleted entity, reporting success as a boolean.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IUndeleteEntitySupportService<T>
    {
        bool Undelete(T entity);
    }
}

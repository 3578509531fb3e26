/*
 * Extends the entity service with steps that build a metadata dictionary for a model before add or
 * update, and with Add and Update overloads that take that dictionary.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IPrefilledEntityService<T> : IEntityService<T>
    {
        System.Collections.Generic.Dictionary<string, object> HydrateModelBeforeAdd(T model);

        System.Collections.Generic.Dictionary<string, object> HydrateModelBeforeUpdate(T model);

        void Add(T item, System.Collections.Generic.Dictionary<string, object> metadata);

        bool Update(T item, string id, System.Collections.Generic.Dictionary<string, object> metadata);
    }
}

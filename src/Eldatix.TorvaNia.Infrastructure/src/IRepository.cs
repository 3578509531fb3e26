namespace Eldatix.TorvaNia.Infrastructure
{
    public interface IRepository<T> : IReadOnlyRepository<T>
    {
        void Add(T item);

        bool Update(T item, string id);

        bool Delete(string id);
    }
}

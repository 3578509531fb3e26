namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// A repository that can find an entity among those already loaded before it queries.
    /// </summary>
    public interface IFindSupportRepository<T>
    {
        T Find(string id);
    }
}

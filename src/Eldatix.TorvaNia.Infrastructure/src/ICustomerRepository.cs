namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// A repository whose reads and writes are scoped to the customer of the current principal.
    /// </summary>
    public interface ICustomerRepository<T> : IRepository<T>
    {
    }
}

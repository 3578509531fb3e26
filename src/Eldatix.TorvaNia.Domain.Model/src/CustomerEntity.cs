namespace Eldatix.TorvaNia.Domain.Model
{
    /// <summary>
    /// An entry that belongs to one customer.
    /// </summary>
    public abstract class CustomerEntity
    {
        public int? CustomerId { get; set; }
    }
}

namespace Eldatix.TorvaNia.Domain.Model
{
    public interface ICustomerType
    {
        int? CustomerId { get; set; }
    }
}

namespace Eldatix.TorvaNia.AccessControl
{
    /// <summary>
    /// Marks the customer record and its daily-use view.
    /// </summary>
    public interface ICustomerBase
    {
    }
}

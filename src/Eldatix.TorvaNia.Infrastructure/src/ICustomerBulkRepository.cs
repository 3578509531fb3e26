namespace Eldatix.TorvaNia.Infrastructure
{
    public interface ICustomerBulkRepository
    {
        /// <summary>
        /// Deletes all data of the customer; returns the number of deleted items.
        /// </summary>
        int BulkDeleteCustomerData(int customerId);
    }
}

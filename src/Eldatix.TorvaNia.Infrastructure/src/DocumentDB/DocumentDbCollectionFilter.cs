/*
 * Builds SQL filter clauses on the r alias, matching a customer id on the document itself or
 * inside its wrapped Document. Customer(42) gives "r.CustomerId = 42".
 */
namespace Eldatix.TorvaNia.Infrastructure.DocumentDB
{
    public static class DocumentDbCollectionFilter
    {
        public static string Customer(int customerId)
        {
            return $"r.CustomerId = {customerId}";
        }

        public static string Management(int customerId)
        {
            return $"r.Document.CustomerId = {customerId}";
        }
    }
}

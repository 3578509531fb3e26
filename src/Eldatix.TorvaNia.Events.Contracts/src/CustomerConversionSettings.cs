/*
 * Holds one compile-time constant that names a repository.
 */
namespace Eldatix.TorvaNia.Events.Contracts
{
    public class CustomerConversionSettings
    {
        public const string CustomerBulkRepoName = "customerBulk";
    }
}

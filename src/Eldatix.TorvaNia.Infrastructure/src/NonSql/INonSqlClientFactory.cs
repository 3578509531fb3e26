namespace Eldatix.TorvaNia.Infrastructure.NonSql
{
    public interface INonSqlClientFactory
    {
        INonSqlWriteOnlyClient CreateWriteOnlyClient(string database, string collection);

        /// <summary>
        /// Reads the change-tracking store named by ChangeTrackingSettings.
        /// </summary>
        INonSqlReadOnlyClient CreateChangeTrackingReadOnlyClient();
    }
}

/*
 * Holds one storage account, a type string and a connection string, nested as Accounts.Storage
 * under the lowercase "storage" section name. Accounts and Storage are null until assigned.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public sealed class CDAccounts
    {
        public CDStorage Storage { get; set; }
    }

    public sealed class CDStorage
    {
        public string Type { get; set; }

        public string ConnectionString { get; set; }
    }

    public sealed class CDStorageSettings : Settings<CDStorageSettings>
    {
        public static CDStorageSettings Instance => _settings.Get();

        public CDStorageSettings() : base("storage", null, true) { }
        public CDAccounts Accounts { get; set; }
        private static CDStorageSettings _settings = new CDStorageSettings();
    }
}

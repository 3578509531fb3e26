/*
 * Collects on/off flags for five analytics streams, each paired with its own DocumentDbConnection,
 * under the "Analytics" section name given to the Settings base. Flags default to false and
 * connections to null.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class AnalyticsSettings : Settings<AnalyticsSettings>
    {
        public static AnalyticsSettings Instance => _settings.Get();

        public AnalyticsSettings() : base("Analytics", null, true) { }

        public bool CollectTransactions { get; set; }

        public bool CollectItemStatuses { get; set; }

        public bool CollectCustomers { get; set; }

        public bool CollectChanges { get; set; }

        public bool CollectDevices { get; set; }

        public DocumentDbConnection TransactionsConnection { get; set; }

        public DocumentDbConnection ItemStatusesConnection { get; set; }

        public DocumentDbConnection CustomersConnection { get; set; }

        public DocumentDbConnection ChangesConnection { get; set; }

        public DocumentDbConnection DevicesConnection { get; set; }

        /// <summary>
        /// True when at least one of the five flags is set; with all of them false, as by default,
        /// it gives false.
        /// </summary>
        public bool CollectAnything => CollectTransactions || CollectItemStatuses || CollectCustomers || CollectChanges || CollectDevices;

        private static AnalyticsSettings _settings = new AnalyticsSettings();
    }
}

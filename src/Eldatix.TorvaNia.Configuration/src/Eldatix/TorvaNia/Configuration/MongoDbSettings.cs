/*
 * Binds the MongoDb section, passing the connection string through
 * ConnectionStringHelper.UnprotectData as it is set.
 */
using Eldatix.TorvaNia.Configuration.Helpers;

namespace Eldatix.TorvaNia.Configuration
{
    public class MongoDbSettings : Settings<MongoDbSettings>
    {
        private static MongoDbSettings _settings = new MongoDbSettings();

        public static MongoDbSettings Instance => _settings.Get();

        public MongoDbSettings() : base(sectionName: "MongoDb" )
        {

        }

        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                // Runs for binding and for direct assignment alike, so the getter only returns the
                // helper's output, never the raw configured text.
                _connectionString = ConnectionStringHelper.UnprotectData(value);
            }
        }
        private string _connectionString;

        public string Database { get; set; }

        public bool Force { get; set; }
    }
}

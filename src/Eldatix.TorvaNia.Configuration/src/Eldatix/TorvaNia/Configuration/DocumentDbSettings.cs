/*
 * Holds the default document database connection under the "DocumentDb" section name. When Force
 * is true, ApplicationConfiguration.UseMongoDb gives false on-premise, unless MongoDB is forced
 * too.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class DocumentDbSettings : Settings<DocumentDbSettings>
    {
        public static DocumentDbSettings Instance => _settings.Get();
        public string ConnectionString { get; set; }
        public string Key { get; set; }
        public string Database { get; set; }
		
        public bool Force { get; set; }

        public DocumentDbSettings() : base("DocumentDb", null, true) { }

        private static DocumentDbSettings _settings = new DocumentDbSettings();
    }
}

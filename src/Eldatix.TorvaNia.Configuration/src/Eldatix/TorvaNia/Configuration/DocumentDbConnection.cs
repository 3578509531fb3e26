/*
 * Plain holder for one document database connection: address, key, database and collection.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class DocumentDbConnection
    {
        public string Address { get; set; }

        public string Key { get; set; }

        public string Database { get; set; }

        public string Collection { get; set; }
    }
}

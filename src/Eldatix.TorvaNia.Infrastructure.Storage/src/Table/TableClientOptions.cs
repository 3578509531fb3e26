// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.Infrastructure.Storage.Table
{
    public class TableClientOptions
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// When null or empty, only overloads that take a table name can be used.
        /// </summary>
        public string TableName { get; set; }
    }
}

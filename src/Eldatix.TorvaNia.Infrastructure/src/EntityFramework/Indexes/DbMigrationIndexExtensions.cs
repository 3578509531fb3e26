using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes
{
    /// <summary>
    /// Index statements for migrations. Without columns, an index is on the business key of an
    /// entity: CustomerId and Id.
    /// </summary>
    public static class DbMigrationIndexExtensions
    {
        private static readonly string[] BusinessIdColumns = { "CustomerId", "Id" };

        /// <summary>
        /// With ignoreDeletedEntities the index is filtered on IsDeleted = 0, so deleted rows do
        /// not take part in the uniqueness.
        /// </summary>
        public static void CreateEntityUniqueIndex(this DbMigration migration, string name, string schemaName, string tableName,
            string[] columnNames = null, bool ignoreDeletedEntities = true, bool isUnique = true)
        {
            var sql = $"CREATE {(isUnique ? "UNIQUE " : string.Empty)}NONCLUSTERED INDEX [{name}] ON [{schemaName}].[{tableName}] ({Columns(columnNames)})";
            if (ignoreDeletedEntities)
            {
                sql += " WHERE [IsDeleted] = 0";
            }

            ((IDbMigration)migration).AddOperation(new SqlOperation(sql));
        }

        /// <summary>
        /// The clustered index of a table whose primary key is non-clustered.
        /// </summary>
        public static void CreateEntityUniqueClusteredIndex(this DbMigration migration, string name, string schemaName, string tableName,
            string[] columnNames = null)
        {
            var sql = $"CREATE UNIQUE CLUSTERED INDEX [{name}] ON [{schemaName}].[{tableName}] ({Columns(columnNames)})";
            ((IDbMigration)migration).AddOperation(new SqlOperation(sql));
        }

        private static string Columns(string[] columnNames)
        {
            return string.Join(", ", (columnNames ?? BusinessIdColumns).Select(x => $"[{x}]"));
        }
    }
}

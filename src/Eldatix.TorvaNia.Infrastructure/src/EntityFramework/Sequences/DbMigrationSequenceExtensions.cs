using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework.Sequences
{
    /// <summary>
    /// Sequence statements for migrations. A sequence counts up from 1 by 1; the repositories
    /// take numbers from it with NEXT VALUE FOR.
    /// </summary>
    public static class DbMigrationSequenceExtensions
    {
        public static void CreateSequence(this DbMigration migration, string name, string schemaName)
        {
            var sql = $"CREATE SEQUENCE [{schemaName}].[{name}] AS INT START WITH 1 INCREMENT BY 1";
            ((IDbMigration)migration).AddOperation(new SqlOperation(sql));
        }
    }
}

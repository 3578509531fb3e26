/*
 * Generates SQL Server migration SQL in which each newly created table gets a nonclustered primary
 * key; other operations reach the standard generator unchanged.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.SqlServer;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    public sealed class NonClusteredPrimaryKeySqlMigrationSqlGenerator : SqlServerMigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations,
                                                                 string providerManifestToken)
        {
            // ToList collects the clustered keys first. The keys are changed in place, so
            // base.Generate sees the same operations with IsClustered cleared.
            foreach (var migrationOperation in migrationOperations.OfType<CreateTableOperation>().Where(x =>x.PrimaryKey.IsClustered).Select(x =>x.PrimaryKey).ToList())
            {
                migrationOperation.IsClustered = false;
            }

            return base.Generate(migrationOperations, providerManifestToken);
        }
    }
}

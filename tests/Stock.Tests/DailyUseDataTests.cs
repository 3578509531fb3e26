using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using System.Reflection;
using Autofac;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// The daily-use data part without a database: its model, its migrations as SQL Server
    /// statements, and its event repositories as the container hands them out.
    /// </summary>
    public class DailyUseDataTests
    {
        private static readonly PropertyInfo OperationsProperty =
            typeof(DbMigration).GetProperty("Operations", BindingFlags.Instance | BindingFlags.NonPublic);

        private static List<MigrationOperation> Operations(DbMigration migration, bool up)
        {
            if (up) migration.Up(); else migration.Down();
            return ((IEnumerable<MigrationOperation>)OperationsProperty.GetValue(migration)).ToList();
        }

        [Fact]
        public void InitialCreate_creates_what_its_down_drops()
        {
            var up = Operations(new InitialCreate(), true);
            var down = Operations(new InitialCreate(), false);

            var created = up.OfType<CreateTableOperation>().ToList();
            Assert.Equal(down.OfType<DropTableOperation>().Select(x => x.Name).OrderBy(x => x),
                created.Select(x => x.Name).OrderBy(x => x));
            Assert.Equal(
                down.OfType<DropForeignKeyOperation>().Select(x => $"{x.DependentTable}.{x.DependentColumns.Single()}->{x.PrincipalTable}").OrderBy(x => x),
                up.OfType<AddForeignKeyOperation>().Select(x => $"{x.DependentTable}.{x.DependentColumns.Single()}->{x.PrincipalTable}").OrderBy(x => x));
            Assert.Equal(
                down.OfType<DropIndexOperation>().Select(x => $"{x.Table}.{x.Columns.Single()}").OrderBy(x => x),
                up.OfType<CreateIndexOperation>().Select(x => $"{x.Table}.{x.Columns.Single()}").OrderBy(x => x));
            // The filter annotations Down removes are the ones Up adds.
            Assert.Equal(
                down.OfType<DropTableOperation>().SelectMany(x => x.RemovedAnnotations.Keys).OrderBy(x => x),
                created.SelectMany(x => x.Annotations.Keys).OrderBy(x => x));

            // Every key and index column is a column of its table, and each foreign key points at
            // the principal's key.
            var columns = created.ToDictionary(x => x.Name, x => new HashSet<string>(x.Columns.Select(c => c.Name)));
            foreach (var fk in up.OfType<AddForeignKeyOperation>())
            {
                Assert.Contains(fk.DependentColumns.Single(), columns[fk.DependentTable]);
                Assert.Equal(created.Single(x => x.Name == fk.PrincipalTable).PrimaryKey.Columns, fk.PrincipalColumns);
            }
            foreach (var index in up.OfType<CreateIndexOperation>())
            {
                Assert.Contains(index.Columns.Single(), columns[index.Table]);
            }
            foreach (var table in created)
            {
                Assert.All(table.PrimaryKey.Columns, c => Assert.Contains(c, columns[table.Name]));
            }
        }

        [Fact]
        public void Every_migration_generates_sql_server_statements_with_nonclustered_keys()
        {
            var migrations = typeof(DailyUseDbContext).Assembly.GetTypes()
                .Where(t => typeof(DbMigration).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();
            var generator = new NonClusteredPrimaryKeySqlMigrationSqlGenerator();
            foreach (var type in migrations)
            {
                foreach (var up in new[] { true, false })
                {
                    var operations = Operations((DbMigration)Activator.CreateInstance(type), up);
                    var sql = generator.Generate(operations, "2008").Select(x => x.Sql).ToList();
                    Assert.Equal(operations.Count > 0, sql.Count > 0);
                }
            }

            var initialCreate = generator.Generate(Operations(new InitialCreate(), true), "2008").Select(x => x.Sql).ToList();
            Assert.Contains(initialCreate, x => x.StartsWith("CREATE TABLE [Stock].[Device]") && x.Contains("PRIMARY KEY NONCLUSTERED ([InternalId])"));
            Assert.DoesNotContain(initialCreate, x => x.Contains("PRIMARY KEY CLUSTERED"));

            var sequence = generator.Generate(Operations(new CodeEntitySequenceAdded(), true), "2008").Single().Sql;
            Assert.Equal("CREATE SEQUENCE [Stock].[DailyUseCodeEntitySequence] AS INT START WITH 1 INCREMENT BY 1", sequence);
        }

        [Fact]
        public void Migrations_create_a_table_or_column_before_what_needs_it_and_drop_an_index_before_its_column()
        {
            var cases = new (DbMigration Migration, bool Up, string First, string Then)[]
            {
                (new TranslationEntryIdentityRemovedFromSfi(), true, "CREATE TABLE [Stock].[TranslationEntry]", "REFERENCES [Stock].[TranslationEntry]"),
                (new TranslationEntryIdentityRemovedFromSfi(), false, "CREATE TABLE [Stock].[TranslationEntry]", "REFERENCES [Stock].[TranslationEntry]"),
                (new RemovedInternalIdsFromPicks_ChangedToBusiness(), false, "ADD [PickInternalId]", "([PickInternalId])"),
                (new ExternalIdAddedToItem(), false, "DROP INDEX [UQ_Item_ExternalId]", "DROP COLUMN [ExternalId]"),
            };
            var generator = new NonClusteredPrimaryKeySqlMigrationSqlGenerator();
            foreach (var c in cases)
            {
                var sql = generator.Generate(Operations(c.Migration, c.Up), "2008").Select(x => x.Sql).ToList();
                var first = sql.FindIndex(x => x.Contains(c.First));
                Assert.True(first >= 0 && first < sql.FindIndex(x => x.Contains(c.Then)), $"{c.Migration.GetType().Name} {(c.Up ? "Up" : "Down")}: {c.Then}");
            }
        }

        [Fact]
        public void Picks_already_there_get_no_pick_list_when_the_pick_list_key_is_added()
        {
            var sql = new NonClusteredPrimaryKeySqlMigrationSqlGenerator().Generate(Operations(new PicksToAdminPortal(), true), "2008").Select(x => x.Sql).ToList();

            Assert.Contains("ALTER TABLE [Stock].[Pick] ADD [PickListInternalId] [int]", sql);
        }

        [Fact]
        public void Custom_field_tables_have_the_bit_IsDeleted_column_their_soft_delete_filter_reads()
        {
            var created = Operations(new Stock_CustomField_CustomFieldValues(), true).OfType<CreateTableOperation>().ToList();

            Assert.Contains(created, x => x.Name == "Stock.CustomField");
            Assert.All(created, x => Assert.Equal(PrimitiveTypeKind.Boolean, x.Columns.SingleOrDefault(c => c.Name == "IsDeleted")?.Type));
        }

        [Fact]
        public void Model_of_the_maps_builds_for_sql_server_in_the_stock_schema()
        {
            var builder = new DbModelBuilder();
            typeof(DailyUseDbContext).GetMethod("OnModelCreating", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DailyUseDbContext)), new object[] { builder });

            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));

            var tables = model.StoreModel.Container.EntitySets.ToList();
            Assert.Equal(76, tables.Count);
            Assert.All(tables, x => Assert.Equal("Stock", x.Schema));
            Assert.Contains(tables, x => x.Table == "Event");
            Assert.Contains(tables, x => x.Table == "DailyUseSerializedItemInstance");
        }

        [Fact]
        public void Event_module_hands_out_one_repository_per_event_type()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new DbContext("Data Source=127.0.0.1;Initial Catalog=TorvaNiaDailyUse")).As<DbContext>();
            builder.RegisterModule(new DailyUseEventRepositoriesModule { IsPerRequest = false });

            using (var container = builder.Build())
            {
                Assert.Equal("PickEventDbRepository", container.Resolve<IPickEventRepository>().GetType().Name);
                Assert.Equal("PickEventDbRepository", container.Resolve<IEventDbRepository<PickEvent>>().GetType().Name);
                Assert.Equal("PurchasedEventDbRepository", container.Resolve<EventDbRepository<PurchasedEvent>>().GetType().Name);
                Assert.IsType<SystemEventDbRepository>(container.Resolve<IEventDbRepository<SystemEvent>>());
                // Each is also one of the stores that deleting a customer empties.
                Assert.Equal(19, container.Resolve<IEnumerable<ICustomerDeletable>>().Count());
            }
        }
    }
}

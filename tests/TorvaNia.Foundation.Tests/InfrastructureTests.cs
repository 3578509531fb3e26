using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Security;
using Xunit;

namespace TorvaNia.Foundation.Tests
{
    public class TrackedThing : EntityBase
    {
        public string Name { get; set; }

        public TrackedThing Parent { get; set; }
    }

    public class ThingContext : DbContext
    {
        static ThingContext()
        {
            Database.SetInitializer<ThingContext>(null);
        }

        // The model is compiled for SQL Server without opening a connection; nothing here reaches a
        // database while changes stay inside a unit of work.
        public ThingContext() : base(new SqlConnection("Server=127.0.0.1;Database=none;Connect Timeout=1"), BuildModel(), true)
        {
        }

        private static DbCompiledModel BuildModel()
        {
            var builder = new DbModelBuilder();
            builder.Entity<TrackedThing>().HasKey(x => x.InternalId);
            return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2012")).Compile();
        }
    }

    public class ThingRepository : ChangeTrackingEntityDbRepository<TrackedThing>
    {
        public ThingRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }

    public class InfrastructureTests
    {
        private static void SignIn()
        {
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[]
            {
                new Claim(Claims.CustomerId, "7"),
                new Claim(Claims.UserName, "tester")
            }, "test", Claims.UserName, null));
        }

        [Fact]
        public void ChangeTrackingRepositoryReportsAddAndUpdateWithSimpleState()
        {
            SignIn();
            var changes = new List<EntityChangedEventArgs>();
            Func<object, EntityChangedEventArgs, Task> handler = (sender, e) => { changes.Add(e); return Task.CompletedTask; };
            ChangeTracking.EntityChanged += handler;
            try
            {
                using (var context = new ThingContext())
                {
                    var unitOfWork = new UnitOfWorkConfigurator(context);
                    var repository = new ThingRepository(context) { RepositoryDecorator = unitOfWork };
                    var unit = unitOfWork.BeginUnitOfWork("test");

                    var thing = new TrackedThing { Id = "T1", Name = "first", Parent = new TrackedThing { Id = "P" } };
                    repository.Add(thing);

                    // As loaded from the database: tracked and unchanged.
                    var stored = new TrackedThing { Id = "T2", Name = "first", Version = 1, CustomerId = 7 };
                    context.Set<TrackedThing>().Attach(stored);
                    stored.Name = "second";
                    Assert.True(repository.Update(stored, "T2"));

                    // Nothing is saved: the pending changes are dropped before the unit ends.
                    unit.Clear();
                }
            }
            finally
            {
                ChangeTracking.EntityChanged -= handler;
            }

            Assert.Equal(new[] { "Add", "Update" }, changes.Select(x => x.Method).ToArray());
            Assert.Equal(new[] { "T1", "T2" }, changes.Select(x => x.EntityId).ToArray());
            Assert.All(changes, x => Assert.Equal("tester", x.UserName));
            Assert.Null(changes[0].InitialState);

            var added = (IDictionary<string, object>)changes[0].NewState;
            Assert.Equal("first", added["Name"]);
            Assert.False(added.ContainsKey("Parent"));

            var before = (IDictionary<string, object>)changes[1].InitialState;
            var updated = (IDictionary<string, object>)changes[1].NewState;
            Assert.Equal("first", before["Name"]);
            Assert.Equal("second", updated["Name"]);
            Assert.Equal(2L, updated["Version"]);
        }

        [Fact]
        public void UnitOfWorkWhosePostSaveActionThrowsEndsSoTheNextUnitCanBegin()
        {
            SignIn();
            using (var context = new ThingContext())
            {
                var unitOfWork = new UnitOfWorkConfigurator(context);
                var unit = unitOfWork.BeginUnitOfWork("failing");
                unitOfWork.RegisterPostSaveAction<TrackedThing>(() => throw new InvalidOperationException("post-save"));
                Assert.Equal("post-save", Assert.Throws<InvalidOperationException>(() => unit.Dispose()).Message);

                Assert.Null(unitOfWork.Id);
                using (unitOfWork.BeginUnitOfWork("next"))
                {
                    Assert.StartsWith("next_", unitOfWork.Id);
                }
            }
        }

        [Fact]
        public void BlobClientOnFileSystemStorageStoresListsReplacesAndDeletes()
        {
            var root = Path.Combine(Path.GetTempPath(), "tn-blobs-" + Guid.NewGuid().ToString("N"));
            TestSettings.Use("{ \"storage\": { \"Accounts\": { \"Storage\": { \"Type\": \"FileSystem\", \"ConnectionString\": " +
                             Newtonsoft.Json.JsonConvert.ToString(root) + " } } } }");
            var builder = new ContainerBuilder();
            builder.RegisterModule(new StorageModule());
            using (var container = builder.Build())
            {
                var blobs = container.Resolve<IBlobClient>();

                // Names are sanitized ("/" becomes "_"); a folder is given apart.
                blobs.UploadText("a/report.json", "tasks", "{\"v\":1}");
                blobs.UploadText("a/report.json", "tasks", "{\"v\":2}");
                blobs.UploadBytes("b", "image.png", "tasks", new byte[] { 1, 2, 3 });

                Assert.Equal("{\"v\":2}", blobs.DownloadText("a/report.json", "tasks"));
                Assert.Equal(new byte[] { 1, 2, 3 }, blobs.DownloadBytes("b", "image.png", "tasks"));
                Assert.Equal(new[] { "a_report.json", "b/image.png" }, blobs.ListAllBlobs("tasks", null).Select(x => x.Name).ToArray());

                blobs.DeleteBlob("a/report.json", "tasks");
                Assert.Equal(new[] { "b/image.png" }, blobs.ListAllBlobs("tasks", null).Select(x => x.Name).ToArray());
            }
        }

        [Fact]
        public void SqlExecutionStrategyDoesNotRetryWhileSuspended()
        {
            // The configuration's own resolvers, read without making it the app domain's configuration.
            var internalConfiguration = typeof(DbConfiguration).GetProperty("InternalConfiguration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(new EFCustomConfiguration());
            var resolver = (IDbDependencyResolver)internalConfiguration.GetType().GetProperty("DependencyResolver").GetValue(internalConfiguration);
            var strategy = resolver.GetService<Func<IDbExecutionStrategy>>(new ExecutionStrategyKey("System.Data.SqlClient", "server"));
            Assert.True(strategy().RetriesOnFailure);

            SuspendableSqlAzureExecutionStrategy.Suspend = true;
            try
            {
                Assert.False(strategy().RetriesOnFailure);
            }
            finally
            {
                SuspendableSqlAzureExecutionStrategy.Suspend = false;
            }
        }

        [Fact]
        public void MongoClientFromTheFactoryUsesTheCollectionItIsGiven()
        {
            TestSettings.Use("{ \"MongoDb\": { \"ConnectionString\": \"mongodb://127.0.0.1:1\", \"Database\": \"tn\" } }");
            var builder = new ContainerBuilder();
            builder.RegisterModule(new MongoDbModule());
            using (var container = builder.Build())
            {
                var query = container.Resolve<IMongoDbClientFactory>().Create("events").Get<TrackedThing>();

                Assert.StartsWith("tn.events.", query.ToString());
            }
        }
    }
}

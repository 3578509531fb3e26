using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.Infrastructure.Database;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using TorvaNia.Services.Tests;
using Xunit;
using StockEntity = Eldatix.TorvaNia.Stock.Stock;

namespace Stock.Tests
{
    /// <summary>
    /// The stock repositories' writes on the daily-use model, without SQL Server: the model is
    /// built for SQL Server offline, the entities are tracked in memory, and the unit of work's
    /// repository decorator answers the queries and takes the save.
    /// </summary>
    public class InfrastructureEntityRepositoryTests
    {
        private static readonly Lazy<DbCompiledModel> Model = new Lazy<DbCompiledModel>(() =>
        {
            var builder = new DbModelBuilder();
            typeof(DailyUseDbContext).GetMethod("OnModelCreating", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DailyUseDbContext)), new object[] { builder });
            Database.SetInitializer<DbContext>(null);
            return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).Compile();
        });

        private sealed class UnitOfWork : IRepositoryDecorator
        {
            public readonly List<object> Rows = new List<object>();
            public int Saves;
            public IQueryable<TEntity> Query<TEntity>() where TEntity : class => Rows.OfType<TEntity>().AsQueryable();
            public int? GetVersion<TEntity>(TEntity entity) where TEntity : class => null;
            public bool SaveChanges<TEntity>() where TEntity : class => ++Saves > 0;
            public void RegisterPostSaveAction<TEntity>(Action action) where TEntity : class => action();
        }

        private static DbContext Context() => new DbContext("Data Source=127.0.0.1,1;Initial Catalog=none", Model.Value);

        private static List<EntityChangedEventArgs> Track(string entityId, Action action)
        {
            var changes = new List<EntityChangedEventArgs>();
            Func<object, EntityChangedEventArgs, System.Threading.Tasks.Task> handler = (sender, e) =>
            {
                if (e.EntityId == entityId) changes.Add(e);
                return System.Threading.Tasks.Task.CompletedTask;
            };
            ChangeTracking.EntityChanged += handler;
            try { action(); }
            finally { ChangeTracking.EntityChanged -= handler; }
            return changes;
        }

        [Fact]
        public void A_pick_takes_its_list_key_and_stamps_its_cost_allocations()
        {
            var context = Context();
            var unitOfWork = new UnitOfWork();
            unitOfWork.Rows.Add(new PickList { Id = "L1", InternalId = 12 });
            var picks = new PickDbRepository(context, new PickListDbRepository(context) { RepositoryDecorator = unitOfWork }) { RepositoryDecorator = unitOfWork };
            var allocation = new PickCostAllocation { Id = "C1", LevelId = "cost-center" };
            var pick = new Pick { Id = "P1", PickListId = "L1", CostAllocations = new List<PickCostAllocation> { allocation } };

            List<EntityChangedEventArgs> changes;
            using (new Principal(9))
            {
                changes = Track("P1", () => picks.Add(pick));
            }

            Assert.Equal(12, pick.PickListInternalId);
            Assert.Equal(new object[] { "P1", pick, "system", "tester", 9, 1 },
                new object[] { allocation.PickId, allocation.Pick, allocation.ModifiedBy, allocation.CreatedBy, allocation.CustomerId, allocation.Version });
            Assert.Equal(EntityState.Added, context.Entry(allocation).State);
            Assert.Equal(1, unitOfWork.Saves);
            Assert.Equal("Add", changes.Single().Method);
            Assert.Null(changes.Single().InitialState);

            // An unknown list clears the key; no list leaves it as it is.
            var unknown = new Pick { Id = "P2", PickListId = "L9", PickListInternalId = 5 };
            var none = new Pick { Id = "P3", PickListInternalId = 5 };
            using (new Principal(9))
            {
                picks.Add(unknown);
                picks.Add(none);
            }

            Assert.Null(unknown.PickListInternalId);
            Assert.Equal(5, none.PickListInternalId);
        }

        [Fact]
        public void A_satellite_stock_takes_its_central_stock_key_and_a_central_stock_has_none()
        {
            var context = Context();
            var unitOfWork = new UnitOfWork();
            unitOfWork.Rows.Add(new StockEntity { Id = "C1", InternalId = 3, Type = StockType.Central });
            var stocks = new StockDbRepository(context, new CostAllocationSetDbRepository(context) { RepositoryDecorator = unitOfWork }) { RepositoryDecorator = unitOfWork };
            var satellite = new StockEntity { Id = "S1", Type = StockType.Satellite, CentralId = "C1" };
            var central = new StockEntity { Id = "C2", Type = StockType.Central, CentralStockInternalId = 3 };

            using (new Principal(9))
            {
                stocks.Add(satellite);
                stocks.Add(central);
            }

            Assert.Equal(3, satellite.CentralStockInternalId);
            Assert.Null(central.CentralStockInternalId);
        }

        [Fact]
        public void An_item_change_is_recorded_with_its_custom_field_values_instead_of_the_legacy_fields()
        {
            var context = Context();
            var unitOfWork = new UnitOfWork();
            var items = new ItemDbRepository(context, new ItemCategoryDbRepository(context) { RepositoryDecorator = unitOfWork }) { RepositoryDecorator = unitOfWork };
            var item = new Item { Id = "I1", InternalId = 1, Name = "Drill", CustomField1 = "legacy", Version = 3 };
            context.Set<Item>().Attach(item);
            context.Set<ItemCustomFieldValue>().Attach(new ItemCustomFieldValue { Id = "V1", InternalId = 2, ItemId = "I1", CustomFieldId = "CF7", Value = "blue" });
            context.Set<ItemCustomFieldValue>().Attach(new ItemCustomFieldValue { Id = "V2", InternalId = 3, ItemId = "I1", CustomFieldId = "CF8", Value = "old", IsDeleted = true });

            item.Name = "Drill 2";
            List<EntityChangedEventArgs> changes;
            using (new Principal(9))
            {
                changes = Track("I1", () => Assert.True(items.Update(item, "I1")));
            }

            var change = changes.Single();
            Assert.Equal("Update", change.Method);
            var before = (IDictionary<string, object>)change.InitialState;
            var after = (IDictionary<string, object>)change.NewState;
            Assert.Equal("Drill", before["Name"]);
            Assert.Equal("Drill 2", after["Name"]);
            Assert.False(before.ContainsKey("CustomField1") || after.ContainsKey("CustomField1"));
            Assert.Equal(new Dictionary<string, string> { ["CF7"] = "blue" }, after["CustomFieldValues"]);
            Assert.Equal(4, item.Version);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Stock.Tests
{
    // In-memory stand-ins for the stock repositories the services take (130 runs them against SQL Server).
    internal class ServicesInMemoryRepository<T> : IEntityRepository<T>, IFindSupportRepository<T>, ICustomerDeletable
        where T : class, IEntity
    {
        public readonly List<T> Items = new List<T>();

        public ServicesInMemoryRepository(params T[] items) => Items.AddRange(items);

        public IQueryable<T> Get() => Items.AsQueryable();

        public T Get(string id) => Items.SingleOrDefault(x => x.Id == id);

        public T Find(string id) => Get(id);

        public void Add(T item) => Items.Add(item);

        public bool Update(T item, string id) => Items.Any(x => x.Id == id);

        public bool Delete(string id) => Items.RemoveAll(x => x.Id == id) > 0;

        public bool Delete(T item) => Items.Remove(item);

        public string GetId() => Guid.NewGuid().ToString();

        public IReadOnlyCollection<string> GetIds(int count) => Enumerable.Range(0, count).Select(x => GetId()).ToList();

        public int DeleteAll(string[] idsExcludeFilter = null) => Items.RemoveAll(x => idsExcludeFilter?.Contains(x.Id) != true);
    }

    internal sealed class InMemoryItemRepository : ServicesInMemoryRepository<Item>, IItemRepository
    {
        public InMemoryItemRepository(params Item[] items) : base(items) { }
    }

    internal sealed class InMemoryItemCategoryRepository : ServicesInMemoryRepository<ItemCategory>, IItemCategoryRepository
    {
        public InMemoryItemCategoryRepository(params ItemCategory[] items) : base(items) { }
    }

    internal sealed class InMemoryStockLocationRepository : ServicesInMemoryRepository<StockLocation>, IStockLocationRepository
    {
        public InMemoryStockLocationRepository(params StockLocation[] items) : base(items) { }
    }

    internal sealed class InMemoryItemLocationAssignmentRepository : ServicesInMemoryRepository<ItemLocationAssignment>, IItemLocationAssignmentRepository
    {
        public InMemoryItemLocationAssignmentRepository(params ItemLocationAssignment[] items) : base(items) { }
    }

    internal sealed class InMemoryItemDeviceAssignmentRepository : ServicesInMemoryRepository<ItemDeviceAssignment>, IItemDeviceAssignmentRepository
    {
        public InMemoryItemDeviceAssignmentRepository(params ItemDeviceAssignment[] items) : base(items) { }
    }

    internal sealed class InMemorySerializedItemInstanceRepository : ServicesInMemoryRepository<SerializedItemInstance>, ISerializedItemInstanceRepository
    {
        public InMemorySerializedItemInstanceRepository(params SerializedItemInstance[] items) : base(items) { }
    }

    internal sealed class InMemoryStorageDeviceRepository : ServicesInMemoryRepository<StorageDevice>, IStorageDeviceRepository
    {
        public InMemoryStorageDeviceRepository(params StorageDevice[] items) : base(items) { }
    }

    internal sealed class InMemoryDeviceRepository : ServicesInMemoryRepository<Device>, IDeviceRepository
    {
        public InMemoryDeviceRepository(params Device[] items) : base(items) { }
    }

    internal sealed class InMemoryCustomFieldRepository : ServicesInMemoryRepository<CustomField>, ICustomFieldRepository
    {
        public InMemoryCustomFieldRepository(params CustomField[] items) : base(items) { }
    }

    internal sealed class InMemoryCustomFieldListItemRepository : ServicesInMemoryRepository<CustomFieldListItem>, ICustomFieldListItemRepository
    {
        public InMemoryCustomFieldListItemRepository(params CustomFieldListItem[] items) : base(items) { }
    }

    internal sealed class InMemoryDailyUseCodeEntityRepository : ServicesInMemoryRepository<DailyUseCodeEntity>, IDailyUseCodeEntityRepository
    {
        public InMemoryDailyUseCodeEntityRepository(params DailyUseCodeEntity[] items) : base(items) { }

        public bool Undelete(string id) => false;
    }

    // Without a database the unit of work has nothing to save.
    internal sealed class NoUnitOfWork : IUnitOfWorkConfigurator, IClearableDisposable
    {
        public string Id => null;

        public IClearableDisposable BeginUnitOfWork(string name, params Type[] exceptions) => this;

        public IDisposable BeginReadOnlyUnitOfWork(string name) => this;

        public void Clear() { }

        public void Dispose() { }
    }
}

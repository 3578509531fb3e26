using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;

namespace TestSupport
{
    /// <summary>
    /// In-memory repositories in place of the daily-use database, for the access-control services the tests build.
    /// </summary>
    internal class MemoryRepository<T> : IEntityRepository<T>, ICustomerDeletable where T : EntityBase
    {
        public readonly List<T> Items = new List<T>();
        public IQueryable<T> Get() => Items.AsQueryable();
        public T Get(string id) => Items.SingleOrDefault(x => x.Id == id);
        public void Add(T item) => Items.Add(item);
        public bool Update(T item, string id) => true;
        public bool Delete(string id) => Items.RemoveAll(x => x.Id == id) > 0;
        public bool Delete(T item) => Items.Remove(item);
        public string GetId() => Guid.NewGuid().ToString();
        public IReadOnlyCollection<string> GetIds(int count) => Enumerable.Range(0, count).Select(x => GetId()).ToArray();
        public int DeleteAll(string[] idsExcludeFilter = null) => 0;
    }

    internal sealed class Users : MemoryRepository<UserView>, IReadOnlyUserRepository
    {
        public bool Patch(UserView user) => true;
    }
}

using System;
using System.Data.Entity;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// The parts of a DbContext the synchronization commands use (implemented by DbContextBase).
    /// </summary>
    public interface IDbContext : IDisposable
    {
        IDbContextConfiguration Configuration { get; }

        IDbEntityEntry<T> Entry<T>(T entity) where T : class;

        IDbSet<T> Set<T>() where T : class;

        int SaveChanges();

        void AttachEntryCurrentValuesSetValues<T>(T entity, int? dbEntityVersion) where T : class, IModifyableType;

        void AttachEntryCurrentValuesSetValues<T>(T entity) where T : class;

        bool AttachEntryDeleteChecked<T>(T entity) where T : ComplexType;

        void EntryModified<T>(T entity) where T : class;

        void EntryDeleted<T>(T entity) where T : class;

        void EntryCurrentValuesSetValues<T>(T entity, object obj) where T : class;
    }

    public interface IDbContextConfiguration
    {
        bool AutoDetectChangesEnabled { get; set; }

        bool ValidateOnSaveEnabled { get; set; }

        bool ProxyCreationEnabled { get; set; }

        bool LazyLoadingEnabled { get; set; }

        bool EnsureTransactionsForFunctionsAndCommands { get; set; }

        bool UseDatabaseNullSemantics { get; set; }
    }

    public interface IDbEntityEntry<T> where T : class
    {
        T Entity { get; }

        EntityState State { get; set; }

        IDbPropertyValues CurrentValues { get; }

        IDbPropertyValues OriginalValues { get; }
    }

    public interface IDbPropertyValues
    {
        object this[string propertyName] { get; }

        void SetValues(object obj);
    }
}

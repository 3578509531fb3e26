/*
 * Entity Framework context that also serves IDbContext by exposing its configuration, entries and
 * sets through interface wrappers. It adds helpers that attach detached entities and set their
 * tracked state, so the next save updates or deletes them.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Infrastructure
{
    public class DbContextBase : DbContext, IDbContext
    {
        private IDbContextConfiguration _configuration;

        public DbContextBase(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            // The configuration wrapper is made once here and returned by every
            // IDbContext.Configuration access.
            _configuration = Configuration.ToInterface();
        }

        IDbContextConfiguration IDbContext.Configuration => _configuration;

        IDbEntityEntry<T> IDbContext.Entry<T>(T entity) => Entry(entity).ToInterface<T>();

        IDbSet<T> IDbContext.Set<T>() => Set<T>();

        public void AttachEntryCurrentValuesSetValues<T>(T entity, int? dbEntityVersion)
            where T : class, IModifyableType
        {
            // Version is swapped to dbEntityVersion only while attaching, so the recorded original
            // value is the database's version. The entity's own version is then restored and
            // copied into the current values before the entry is marked Modified.
            var version = entity.Version;
            entity.Version = dbEntityVersion;
            Set<T>().Attach(entity);
            var dbEntityEntry = Entry(entity);
            entity.Version = version;
            dbEntityEntry.CurrentValues.SetValues(entity);
            dbEntityEntry.State = EntityState.Modified;
        }

        public void AttachEntryCurrentValuesSetValues<T>(T entity)
            where T : class
        {
            Set<T>().Attach(entity);
            var dbEntityEntry = Entry(entity);
            dbEntityEntry.CurrentValues.SetValues(entity);
            dbEntityEntry.State = EntityState.Modified;
        }
        
        public bool AttachEntryDeleteChecked<T>(T entity)
            where T : ComplexType
        {
            Set<T>().Attach(entity);
            var dbEntityEntry = Entry(entity);

            // Reads the tracked IsDeleted value; an entity already marked deleted stays attached
            // and unchanged, and the method returns false.
            if (!(bool)dbEntityEntry.CurrentValues["IsDeleted"])
            {
                dbEntityEntry.State = EntityState.Deleted;

                return true;
            }

            return false;
        }

        public void EntryModified<T>(T entity)
            where T : class
        {
            Entry(entity).State = EntityState.Modified;
        }

        public void EntryDeleted<T>(T entity)
            where T : class
        {
            Entry(entity).State = EntityState.Deleted;
        }

        public void EntryCurrentValuesSetValues<T>(T entity, object obj)
            where T : class
        {
            // Values are copied from obj by property name, so obj can be any object whose matching
            // properties hold the new values.
            var dbEntityEntry = Entry(entity);
            dbEntityEntry.CurrentValues.SetValues(obj);
            dbEntityEntry.State = EntityState.Modified;
        }
    }
}

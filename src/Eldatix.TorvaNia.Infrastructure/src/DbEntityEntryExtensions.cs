/*
 * Wraps Entity Framework's typed DbEntityEntry behind IDbEntityEntry, exposing the entity, its
 * tracked state and its current and original property values through forwarding adapters.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Eldatix.TorvaNia.Infrastructure
{
    public static class DbEntityEntryExtensions
    {
        public static IDbEntityEntry<T> ToInterface<T>(this DbEntityEntry<T> entry) where T : class
        {
            return new DbEntityEntryWrapper<T>(entry);
        }

        private class DbEntityEntryWrapper<T> : IDbEntityEntry<T> where T: class
        {
            private readonly DbEntityEntry<T> _entry;

            public DbEntityEntryWrapper(DbEntityEntry<T> entry)
            {
                _entry = entry;
            }

            public T Entity => _entry.Entity;
            public EntityState State
            {
                get => _entry.State;
                // The wrapper writes directly to the tracked entry, so setting State changes how
                // the context treats the entity when it next saves.
                set => _entry.State = value;
            }
            /// <summary>
            /// A fresh values wrapper is created on every access; it holds the entry's own value
            /// set, so reads and SetValues act on the tracked values.
            /// </summary>
            public IDbPropertyValues CurrentValues => new DbPropertyValuesWrapper(_entry.CurrentValues);
            public IDbPropertyValues OriginalValues => new DbPropertyValuesWrapper(_entry.OriginalValues);

            private class DbPropertyValuesWrapper : IDbPropertyValues
            {
                private readonly DbPropertyValues _values;

                public DbPropertyValuesWrapper(DbPropertyValues values)
                {
                    _values = values;
                }

                public object this[string propertyName] => _values[propertyName];

                public void SetValues(object obj) => _values.SetValues(obj);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    /// <summary>
    /// Transfer storage over an in-memory collection. Written packages read the records from it;
    /// read packages collect every received record in the list (deleted ones included, marked by
    /// IsDeleted), replacing a record of the same id, for the commands that store them afterwards.
    /// A storage over a sequence that is no list can only be read.
    /// </summary>
    public class SynchronizationDataTransferStorage<T> : IDataTransferStorage<T> where T : class, IIdentifyableType
    {
        private readonly IEnumerable<T> _entities;
        private readonly IList<T> _list;

        public SynchronizationDataTransferStorage(IList<T> storage)
        {
            _entities = _list = storage;
        }

        public SynchronizationDataTransferStorage(IEnumerable<T> collection)
        {
            _entities = collection;
            _list = collection as IList<T>;
        }

        public T SetupInstance(IImportedInstance importedInstance)
        {
            return (T)importedInstance?.Instance;
        }

        public IQueryable<T> Get()
        {
            return _entities.AsQueryable();
        }

        public string[] GetIds()
        {
            return _entities.Select(x => x.Id).Distinct().ToArray();
        }

        public void Add(T instance)
        {
            Writable().Add(instance);
        }

        public bool Update(T instance, string id)
        {
            var list = Writable();
            var index = IndexOf(list, id);
            if (index < 0)
            {
                list.Add(instance);
            }
            else
            {
                list[index] = instance;
            }

            return true;
        }

        public bool Delete(T instance)
        {
            return Update(instance, instance.Id);
        }

        public int Count()
        {
            return _entities.Count();
        }

        private IList<T> Writable()
        {
            if (_list == null || _list.IsReadOnly)
            {
                throw new NotSupportedException("The synchronization storage can only be read.");
            }

            return _list;
        }

        private static int IndexOf(IList<T> list, string id)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] != null && list[i].Id == id)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}

/*
 * Adapts an IEntityService<T> to the data-transfer storage interface. Add, Update and Delete pass
 * straight to the service. Get and Count read the service's query, narrowed by GetPredicate when
 * one is set.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class DataTransferStorage<T> : IDataTransferStorage<T>
        where T : class, IIdentifyableType
    {
        private readonly IEntityService<T> _service;

        /// <summary>
        /// Applies only to Get and Count. GetIds queries the service without it, so it returns
        /// every distinct Id.
        /// </summary>
        public Expression<Func<T, bool>> GetPredicate { get; set; }

        public DataTransferStorage(IEntityService<T> service)
        {
            _service = service;
        }

        public IQueryable<T> Get()
        {
            IQueryable<T> result = _service.Get();

            if (GetPredicate != null)
                result = result.Where(GetPredicate);

            return result;
        }

        public string[] GetIds()
        {
            return _service.Get()
                .Select(x => x.Id)
                .Distinct()
                .ToArray();
        }

        public void Add(T instance)
        {
            _service.Add(instance);
        }

        public bool Update(T instance, string id)
        {
            return _service.Update(instance, id);
        }

        public bool Delete(T instance)
        {
            return _service.Delete(instance.Id);
        }

        public T SetupInstance(IImportedInstance importedInstance)
        {
            if (importedInstance == null) 
                return null;

            // The cast throws InvalidCastException when Instance is not a T, and a null Instance
            // returns null.
            return (T)importedInstance.Instance;
        }

        public int Count()
        {
            return Get().Count();
        }
    }
}

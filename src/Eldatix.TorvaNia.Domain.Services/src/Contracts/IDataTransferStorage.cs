/*
 * Declares storage for identifiable items used in data transfer: build one from an imported
 * instance, query, list ids, add, update, delete and count.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Domain.Services.Contracts
{
    public interface IDataTransferStorage<T> where T: IIdentifyableType
    {
        T SetupInstance(IImportedInstance importedInstance);
        IQueryable<T> Get();
        string[] GetIds();
        void Add(T instance);
        bool Update(T instance, string id);
        bool Delete(T instance);
        int Count();
    }
}

/*
 * Serves reads straight from a read-only repository, and GetMany turns the whole query into an
 * array.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Domain.Model;
    using Infrastructure;
    using Infrastructure.Data;
 

    public abstract class ReadOnlyService<T> : IReadOnlyService<T> where T : class, IIdentifyableType
    {
        protected readonly IReadOnlyRepository<T> ReadOnlyRepository;

        protected ReadOnlyService(IReadOnlyRepository<T> readOnlyRepository)
        {
            ReadOnlyRepository = readOnlyRepository;
        }

        public virtual IQueryable<T> Get()
        {
            return ReadOnlyRepository.Get();
        }
        
        public virtual IReadOnlyCollection<T> GetMany()
        {
            return Get().ToArray();
        }

        public virtual T Find(string id)
        {
            // Uses the repository's Find when it implements IFindSupportRepository. It falls back
            // to Get(id) when the repository does not, or when Find returns null.
            var t = ReadOnlyRepository as IFindSupportRepository<T>;
            T instance = t?.Find(id);
            return instance ?? ReadOnlyRepository.Get(id);
        }
    }
}

/*
 * Returns the repository's document query narrowed to rows with ShowOnSfi set. Because Where only
 * extends the IQueryable, nothing runs until the caller enumerates it, and callers can add further
 * operators.
 */
using System.Linq;
using System.Linq.Expressions;

using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUseDocumentService : IDailyUseDocumentService
    {
        private readonly IDocumentRepository _repository;

        public DailyUseDocumentService(IDocumentRepository repository)
        {
            _repository = repository;
        }

        public IQueryable<Document> Get()
        {
            return _repository.Get().Where(x => x.ShowOnSfi);
        }
    }
}

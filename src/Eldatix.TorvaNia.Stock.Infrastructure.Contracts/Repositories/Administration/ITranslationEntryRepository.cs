using System.Linq;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by TranslationEntryDbRepository.
    /// </summary>
    public interface ITranslationEntryRepository
    {
        IQueryable<TranslationEntry> Get();

        TranslationEntry Get(string cultureCode, string translation);

        TranslationEntry Add(string cultureCode, string translation);

        TranslationEntry Find(string id);
    }
}

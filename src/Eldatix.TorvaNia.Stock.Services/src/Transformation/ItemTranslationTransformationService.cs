/*
 * Converts item translations between the client shape, which carries culture code and text inline,
 * and the stored shape, which points at a shared translation entry by its internal id. The inbound
 * direction may write a new entry to the repository, while the outbound direction only builds a
 * query projection.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Transformation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Services.Transformation
{
    public class ItemTranslationTransformationService : IItemTranslationTransformationService
    {
        private readonly ITranslationEntryRepository _translationEntryRepository;

        public ItemTranslationTransformationService(ITranslationEntryRepository translationEntryRepository)
        {
            _translationEntryRepository = translationEntryRepository;
        }

        public ItemTranslation Transform(ClientItemTranslation itemTranslation)
        {
            // Texts are shared. An entry matching culture code and text is reused, and one is
            // added only when Get returns null, so two items with the same text in one culture
            // point at the same entry.
            var translationEntry = _translationEntryRepository.Get(itemTranslation.CultureCode,
                                       itemTranslation.Translation)
                                   ?? _translationEntryRepository.Add(itemTranslation.CultureCode,
                                       itemTranslation.Translation);

            return new ItemTranslation
            {
                Id = itemTranslation.Id,
                Version = itemTranslation.Version,
                ItemId = itemTranslation.ItemId,
                TranslationEntryInternalId = translationEntry.InternalId
            };
        }

        public IQueryable<ClientItemTranslation> Transform(IQueryable<ItemTranslation> translations)
        {
            // Select on the IQueryable builds an expression instead of running at once, so the
            // caller can still filter or page the query before it executes.
            return translations.Select(x => new ClientItemTranslation
            {
                Id = x.Id,
                Version = x.Version,
                InternalId = x.InternalId,
                LastModified = x.LastModified,
                ItemId = x.ItemId,
                CultureCode = x.TranslationEntry.CultureCode,
                Translation = x.TranslationEntry.Translation
            });
        }
    }
}

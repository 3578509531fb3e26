/*
 * Sets up synchronization of ItemTranslation records. Storage, validator and type name go to the
 * base configuration, followed by both item ids and the internal id of the translation entry.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Translations
{
    public class ItemTranslationConfiguration : SynchronizationEntityConfiguration<ItemTranslation>
    {
        public ItemTranslationConfiguration(IDataTransferStorage<ItemTranslation> service, IEntityValidationService<ItemTranslation> validator)
            : base(service, validator, typeof(ItemTranslation).Name)
        {
            this.HasProperty(x => x.ItemInternalId);
            this.HasProperty(x => x.ItemId);
            this.HasProperty(x => x.TranslationEntryInternalId);
        }
    }
}

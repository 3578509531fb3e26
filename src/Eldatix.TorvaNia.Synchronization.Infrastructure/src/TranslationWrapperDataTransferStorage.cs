/*
 * Adapts storage of TranslationEntry records so that it serves TranslationWrapper objects. Reads
 * wrap each stored entry in a new TranslationEntryEntityWraper and TranslationWrapper. Writes
 * unwrap back to Item.TranslationEntity before calling the inner storage, so every wrapper passed
 * in needs a non-null Item and entry.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Translations;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    public class TranslationWrapperDataTransferStorage : IDataTransferStorage<TranslationWrapper>
    {
        public TranslationWrapperDataTransferStorage(IDataTransferStorage<TranslationEntry> storage)
        {
            this.Storage = storage;
        }

        public IDataTransferStorage<TranslationEntry> Storage { get; private set; }

        public IQueryable<TranslationWrapper> Get()
        {
            // The projection is deferred, as with any IQueryable, so the wrappers are created when
            // the result is enumerated. Each enumeration produces new wrapper objects.
            return this.Storage.Get().Select(entity => new TranslationWrapper(new TranslationEntryEntityWraper(entity)));
        }

        public string[] GetIds()
        {
            // Ids come from the stored entries themselves, not from the wrapper's Id member.
            // Distinct collapses duplicates, for example entries with ids a, a and b give two ids,
            // and an empty storage gives an empty array.
            return this.Storage.Get().Select(x => x.Id).Distinct().ToArray();
        }

        public void Add(TranslationWrapper instance)
        {
            this.Storage.Add(instance.Item.TranslationEntity);
        }

        public bool Update(TranslationWrapper instance, string id)
        {
            return this.Storage.Update(instance.Item.TranslationEntity, id);
        }

        public bool Delete(TranslationWrapper instance)
        {
            return this.Storage.Delete(instance.Item.TranslationEntity);
        }

        public TranslationWrapper SetupInstance(IImportedInstance importedInstance)
        {
            // The cast through object lets a generic Instance be converted. It throws
            // InvalidCastException if Instance holds anything other than a TranslationWrapper, and
            // returns null if Instance is null.
            return (TranslationWrapper)(object)importedInstance.Instance;
        }

        public int Count()
        {
            return this.Storage.Count();
        }
    }
}

/*
 * An Entity that carries one TranslationEntry. It is set only through the constructor, and the
 * parameterless constructor leaves it null.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Translations
{
    public class TranslationEntryEntityWraper : Entity
    {
        public TranslationEntryEntityWraper()
        {
        }

        public TranslationEntryEntityWraper(TranslationEntry translationEntity)
        {
            this.TranslationEntity = translationEntity;
        }

        public TranslationEntry TranslationEntity { get; private set; }
    }
}

/*
 * Links one item to one translation entry, using integer keys, the item's string id and navigation
 * properties to both sides.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class ItemTranslation : Entity
    {
        public int ItemInternalId {get;set;}
        public string ItemId {get;set;}
        public virtual Item Item {get;set;}
        public int TranslationEntryInternalId {get;set;}
        public virtual TranslationEntry TranslationEntry {get;set;}

        public override string ToString()
        {
            // Shows the entry's internal integer key, not a string id.
            return string.Format("ItemTranslation(id={0},itemId={1},translationId={2})",Id,ItemId,TranslationEntryInternalId);
        }
    }
}

/*
 * A collection that keeps each item's back-reference to its owner in step with membership. The
 * setter callback gets the owner when an item enters and null when an item leaves, whether by
 * insert, replace, remove or clear.
 */
using System;
using System.Collections.ObjectModel;

namespace Eldatix.CD.Manager.ModuleScripts
{
    internal class Collection<TOwner, TItem> : Collection<TItem>
        where TOwner : class
    {
        private readonly TOwner _owner;
        private readonly Action<TItem, TOwner> _setter;

        public Collection(TOwner owner, Action<TItem, TOwner> setter)
        {
            _owner = owner;
            _setter = setter;
        }

        protected override void InsertItem(int index, TItem item)
        {
            base.InsertItem(index, item);
            _setter(item, _owner);
        }

        protected override void RemoveItem(int index)
        {
            // The item is detached before the base removal, because this[index] must still address
            // the item being removed.
            _setter(this[index], null);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, TItem item)
        {
            // On replacement, the old item loses its owner before it is overwritten, and only then
            // is the new item linked.
            _setter(this[index], null);
            base.SetItem(index, item);
            _setter(item, _owner);
        }

        protected override void ClearItems()
        {
            // Owners are cleared while the items are still in the list, because base.ClearItems
            // empties it.
            for (var i = 0; i < Count; i++)
            {
                _setter(this[i], null);
            }

            base.ClearItems();
        }
    }
}

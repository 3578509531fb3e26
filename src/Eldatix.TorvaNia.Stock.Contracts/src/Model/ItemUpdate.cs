/*
 * Pairs an item id with a dictionary from property names to new values.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Model
{
    public class ItemUpdate
    {
        public string Id { get; set; }

        public IDictionary<string, object> ItemProperties { get; set; }
    }
}

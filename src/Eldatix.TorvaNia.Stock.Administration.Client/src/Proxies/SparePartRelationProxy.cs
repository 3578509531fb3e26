/*
 * Links an item to a spare part with a quantity and positions text. A new instance starts with an
 * empty-string Id and Version 1.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class SparePartRelationProxy
    {
        public string Id { get; set; } = string.Empty;

        public int Version { get; set; } = 1;

        public string ItemId { get; set; }

        public string SparePartId { get; set; }

        public int Quantity { get; set; }

        public string Positions { get; set; }
    }
}

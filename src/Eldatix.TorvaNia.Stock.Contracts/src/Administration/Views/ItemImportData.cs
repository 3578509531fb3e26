/*
 * Pairs an item id with an order code for import.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class ItemImportData
    {
        public String ItemId { get; set; }
        public String OrderCode { get; set; }
    }
}

/*
 * Restock entry without order, plus its serial numbers and item action list id.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemRestockQuantity : ItemRestockWithoutOrderView
    {
        public ICollection<string> SerialNumbers { get; set; }
        public string ItemActionListId { get; set; }
    }
}

/*
 * Groups the items to pick under one transaction id.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class TransactionPickList
    {
        public string TransactionId { get; set; }
        public IEnumerable<PickItem> Entities { get; set; }
    }
}

/*
 * Collects one OperationTransaction per dispensing result and serialises the collected list to a
 * JSON array string with Newtonsoft.Json. Every record carries the fixed Id "NorteTorAdapter".
 * Clear empties the list in place so that the object can be reused.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class PickTransactions
    {
        private List<OperationTransaction> _operationTransactions;

        public PickTransactions()
        {
            _operationTransactions = new List<OperationTransaction>();
        }

        public void AddTransaction(int? qtyDispensed, string locationId, string locationRule, int customerId, string storageDeviceId)
        {
            _operationTransactions.Add(new OperationTransaction()
            {
                Id = "NorteTorAdapter",
                CustomerId = customerId,
                StorageDeviceId = storageDeviceId,
                QtyDispensed = qtyDispensed,
                StockLocationId = locationId,
                LocationRule = locationRule
            });
        }

        /// <summary>
        /// Returns a JSON string, or null rather than "[]" when nothing has been added.
        /// </summary>
        public object GetContextData()
        {
            if (!IsEmpty)
                return JsonConvert.SerializeObject(_operationTransactions.ToArray());            

            return null;
        }

        public bool IsEmpty
        {
            get { return _operationTransactions == null || _operationTransactions.Count() == 0; }
        }

        public void Clear()
        {
            _operationTransactions?.Clear();
        }
    }
}

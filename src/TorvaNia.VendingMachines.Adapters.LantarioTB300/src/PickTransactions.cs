/*
 * Collects one OperationTransaction per dispense and hands them out as a JSON array string for
 * context data. Callers add records, read them with GetContextData, and call Clear to start over,
 * because reading does not remove them.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.LantarioTB300
{
    class PickTransactions
    {
        private List<OperationTransaction> _operationTransactions;

        public PickTransactions()
        {
            _operationTransactions = new List<OperationTransaction>();
        }

        /// <summary>
        /// Every record carries the fixed Id "LantarioTB300Adapter", and qtyDispensed may be null.
        /// </summary>
        public void AddTransaction(int? qtyDispensed, string locationId, string locationRule, int customerId, string storageDeviceId)
        {
            _operationTransactions.Add(new OperationTransaction
            {
                Id = "LantarioTB300Adapter",
                CustomerId = customerId,
                StorageDeviceId = storageDeviceId,
                QtyDispensed = qtyDispensed,
                StockLocationId = locationId,
                LocationRule = locationRule,
            });
        }

        /// <summary>
        /// Returns a JSON string of the records in insertion order, or null when there are none, so
        /// callers get null rather than "[]".
        /// </summary>
        public object GetContextData()
        {
            if (!IsEmpty)
            {
                return JsonConvert.SerializeObject(_operationTransactions.ToArray());
            }
            return null;
        }

        public bool IsEmpty => _operationTransactions == null || _operationTransactions.Count() == 0;

        public void Clear()
        {
            _operationTransactions?.Clear();
        }
    }
}

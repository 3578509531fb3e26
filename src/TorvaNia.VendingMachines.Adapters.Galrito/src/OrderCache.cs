/*
 * Keeps an in-memory list of order records, at most one per order id as long as Update is the only
 * way records are added. Update adds a record from a pick order the first time its id is seen,
 * then copies in the latest status. The query members read that list, and their status checks rely
 * on the declared order of OrderStatus values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace TorvaNia.VendingMachines.Adapters.Galrito
{
    internal class OrderCache
    {
        private List<OrderRecord> _orders = new List<OrderRecord>();

        public bool HasAtPlace(int orderId)
        {
            // True once the order's status is NewOrder or any status declared after it.
            return _orders.Any(x => x.Id == orderId && x.Status >= OrderStatus.NewOrder);
        }

        public bool HasTaskDone(int orderId)
        {
            // An empty cache counts as done, so this returns true for any id when nothing is
            // tracked.
            return _orders.Count() == 0 || 
                _orders.Any(x => x.Id == orderId && x.Status >= OrderStatus.Done);
        }

        public bool HasState(int orderId, OrderStatus[] requiredStatuses)
        {
            return _orders.Any(x => x.Id == orderId && requiredStatuses.Contains(x.Status));
        }

        public bool Exists(int orderId)
        {
            return _orders.Any(x => x.Id == orderId);
        }

        public bool IsEmty
        { 
            get { return !_orders.Any(); } 
        }

        public int Count
        {
            get { return _orders.Count(); }
        }

        public OrderRecord Current
        {
            get { return _orders.FirstOrDefault(); }
        }

        public void Clear()
        {
            _orders.Clear();
        }

        public void Remove(int orderId)
        {
            _orders.RemoveAll(x => x.Id == orderId);
        }

        public void Update(PickOrder pickOrder)
        {
            if(!_orders.Any(x => x.Id == pickOrder.Id))
            {
                _orders.Add(OrderRecord.FromPickOrder(pickOrder));
            }

            // Runs for both new and known ids, so an existing record gets only its status
            // refreshed and keeps the other fields from its first copy.
            _orders.First(x => x.Id == pickOrder.Id).Status = pickOrder.Status;
        }
    }
}

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Galrito.CompactTalk.Framework.ERP;
using Galrito.CompactTalk.Framework.Services;
using Galrito.CompactTalk.Framework.Configuration;
using Galrito.CompactTalk.Framework.Logging;
using Microsoft.Win32;


namespace Galrito.CompactTalk.Framework.OrderManagement
{
    /// <summary>
    /// An abstract implementation of a storage provider, a storage provider
    /// is used by the OrderManager to provide store and re-read the the pick orders. 
    /// After implementing the StorageProvider it should be registered in the source 
    /// code of Order Manager, latterly the storage provider will also provide configu-
    /// ration data.
    /// </summary>
    public abstract class StorageProvider : BasicService
    {
        public StorageProvider(BasicService owner, string id)
            : base(owner, id)
        {
       
        }

        /// <summary>
        /// Conects to the order storage engine.
        /// </summary>
        public abstract bool Connect();

        /// <summary>
        /// Disconnects from the order storage engine.
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Reads ALL the pick orders from the storage engine and maps
        /// them to the given row array.
        /// </summary>
        public abstract bool Fill(List<PickOrder> rows);

        /// <summary>
        /// Reads ALL the pick orders for one specific elevator from the 
        /// storage engine and maps them to the given row array.
        /// </summary>
        public abstract bool Fill(string elevatorId, List<PickOrder> rows);

        /// <summary>
        /// Adds a new pick order to the storage engine. If successful the 
        /// Id attribute of the order is updated with the apropriate value.
        /// </summary>
        public abstract bool AddOrder(PickOrder order);

        /// <summary>
        /// A more effective way to add many orders at once
        /// </summary>
        public abstract bool AddOrderBatch(PickOrder[] order);

        /// <summary>
        /// Updates an order in the storage engine.
        /// </summary>
        public abstract bool UpdateOrder(PickOrder order);
        
        /// <summary>
        /// Removes a pick order from the storage engine.
        /// </summary>
        public abstract bool DeleteOrder(PickOrder order);

        /// <summary>
        /// Removes all the orders for a particular elevator.
        /// </summary>
        public abstract bool DeleteOrdersByElevator(string elevatorId);

        /// <summary>
        /// Removes all orders for an elevator and service opening.
        /// </summary>
        public abstract bool DeleteOrdersByElevatorAndOpening(string elevatorId, int opening);

        /// <summary>
        /// Set the order status .
        /// </summary>
        public abstract bool SetOrderStatus(long orderId, OrderStatus status, DateTime timestamp);

        /// <summary>
        /// Removes all orders that meets the given SQL condition
        /// </summary>
        public abstract int[] DeleteOrdersByCondition(string condition);

        /// <summary>
        /// true if history enabled, get the order object from the archive.
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public abstract PickOrder GetHistoricalOrder(int orderId);

        /// <summary>
        /// The initial value must stay equal to the DefaultValue attribute below. The attribute
        /// only tells the property grid which value counts as default; it does not set the field.
        /// </summary>
        private int m_DaysToKeepHistory = 14;
        [Category("Misc"),
        Browsable(true),
        DefaultValue(14)]
        public int DaysToKeepHistory
        {
            get
            {
                return m_DaysToKeepHistory;
            }
            set
            {
                m_DaysToKeepHistory = value;
            }
        }


        /// <summary>
        /// Gets the next unique order id.
        /// </summary>
        /// <returns>The next unique order id.</returns>
        /// <remarks>This implutation uses the registry to store the last used unique id,
        /// if not set id number 100 will be return. Overrite this class if you want to
        /// change this behaviour in order to uphold your own referance systen epr system.
        /// </remarks>
        public virtual int GetNextId()
        {
            // Registry.GetValue returns null only when the key is absent; if the key exists but
            // LastUsedId does not, it returns the supplied 100. In that case the code continues
            // and hands out 101.
            object val = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Galrito Lagersystem AB\\Compact Talk v2", "LastUsedId", 100);
            
            if (val == null)
            {
                // Creates the key and seeds it, so the first id ever issued is 100.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Galrito Lagersystem AB\\Compact Talk v2", "LastUsedId", 100);
                return 100;
            }

            int nextId;
            // SetValue with an int stores a DWORD, read back as int and narrowed to short. The
            // sequence therefore runs 100..32767 and then wraps: 32766 gives 32767, and 32767
            // gives 100.
            short lastUsedId = (short)(int)val;
            if (lastUsedId == short.MaxValue) {
                nextId = 100;
            } else {
                nextId = lastUsedId + 1;
            }

            // Persisting the new value makes the next call continue from it. The key is under
            // HKEY_CURRENT_USER, so each Windows account keeps its own sequence.
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Galrito Lagersystem AB\\Compact Talk v2", "LastUsedId", nextId);
            
            return nextId;
        }
    }
}

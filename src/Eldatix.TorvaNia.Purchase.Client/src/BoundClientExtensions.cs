/*
 * Narrows an OData query of purchase orders either by the stock and devices in a scheduled script
 * or to open statuses. FilterFrom adds a stock filter and an OR-combined device filter, and
 * ODataExpressionOr builds that OR chain with a ref flag that handles the first device on its own.
 */
using static Eldatix.TorvaNia.Purchase.Client.PurchaseClient;
using System;
using System.Linq;
using Simple.OData.Client;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Purchase.Client
{
    internal static class BoundClientExtensions
    {
        public static IBoundClient<PurchaseOrder> FilterFrom(this IBoundClient<PurchaseOrder> boundClient, ScheduledScript script)
        {
            if (script.Stocks.Any())
            {
                // Single throws when the script holds more than one stock, so this step accepts
                // only a one-stock script.
                string stockId = script.Stocks.Single().StockId;
                boundClient = boundClient.Filter(x => x.StockId == stockId);
            }

            if (script.Devices != null && script.Devices.Any())
            {
                bool first = true;
                // Each device adds a clause that also matches orders with no device, so unassigned
                // orders pass for any listed device; the seed is null, and the shared first flag
                // makes the first clause stand alone.
                var filterDevices = script.Devices
                    .Select(d => d.DeviceId)
                    .Aggregate<string, ODataExpression<PurchaseOrder>>(null, (current, deviceId) => ODataExpressionOr(current, new ODataExpression<PurchaseOrder>(order => 
                        order.DeviceId == null || order.DeviceId == deviceId), ref first));
                boundClient = boundClient.Filter(filterDevices);
            }
            return boundClient;
        }
        
        /// <summary>
        /// Only New, Suggested and Active count as open.
        /// </summary>
        public static IBoundClient<PurchaseOrder> FilterOpened(this IBoundClient<PurchaseOrder> boundClient)
        {
            return boundClient.Filter(x => x.Status == OrderStatus.New ||
                x.Status == OrderStatus.Suggested || x.Status == OrderStatus.Active);
        }

        public static ODataExpression<T> ODataExpressionOr<T>(ODataExpression<T> filterLeft, ODataExpression<T> filterRight,  ref bool first) where T : class
        {
            if (first)
            {
                first = false;
                return filterRight;
            }
            else {
                var l = filterLeft;
                if (l)
                {
                    return l;
                }
                else
                    return filterLeft | filterRight;
            }
        }
    }
}

/*
 * Pairs an order id with the date that order is expected.
 */
using System;


namespace Eldatix.TorvaNia.Purchase.Client
{
    public class LateOrderProxy
    {
        public string OrderId { get; set; }
        public DateTimeOffset ExpectedDate { get; set; }
    }
}

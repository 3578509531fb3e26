/*
 * A sealed holder for one stock transaction, with settable properties only. The user appears both
 * as flat EmployeeId and UserName strings and as a nested UserInfo object, and nothing here keeps
 * the two in step.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Integration
{
    public sealed class StockTrajectoryTransaction
    {
        public string Id { get; set; }
        public int CustomerId { get; set; }
        public string StorageDeviceId { get; set; }
        public string TransactionType { get; set; }
        public string ProductSku { get; set; }
        public int? QtyDispensed { get; set; }
        public string EmployeeId { get; set; }
        public string UserName { get; set; }
        public DateTime ActionDTM { get; set; }
        public DateTime CreateDTM { get; set; }
        public UserInfo UserInfo { get; set; }
        public string TransactionId { get; set; }
        public string FlowType { get; set; }
    }
}

using System;

namespace Eldatix.TorvaNia.Integration.Apex
{
    /// <summary>
    /// A dispense transaction of an Apex device, sent on the bus as JSON with content type
    /// "TrajectoryTransaction".
    /// </summary>
    public sealed class TrajectoryTransaction
    {
        public string Id { get; set; }
        public string SiteId { get; set; }
        public int CustomerId { get; set; }
        public string StorageDeviceId { get; set; }
        public string TransactionType { get; set; }
        public int PositionNum { get; set; }
        public string ProductSku { get; set; }
        public int? QtyDispensed { get; set; }
        public string EmployeeId { get; set; }
        public string UserName { get; set; }
        public DateTime ActionDTM { get; set; }
        public DateTime CreateDTM { get; set; }
    }
}

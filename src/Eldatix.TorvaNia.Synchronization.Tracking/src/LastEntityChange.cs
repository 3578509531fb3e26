using System;

namespace Eldatix.TorvaNia.Synchronization.Tracking
{
    /// <summary>
    /// The latest change of one entity type for one customer and device; Id is
    /// "customerId/deviceId:entityName".
    /// </summary>
    public class LastEntityChange
    {
        public string Id { get; set; }

        public int? CustomerId { get; set; }

        public string DeviceId { get; set; }

        public string EntityName { get; set; }

        public DateTimeOffset EntityLastModified { get; set; }

        public DateTimeOffset LastModified { get; set; }

        public int Version { get; set; }
    }
}

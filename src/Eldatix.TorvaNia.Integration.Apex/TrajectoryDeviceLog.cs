namespace Eldatix.TorvaNia.Integration.Apex
{
    /// <summary>
    /// A device log entry of an Apex device, sent on the bus as JSON with content type
    /// "TrajectoryDeviceLog".
    /// </summary>
    public sealed class TrajectoryDeviceLog
    {
        public string LogId { get; set; }
        public string SiteId { get; set; }
        public int CustomerId { get; set; }
        public string StorageDeviceId { get; set; }
        public string LogType { get; set; }
        public int? PositionNum { get; set; }
        public string ProductSku { get; set; }
        public string UserName { get; set; }
    }
}

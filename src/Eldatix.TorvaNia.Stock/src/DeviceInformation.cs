/*
 * Holds a device's reported state: its status, operating system, hardware, proxy and MAC address,
 * its application version, optional synchronization and heartbeat timestamps, synchronization
 * flags, and remote control information with its status. It links to its Device through DeviceId
 * and the virtual navigation property.
 */
using System;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class DeviceInformation : Entity
    {
        public string DeviceId { get; set; }

        public virtual Device Device { get; set; }

        public DeviceStatus Status { get; set; }

        public string OperatingSystem { get; set; }

        public string HardwareInfo { get; set; }

        public string Proxy { get; set; }

        public string MacAddress { get; set; }

        public string ApplicationVersion { get; set; }

        /// <summary>
        /// This property, the timestamps below and IsSynchronizationInProgress carry
        /// ChangeTrackingIgnore, while IsSynchronizationDelayed and the descriptive fields do not.
        /// </summary>
        [ChangeTrackingIgnore]
        public DateTimeOffset? LastSynchronizedOn { get; set; }

        [ChangeTrackingIgnore]
        public DateTimeOffset? LatestLastSynchronizedOn { get; set; }

        [ChangeTrackingIgnore]
        public DateTimeOffset? SfiChangesLastSynchronizedOn { get; set; }

        [ChangeTrackingIgnore]
        public DateTimeOffset? ApChangesLastSynchronizedOn { get; set; }

        [ChangeTrackingIgnore]
        public DateTimeOffset? LastHeartbeatOn { get; set; }

        [ChangeTrackingIgnore]
        public DateTimeOffset? LastSfiChangeOn { get; set; }

        [ChangeTrackingIgnore]
        public bool IsSynchronizationInProgress { get; set; }

        public bool IsSynchronizationDelayed { get; set; }

        public string RemoteControlInformation { get; set; }

        public RemoteControlInformationStatus RemoteControlInformationStatus { get; set; }
    }
}

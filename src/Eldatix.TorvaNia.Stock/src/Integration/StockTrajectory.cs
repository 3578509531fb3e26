/*
 * Three sealed data classes that hold only settable auto-properties and no logic. Each one carries
 * CustomerId, StorageDeviceId, ProductSku, ActionDTM and CreateDTM. They differ only in their
 * quantity fields: a nullable CurrentQty, or CurrentQty plus InvAdjustedQty and LocationStatus, or
 * no quantity at all.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Integration
{
    public sealed class TrajectoryLowQuantityNotification
    {
        public int CustomerId { get; set; }

        public string StorageDeviceId { get; set; }

        public string ProductSku { get; set; }

        public int? CurrentQty { get; set; }

        public DateTime ActionDTM { get; set; }

        public DateTime CreateDTM { get; set; }
    }

    public sealed class TrajectoryQuantityChangedNotification
    {
        /// <summary>
        /// Each constant's value equals its name, but nothing in this class ties either one to
        /// LocationStatus or checks that property against them.
        /// </summary>
        public const string NOTTAUGHT = "NOTTAUGHT";
        public const string NOTCALIBRATED = "NOTCALIBRATED";

        public int CustomerId { get; set; }

        public string StorageDeviceId { get; set; }

        public string ProductSku { get; set; }

        public int? InvAdjustedQty { get; set; }

        public int? CurrentQty { get; set; }

        public string LocationStatus { get; set; }

        public DateTime ActionDTM { get; set; }

        public DateTime CreateDTM { get; set; }
    }

    public sealed class ZeroQuantityTakenNotification
    {
        public int CustomerId { get; set; }

        public string StorageDeviceId { get; set; }

        public string ProductSku { get; set; }

        public DateTime ActionDTM { get; set; }

        public DateTime CreateDTM { get; set; }
    }
}

/*
 * Carries the same service or calibration fields as ServiceCalibrationInfoProxy, with Type as a
 * string and an extra RestockFromServiceAs string. Id defaults to an empty string.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ServiceCalibrationProxy
    {
        public string Id { get; set; } = string.Empty;

        public int Version { get; set; }

        public string Type { get; set; }

        public string ServiceVendorId { get; set; }

        public TimeSpecificationProxy TimeInterval { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        public TimePeriodProxy LeadTime { get; set; }

        public TimePeriodProxy TimeAfterFirstUse { get; set; }

        /// <summary>
        /// Non-nullable, so an unset count reads as 0. In ServiceCalibrationInfoProxy it is int?
        /// instead.
        /// </summary>
        public int NumberOfTimesUsed { get; set; }

        public TimeSpecificationProxy TimePicked { get; set; }

        public decimal? Price { get; set; }

        public string Code { get; set; }

        public int? MinQuantityForService { get; set; }

        public string RestockFromServiceAs { get; set; }
    }
}

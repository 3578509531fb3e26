/*
 * Carries a service or calibration setting: vendor, interval, due date, lead time, use-based
 * limits, price and code. Id starts as an empty string rather than null. Type is the ServiceType
 * enum, whereas ServiceCalibrationProxy keeps it as a string.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;
using System;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ServiceCalibrationInfoProxy
    {
        public string Id { get; set; } = string.Empty;

        public int Version { get; set; }

        public ServiceType? Type { get; set; }

        public string ServiceVendorId { get; set; }

        public TimeSpecificationProxy TimeInterval { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        public TimePeriodProxy LeadTime { get; set; }

        public TimePeriodProxy TimeAfterFirstUse { get; set; }

        /// <summary>
        /// Nullable here, so an unset count stays null. ServiceCalibrationProxy uses a plain int.
        /// </summary>
        public int? NumberOfTimesUsed { get; set; }

        public TimeSpecificationProxy TimePicked { get; set; }

        public decimal? Price { get; set; }

        public string Code { get; set; }

        public int? MinQuantityForService { get; set; }
    }
}

using System;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Service rules for an Item: type, vendor, interval, lead time, usage and picked-time limits,
    /// tool life, price and restock mode. Every limit is optional.
    /// </summary>
    public class ServiceCalibration : Entity
    {    
        public virtual Item Item { get; set; }

        public ServiceType? Type { get; set; }

        public string ServiceVendorId { get; set; }

        //What is the recommended time between services
        public TimeSpecification TimeInterval { get; set; }

        //Obsolete, usage of the DueDate has been replaced with TargetServiceDate on the serialized item instance.
        [Obsolete("Obsolete, usage of the DueDate has been replaced with TargetServiceDate on the serialized item instance.")]
        public DateTimeOffset? DueDate { get; set; }

        //Send to service x days before
        public TimePeriod LeadTime { get; set; }

        //What is the recommended time before a service is needed
        public TimePeriod TimeAfterFirstUse { get; set; }

        /// <summary>
        /// Nullable: no usage-count rule when null.
        /// </summary>
        public int? NumberOfTimesUsed { get; set; }

        public TimeSpecification TimePicked { get; set; }

        public decimal? Price { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Nullable: no minimum batch for service when null.
        /// </summary>
        public int? MinQuantityForService { get; set; }

        public ToolLifeDefinition ToolLife { get; set; }

        public RestockFromService? RestockFromServiceAs { get; set; }
    }
}

using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Defines assignment between a Vendor and script
    /// </summary>
    public class VendorScheduledScriptAssignment : Entity
    {
        /// <summary>
        /// Gets or sets Vendor id
        /// </summary>
        public string VendorId { get; set; }

        /// <summary>
        /// Gets or sets ScheduledScript string id
        /// </summary>
        public string ScheduledScriptId { get; set; }

        /// <summary>
        /// Gets or sets for bulk actions. Contains id of the orderer row in SQL table, but not the global GUID
        /// </summary>
        [IgnoreDataMember]
        public int ScheduledScriptInternalId { get; set; }

        /// <summary>
        /// Gets or sets script it self
        /// </summary>
        public ScheduledScript ScheduledScript { get; set; }
    }
}

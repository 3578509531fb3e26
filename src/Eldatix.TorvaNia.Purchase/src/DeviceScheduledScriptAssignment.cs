using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Defines assignment between a Device and script
    /// </summary>
    public class DeviceScheduledScriptAssignment : Entity
    {
        /// <summary>
        /// Gets or sets Device id
        /// </summary>
        public string DeviceId { get; set; }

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
        public virtual ScheduledScript ScheduledScript { get; set; }
    }
}

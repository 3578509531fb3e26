using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
    /// <summary>
    /// Defines assignment between a Stock and script
    /// </summary>
    public class StockScheduledScriptAssignment : Entity
    {
        /// <summary>
        /// Gets or sets Stock id
        /// </summary>
        public string StockId { get; set; }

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

        /// <summary>
        /// Converts to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Null ids print as empty text. For example, StockId "S1" with no script id gives
            // "StockScheduledScriptAssignment(StockId=S1,ScheduledScriptId=".
            return "StockScheduledScriptAssignment(StockId=" + StockId + ",ScheduledScriptId=" + ScheduledScriptId;
        }
    }
}

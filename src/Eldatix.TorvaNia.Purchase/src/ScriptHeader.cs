using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Purchase.Lookups;
using Eldatix.TorvaNia.Domain.Model.Tracking;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
    /// Represents common settings for a scheduled order script.
	/// </summary>
	public abstract class ScriptHeader : Entity
	{
        /// <summary>
        /// Gets or sets name of the script.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets type of the script.
        /// </summary>
        public ScheduledScriptTypes Type { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether the script is enabled (currently active) or disabled.
        /// </summary>
        public Boolean IsActive { get; set; }

        /// <summary>
        /// Gets or sets time the script was last ran.
        /// </summary>
        [ChangeTrackingIgnore]
        public DateTimeOffset? LastRun { get; set; }
        
        /// <summary>
        /// Gets or sets override for Stock setting value
        /// </summary>
        public Boolean? HasCreateOrderForStockVendorCombination { get; set; }

        /// <summary>
        /// Gets or sets override for Stock and Vendor settings value
        /// </summary>
        public Boolean? HasCreateOrderAsSuggested { get; set; }

        /// <summary>
        /// Gets a lag which indicates whether the script has custom entity prefix.
        /// </summary>
        public Boolean HasOrderIdPrefix { get; set; }

        /// <summary>
        /// Gets or sets a value of custom prefix with which the order will be created.
        /// </summary>
        public String OrderIdPrefix { get; set; }

        /// <summary>
        /// Gets a flag which indicates whether the script has custom ShipToId set.
        /// </summary>
        public Boolean HasCustomShipToId { get; set; }

        /// <summary>
        /// Gets or sets a value of custom ShipToId with which the order will be send to IFS.
        /// </summary>
        public string CustomShipToId { get; set; }
        
        /// <summary>
        /// Gets a flag which indicates whether the script has found custom CustomerNumber set.
        /// </summary>
        public Boolean HasCustomCustomerNumber { get; set; }
        
        /// <summary>
        /// Gets or sets a value of custom CustomerNumber with which the order will be send to IFS.
        /// </summary>
        public string CustomCustomerNumber { get; set; }
	}


}

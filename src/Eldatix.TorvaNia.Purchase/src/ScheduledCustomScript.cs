using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Purchase.Lookups;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Scheduled Custom Script model
	/// </summary>
	public class ScheduledCustomScript : ScriptHeader, IAuthorizedEntity<ScheduledCustomScriptAcl>
	{
		/// <summary>
		/// How the sending of orders will be handled
		/// </summary>
		public SendOptions SendOptions { get; set; }
		
		/// <summary>
		/// Confirmation option
		/// </summary>
		public ScheduledScriptWhen? OrderWhen { get; set; }

		/// <summary>
		/// Confirmation option
		/// </summary>
		public ScheduledScriptIs? OrderIs { get; set; }

		/// <summary>
		/// Confirmation option
		/// </summary>
		public ScheduledScriptThen? OrderThen { get; set; }
				
		/// <summary>
		/// Filtering items based on the quantity per item in the services configuration
		/// The quantity configured here will be the minimum quantity included per item in a request for servics to the supplier
		/// </summary>
		public int? ServiceMinimalQuantity { get; set; }

		/// <summary>
		/// Filter
		/// </summary>
		public ScheduledCustomScriptAdvancedFilter Filter { get; set; }

		/// <summary>
		/// Filters
		/// </summary>
		[IgnoreDataMember]
		public virtual ICollection<ScheduledCustomScriptFilter> Filters { get; set; }

		/// <summary>
		/// A scheduling object that attached to ScheduledScript
		/// </summary>
		public Scheduler Scheduler { get; set; }

		/// <summary>
		/// ACL entries on script
		/// </summary>
		public virtual ICollection<ScheduledCustomScriptAcl> Acl { get; set; }

		/// <summary>
		/// Returns the textual representation of the object
		/// </summary>
		/// <returns/>
		public override string ToString()
		{
			// Filters is left out of serialization, so clients exchange the Filter object, while
			// Filters holds the stored name/value rows. Only the name and type are printed.
			return string.Format("ScheduledCustomScript(name={0},type={1})", Name, Type);
		}
	}
}

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Scheduled Script model
	/// </summary>
	public class ScheduledScript : ScriptHeader, IAuthorizedEntity<ScheduledScriptAcl>
	{
		/// <summary>
		/// Specifies the "OrderUpToMax" Order Rule on scheduled script
		/// </summary>
		public bool? HasFillToMaxRule { get; set; }

		/// <summary>
		/// Specifies the "OrderPoint" Order Rule on scheduled script
		/// </summary>
		public bool? HasOrderPointRule { get; set; }

		/// <summary>
		/// Specifies the "MinimumInventory" Order Rule on scheduled script
		/// </summary>
		public bool? HasMinInStockQuantityRule { get; set; }

		/// <summary>
		/// Specifies if the "MinInStockQuantityForNewItems" rule should be used instead of the MinInStockQuantity rule
		/// </summary>
		public bool? HasMinInStockNewItemsQuantityRule { get; set; }

		/// <summary>
		/// Specifies the out of stock Order Rule on scheduled script
		/// </summary>
		public bool? HasOutOfStockRule { get; set; }

		/// <summary>
		/// Filtering items based on the quantity per item in the services configuration
		/// The quantity configured here will be the minimum quantity included per item in a request for servics to the supplier
		/// </summary>
		public int? QuantityForService { get; set; }

		/// <summary>
		/// Specifies the Item rank A
		/// </summary>
		public bool? ItemClassificationA { get; set; }

		/// <summary>
		/// Specifies the Item rank B
		/// </summary>
		public bool? ItemClassificationB { get; set; }

		/// <summary>
		/// Specifies the Item rank C
		/// </summary>
		public bool? ItemClassificationC { get; set; }

		/// <summary>
		/// Specifies if stock transfers should be considered when running the script
		/// </summary>
		public bool? ShouldConsiderTransfers { get; set; }

		/// <summary>
		/// Specifies if pick list demand should be considered when running the script
		/// </summary>
		public bool? ShouldConsiderPickListDemand { get; set; }

		/// <summary>
		/// How the lines of the script is configured to run
		/// OnDemand or Scheduled
		/// </summary>
		public ScriptRunTypes RunType { get; set; }

		/// <summary>
		/// Scheduled time
		/// </summary>
		public ScheduledTime ScheduledTime { get; set; }

		/// <summary>
		/// Repeat interval
		/// </summary>
		public Interval Interval { get; set; }

		/// <summary>
		/// Script start date
		/// </summary>
		public DateTimeOffset? StartDate { get; set; }

		/// <summary>
		/// Script end date
		/// </summary>
		public DateTimeOffset? EndDate { get; set; }

		/// <summary>
		/// How the sending of orders will be handled
		/// </summary>
		public SendOptions SendOptions { get; set; }

		/// <summary>
		/// Collection of stock assignments
		/// </summary>
		public virtual ICollection<StockScheduledScriptAssignment> Stocks{ get; set; }
		
		/// <summary>
		/// Collection of device assignments
		/// </summary>
		public virtual ICollection<DeviceScheduledScriptAssignment> Devices{ get; set; }
		
		/// <summary>
		/// Collection of vendor assignments
		/// </summary>
		public virtual ICollection<VendorScheduledScriptAssignment> Vendors{ get; set; }


		/// <summary>
		/// ACL entries on script
		/// </summary>
		public virtual ICollection<ScheduledScriptAcl> Acl { get; set; }

		/// <summary>
		/// Returns the textual representation of the object
		/// </summary>
		/// <returns/>
		public override string ToString()
		{
			// Only the name and type are printed; rules, schedule and assignments are left out.
			// The order-rule and classification flags are nullable, so each can be true, false or
			// unset. The stock, device and vendor assignment collections and Acl are not created
			// here and stay null until assigned or loaded.
			return string.Format("ScheduledScript(name={0},type={1})", Name, Type);
		}
	}
}

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	///	Advanced filter for Scheduled View
	/// </summary>
	public class ScheduledCustomScriptAdvancedFilter
	{
		/// <summary>
		/// Filter on a specific stock
		/// </summary>
		public string[] Stocks { get; set; }

		/// <summary>
		/// Filter on a list of devices
		/// </summary>
		public string[] Devices { get; set; }

		/// <summary>
		/// Filter on a list of vendors
		/// </summary>
		public string[] Vendors { get; set; }

		/// <summary>
		/// Filter on a list of manufacturers
		/// </summary>
		public string[] Manufacturers { get; set; }

		/// <summary>
		/// Filter on a list of item types
		/// </summary>
		public string[] ItemTypes { get; set; }

		/// <summary>
		/// Filter on category
		/// </summary>
		public string Category { get; set; }

		/// <summary>
		/// Filter on item classification
		/// </summary>
		public ItemClassification[] ItemClassifications { get; set; }

		/// <summary>
		/// Filter on GTC Classification
		/// </summary>
		public string GtcClassification { get; set; }

		/// <summary>
		/// Filter on IsQuoted flag
		/// </summary>
		public bool? IsQuoted { get; set; }

		/// <summary>
		/// Filter on serialized flag
		/// </summary>
		public bool? IsSerialized { get; set; }

		/// <summary>
		/// Filter on serviced flag
		/// </summary>
		public bool? IsServiced { get; set; }

		/// <summary>
		/// VariableValues
		/// </summary>
		public VariableValue[] CustomFields { get; set; }
	}
}

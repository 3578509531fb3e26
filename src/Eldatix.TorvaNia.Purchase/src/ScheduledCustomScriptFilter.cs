using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using System;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Scheduled Custom Script Filter
	/// </summary>
	public class ScheduledCustomScriptFilter : Entity
	{
		/// <summary>
		/// Internal Id of the ScheduledScript to which this Excecution relates to
		/// </summary>
		public int ScheduledScriptInternalId { get; set; }

		/// <summary>
		/// Id of the ScheduledScript to which this Excecution relates to
		/// </summary>
		public string ScheduledScriptId { get; set; }

		/// <summary>
		/// The ScheduledScript to which this Excecution relates to
		/// </summary>
		public virtual ScheduledCustomScript ScheduledScript { get; set; }

		/// <summary>
		/// Name of Stock, e.g. name of Vendor, name of manufacturer
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Value of stock which will be used to execute script
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Creates a Filter for Vendors
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForVendor(string value)
		{
			// The names passed by these factories equal the property names of
			// ScheduledCustomScriptAdvancedFilter, for example Vendors and ItemClassifications.
			// Keep the two in step when renaming either. CustomFields has no factory here.
			return Create("Vendors", value);
		}

		/// <summary>
		/// Creates a Filter for Stock
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForStock(string value)
		{
			return Create("Stocks", value);
		}

		/// <summary>
		/// Creates a Filter for devices
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForDevice(string value)
		{
			return Create("Devices", value);
		}

		/// <summary>
		/// Creates a Filter for manufacturers
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForManufacturer(string value)
		{
			return Create("Manufacturers", value);
		}

		/// <summary>
		/// Creates a Filter for Category
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForCategory(string value)
		{
			return Create("Category", value);
		}

		/// <summary>
		/// Creates a Filter for item types
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForItemType(string value)
		{
			return Create("ItemTypes", value);
		}

		/// <summary>
		/// Creates a Filter for item classifications
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForItemClassification(string value)
		{
			return Create("ItemClassifications", value);
		}

		/// <summary>
		/// Creates a Filter for IsQuoted flag
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForIsQuoted(string value)
		{
			// Flag filters take the flag as a string and store it unchanged.
			return Create("IsQuoted", value);
		}

		/// <summary>
		/// Creates a Filter for IsSerialized flag
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForIsSerialized(string value)
		{
			return Create("IsSerialized", value);
		}

		/// <summary>
		/// Creates a Filter for IsServiced flag
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForIsServiced(string value)
		{
			return Create("IsServiced", value);
		}

		/// <summary>
		/// Creates a Filter for GtcClassification flag
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter CreateForGtcClassification(string value)
		{
			return Create("GtcClassification", value);
		}

		/// <summary>
		/// Creates a filter for a scheduled script
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static ScheduledCustomScriptFilter Create(string name, string value)
		{
			// Each call makes a new Guid Id, so repeating the same name and value gives distinct
			// rows. Both script keys are left unset and must be filled before the filter belongs
			// to a script. The value is kept as given, including null.
			return new ScheduledCustomScriptFilter()
			{
				Id = Guid.NewGuid().ToString(),
				Name = name,
				Value = value
			};
		}
	}
}

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Purchase.Lookups;

namespace Eldatix.TorvaNia.Purchase
{
	public class OrderTemplate : Entity, IIdentifyableType
	{				
		/// <summary>
		/// Unique id of Order Template
		/// </summary>
		public override string Id { get; set; }

		/// <summary>
		/// Name of Order Template
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Full file name of Order Template
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Type of Order Template
		/// </summary>
		public OrderTemplateType Type { get; set; }

		/// <summary>
		/// Returns string value of OrderTemplate model
		/// </summary>
		/// <returns>String value of OrderTemplate model</returns>
		public override string ToString()
		{
			// Type prints as its enum name. Id and FileName are left out, so two templates with
			// the same Name and Type print alike.
			return string.Format("OrderTemplate(Name={0}, Type={1})", Name, Type);
		}
	}
}

/*
 * Field attribute that stores the list of types given where it is applied.
 */
using System;

namespace Eldatix.TorvaNia.Purchase
{
	[AttributeUsage(AttributeTargets.Field)]
	public class OrderItemHistoryTypeUsageAttribute : Attribute
	{
		public OrderItemHistoryTypeUsageAttribute(params Type[] types)
		{
			// With no arguments, params yields an empty array here, not null.
			Types = types;
		}

		public Type[] Types { get; set; }
	}
}

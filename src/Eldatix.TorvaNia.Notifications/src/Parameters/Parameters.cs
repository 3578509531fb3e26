/*
 * Plain property bags that carry notification arguments. They hold no logic, and every property is
 * a public get/set that keeps its type's default until set. Several share members through
 * inheritance: CustomerId comes from CustomerParameter, and DeviceId, CustomerId and Date come
 * from DeviceParameter. Others build on TextParameter, UserTextParameter, UserCustomerParameter or
 * UserDeviceParameter.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Notifications.Parameters
{
	public class CustomerParameter
	{
		public int CustomerId { get; set; }
	}

	public class CustomMessageParameter
	{
		public string[] Tokens { get; set; }

		public string Severity { get; set; }

		public string MessageType { get; set; }

		public Dictionary<string, string> Data { get; set; }
	}

	public class DataContextParameter
	{
		public object DataContext { get; set; }
	}

	public class DeviceParameter
	{
		public string DeviceId { get; set; }

		public int CustomerId { get; set; }

		/// <summary>
		/// Nullable, so an unset date stays null rather than the default DateTimeOffset.
		/// </summary>
		public DateTimeOffset? Date { get; set; }
	}

	/// <summary>
	/// Sealed, adding SyncStart and SyncEnd as long values on top of what UserDeviceParameter
	/// carries.
	/// </summary>
	public sealed class DeviceSynchronizationChangesParameter: UserDeviceParameter
	{
		public long SyncStart { get; set; }

		public long SyncEnd { get; set; }
	}

	public sealed class DeviceSynchronizationParameter: UserDeviceParameter
	{
		public bool ChangesOnly { get; set; }
	}

	public class DeviceWorkerParameter: DeviceParameter
	{
		public string WorkerId { get; set; }
	}

	/// <summary>
	/// Has no members, so an instance carries no data at all.
	/// </summary>
	public class EmptyParameter
	{
	}

	public class EntityIdsParameter
	{
		public string[] Ids { get; set; }
	}

	public class IDWithOwnerParameter: CustomerParameter
	{
		public string Id { get; set; }

		public string Owner { get; set; }
	}

	public sealed class ItemDescriptionParameter: CustomerParameter
	{
		public string Id { get; set; }

		public string Description { get; set; }

		public string CultureCode { get; set; }
	}

	public sealed class ItemExternalIdParameter: CustomerParameter
	{
		public string Id { get; set; }

		public string ExternalId { get; set; }
	}

	public class ItemLocationParameter: DataContextParameter
	{
		public string ItemId { get; set; }

		public string LocationId { get; set; }

		public string LocationRule { get; set; }

		/// <summary>
		/// Count is nullable, while Quantity in ItemLocationQuantityParameter is a plain int that
		/// defaults to 0. Only here can an unset count be told apart from zero.
		/// </summary>
		public int? Count { get; set; }
	}

	/// <summary>
	/// Repeats ItemId, LocationId and LocationRule rather than inheriting them, so this class,
	/// LocationCodeParameter and ItemLocationParameter share no base type for those fields.
	/// </summary>
	public class ItemLocationQuantityParameter
	{
		public string ItemId { get; set; }

		public string LocationId { get; set; }

		public string LocationRule { get; set; }

		public int Quantity { get; set; }
	}

	public sealed class ItemNameParameter: CustomerParameter
	{
		public string Id { get; set; }

		public string Name { get; set; }
	}

	public class LocationCodeParameter
	{
		public string ItemId { get; set; }

		public string LocationId { get; set; }

		public string LocationRule { get; set; }

		public string Code { get; set; }
	}

	public class LocationParameter
	{
		public string LocationId { get; set; }
	}

	public class LocationStatusParameter: LocationParameter
	{
		public string Status { get; set; }
	}

	public class MachineErrorParameter: TextParameter
	{
		public Dictionary<string, string> Data { get; set; }
	}

	public class ModuleParameter
	{
		public string ModuleId { get; set; }
	}

	public class NumberParameter
	{
		public int Number { get; set; }
	}

	/// <summary>
	/// Data is an object array, so its elements can be of mixed types, and it is null until set.
	/// </summary>
	public sealed class ObjectArrayCustomerParameter: CustomerParameter
	{
		public object[] Data { get; set; }
	}

	public class ObjectParameter
	{
		public object Data { get; set; }
	}

	public class ObjectUserCustomerParameter: UserCustomerParameter
	{
		public object Data { get; set; }
	}

	public class OrderParameter: UserTextParameter
	{
		public string OrderId { get; set; }
		public string Target { get; set; }
	}

	public class StorageDeviceParameter
	{
		public string StorageDeviceId { get; set; }
	}

	public class StorageDeviceTextParameter: TextParameter
	{
		public string StorageDeviceId { get; set; }
	}
}

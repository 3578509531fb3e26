/*
 * Shared fields of a change record: which entity changed, who changed it, when, with which
 * operation and under which correlation id. The file also holds a typed generic variant.
 */
using System;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Domain.Model.Tracking
{
	public abstract class ChangeTrackingEntryBase
	{
		#region Properties

		public string Id { get; set; }

		public string CorrelationId { get; set; }

		public int CustomerId { get; set; }

		public string EntityId { get; set; }

		public string EntityType { get; set; }

		public DateTimeOffset TimeStamp { get; set; }

		public string ChangedBy { get; set; }

		public string Operation { get; set; }

		/// <summary>
		/// Newtonsoft.Json writes this property under the lower-case name "id". Id keeps its
		/// default name "Id", so both appear in the JSON.
		/// </summary>
		[JsonProperty("id")]
		public string CosmosId { get; set; }

		#endregion
	}

	public sealed class ChangeTrackingEntry<T> : ChangeTrackingEntryBase
	{
		#region Properties

		public T InitialState { get; set; }

		public T NewState { get; set; }

		#endregion
	}
}

/*
 * Untyped change record that holds its before and after states as plain objects.
 */
using System;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Domain.Model.Tracking
{
	public sealed class ChangeTrackingEntry : ChangeTrackingEntryBase
	{
		#region Properties

		public Object InitialState { get; set; }

		public Object NewState { get; set; }

		#endregion 
	}
}

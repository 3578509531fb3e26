using System;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	/// <summary>
	/// Used to display the pending picks related to an item awaiting approval.
	/// </summary>
	public class PicksForItemView
	{
		/// <summary>
		/// Gets or sets the identifier of this pick.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Gets or sets the identifier of the user who has performed the pick.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the name/description of the device (cost allocation) to which the pick was made on.
		/// </summary>
		public string DefinitionValue { get; set; }

		/// <summary>
		/// Gets or sets the container which contains this cost allocation.
		/// </summary>
		public string LevelId { get; set; }

		/// <summary>
		/// Gets or sets the name of the container which contains this cost allocation.
		/// </summary>
		public string LevelName { get; set; }

		/// <summary>
		/// Gets or sets the quantity of the item for this pick.
		/// </summary>
		public int Quantity { get; set; }

		/// <summary>
		/// Gets or sets the date on which the pick was made.
		/// </summary>
		public System.DateTimeOffset? DateOfPick { get; set; }
	}
}

using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	/// <summary>
	/// Used to display the pending picks ("pick list") for users.
	/// </summary>
	public class PicksForUserView : IItemIdentificationView
    {
		/// <summary>
		/// Gets or sets the identifier of this pick.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Gets or sets the description of the item.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the quantity of the item.
		/// </summary>
		public int Quantity { get; set; }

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
		/// Gets or sets the due date for Customer Rotatable returns.
		/// </summary>
		public DateTimeOffset? DueDate { get; set; }

        #region IItemIdentificationView members

        /// <summary>
        /// These members implement IItemIdentificationView, so their names and types must stay in
        /// line with that interface.
        /// </summary>
        public string ItemExternalId { get; set; }

        public string ItemName { get; set; }

        public ItemType ItemType { get; set; }

        /// <summary>
        /// Nullable, unlike the pick Quantity above, so a missing package quantity stays distinct
        /// from zero.
        /// </summary>
        public int? PackageQuantity { get; set; }

        public string OwnCategory { get; set; }

        public string Vendor { get; set; }

        public string Manufacturer { get; set; }

        public string OrderCode { get; set; }

        public string ServiceCode { get; set; }

        public string BarCode { get; set; }

        /// <summary>
        /// This collection is not initialized here, so it stays null until something assigns it.
        /// </summary>
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }

        public bool IsAssembly { get; set; }

		#endregion
	}
}

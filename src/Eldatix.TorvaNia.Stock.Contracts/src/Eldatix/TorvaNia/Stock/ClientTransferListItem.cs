/*
 * Carries one item line of a transfer list: the owning list by id and as an object, the item's
 * identifying and descriptive fields, serial number, unit and two quantities.
 */
namespace Eldatix.TorvaNia.Stock
{
	using System;
	using System.Collections.Generic;
	using Eldatix.TorvaNia.Domain.Model;
	using Eldatix.TorvaNia.Stock.Lookups;


		
	public class ClientTransferListItem : ClientEntity
	{	
		
		
		public System.String TransferListId { get; set; }
		public TransferList TransferList { get; set; }
		public  System.String ItemId { get; set; }
		public  System.String ItemName  { get; set; }
		public System.String ItemExternalId { get; set; }
        public System.String ItemDescription  { get; set; }
		/// <summary>
		/// ItemType and PackageQuantity are nullable, so null means not given. The two quantity
		/// fields below are plain ints, so they read 0 when unset.
		/// </summary>
		public System.Nullable<ItemType> ItemType { get; set; }
		public System.Nullable<System.Int32> PackageQuantity { get; set; }
		public System.String SerialNumber { get; set; }
		public System.String CategoryId { get; set; }
		public System.String VendorId { get; set; }
		public System.String ManufacturerId { get; set; }
		public System.Int32 QuantityForTransfer { get; set; }
		public System.Int32 QuantityInTransfer { get; set; }
		public System.String UnitOfMeasure { get; set; }
		public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
		
	}
}

/*
 * Client entity for one item line of a service list. It links the list and the item both by id and
 * by navigation object, and holds quantities, an expected date, a note and history entries.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
	using Eldatix.TorvaNia.Stock;
	using System;
	using System.Collections.Generic;
	using Eldatix.TorvaNia.Domain.Model;
	using Eldatix.TorvaNia.Stock.Lookups;


		
	public class ClientServiceListItem : ClientEntity		
	{
		public System.String ServiceListId { get; set; }
		public virtual Eldatix.TorvaNia.Stock.ServiceList ServiceList { get; set; }
		public System.String ItemId { get; set; }
		public virtual Eldatix.TorvaNia.Stock.Item Item { get; set; }
		public System.String SerialNumber { get; set; }
		public System.String OrderCode { get; set; }
		public System.Int32 QuantityForService { get; set; }
		public System.Int32 QuantityAtService { get; set; }
		/// <summary>
		/// Only the scrapped delta is nullable; the two service quantities above read 0 when unset.
		/// </summary>
		public System.Nullable<System.Int32> ScrappedQuantityDelta { get; set; }
		public System.Nullable<System.DateTimeOffset> ExpectedDate { get; set; }
		public System.String Note { get; set; }
		
		/// <summary>
		/// Virtual like the other navigation members, so a derived type can override it.
		/// </summary>
		public virtual System.Collections.Generic.ICollection<Eldatix.TorvaNia.Stock.ServiceListItemHistory> ServiceListItemHistories {get;set;}
		
	}
}

using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Line of a consignment invoice.
	/// </summary>
	public class ConsignmentInvoiceItem : Entity
	{
		/// <summary>
		/// Translations of the item description
		/// </summary>
		public virtual ICollection<PurchaseItemTranslationBase> Translations { get; set; }
	}
}

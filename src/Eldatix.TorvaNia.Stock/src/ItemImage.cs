/*
 * Stores one item's image as raw bytes with its MIME type.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemImage : Entity
	{
		public string ItemId { get; set; }
		public string MimeType { get; set; }
		public byte[] Content { get; set; }
	}
}

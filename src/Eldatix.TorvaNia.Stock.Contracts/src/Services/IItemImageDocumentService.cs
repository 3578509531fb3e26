/*
 * Handles an item's image: asynchronous add and update from a stream with an optional path, plus
 * delete and get by item id.
 */
using System.IO;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IItemImageDocumentService
	{
		Task AddAsync(string itemId, Stream data, string path = null);

		Task<bool> UpdateAsync(string itemId, Stream data, string path = null);

		bool Delete(string itemId);

		ItemImage Get(string itemId);
	}
}

/*
 * Read-only service for item custom field values, with a batch lookup by item ids.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IItemCustomFieldValueService : IReadOnlyService<ItemCustomFieldValue>
	{
		ItemCustomFieldValue[] GetForItems(IEnumerable<string> itemIds);
	}
}

/*
 * Reads custom field values for a set of items and returns lightweight copies that carry only the
 * item id, field id and value.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
	public class ItemCustomFieldValueService : ReadOnlyService<ItemCustomFieldValue>, IItemCustomFieldValueService
	{
		public ItemCustomFieldValueService(IItemCustomFieldValueRepository repository) : base(repository)
		{
		}

		public ItemCustomFieldValue[] GetForItems(IEnumerable<string> itemIds)
		{
			// Null or empty input returns an empty array without querying.
			if (itemIds?.Any() != true)
			{
				return new ItemCustomFieldValue[] { };
			}

			var ids = new HashSet<string>(itemIds.Distinct());
			// The projection is materialized before new objects are built, so properties other
			// than these three keep their defaults.
			return Get().Filter(ids, x => ids.Contains(x.ItemId))
					.Select(x => new { x.CustomFieldId, x.Value, x.ItemId })
					.ToArray()
					.Select(x => new ItemCustomFieldValue
					{
						ItemId = x.ItemId,
						CustomFieldId = x.CustomFieldId,
						Value = x.Value
					}).ToArray();
		}
	}
}

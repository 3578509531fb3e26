/*
 * Resolves a custom field list item's CustomFieldInternalId from its CustomFieldId through the
 * injected custom field repository, then defers to the change-tracking base.
 */
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Data.Entity;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CustomFieldListItemDbRepository
    : ChangeTrackingEntityDbRepository<CustomFieldListItem>, ICustomFieldListItemRepository
  {
    private readonly ICustomFieldRepository _customFieldRepository;

    public CustomFieldListItemDbRepository(DbContext dataContext, ICustomFieldRepository customFieldRepository)
        : base(dataContext)
    {
      _customFieldRepository = customFieldRepository;
    }

    protected override void UpdateInternalIds(CustomFieldListItem item)
    {
      // Only a key of zero or below triggers the query, so a caller that already holds the
      // internal key avoids the database round trip; if nothing matches, SingleOrDefault's default
      // is used.
      item.CustomFieldInternalId = item.CustomFieldInternalId <= 0 
          ? _customFieldRepository.Get()
              .Where(x => x.Id == item.CustomFieldId)
              .Select(x => x.InternalId)
              .SingleOrDefault() 
          : item.CustomFieldInternalId;
      base.UpdateInternalIds(item);
    }
  }
}

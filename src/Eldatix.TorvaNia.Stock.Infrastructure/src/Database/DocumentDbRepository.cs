/*
 * Resolves a document's ItemInternalId from its ItemId through the injected item repository, then
 * lets the change-tracking base finish the key update.
 */
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Data.Entity;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class DocumentDbRepository : ChangeTrackingEntityDbRepository<Document>, IDocumentRepository
  {
    private readonly IItemRepository _itemRepository;

    public DocumentDbRepository(DbContext dbContext, IItemRepository itemRepository)
        : base(dbContext)
    {
      _itemRepository = itemRepository;
    }

    protected override void UpdateInternalIds(Document item)
    {
      // A positive key is used as is; only zero or below triggers the item query, and if no item
      // matches, SingleOrDefault's default is used.
      item.ItemInternalId = item.ItemInternalId <= 0
          ? _itemRepository.Get()
              .Where(x => x.Id == item.ItemId)
              .Select(x => x.InternalId)
              .SingleOrDefault()
          : item.ItemInternalId;

      base.UpdateInternalIds(item);
    }
  }
}

/*
 * Maps daily-use code records onto stored code entities, building on the generic stock entity
 * service. Lookup tries the record's id first, then its natural key. An item barcode record also
 * updates the item's vendor barcode before base handling.
 */
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
	public class AdministrationCodeEntityService : AdministrationStockEntityService<CodeEntity, DailyUseCodeEntity>,
		IAdministrationCodeEntityService
	{
		private readonly IItemRepository _itemRepository;

		public AdministrationCodeEntityService(ICodeEntityRepository repository, IItemRepository itemRepository, ObjectCopier copier)
			: base(repository, copier)
		{
			_itemRepository = itemRepository;
		}

		public override CodeEntity GetExistingFromDailyUseEntity(DailyUseCodeEntity dailyUseEntity)
		{
			var entity = Repository.Get(dailyUseEntity.Id);

			// Fallback matches entity type, entity id, code type and code; null when neither
			// lookup finds an entity.
			if (entity == null)
			{
				entity = Repository.Get().FirstOrDefault(x =>
					x.EntityType == dailyUseEntity.EntityType
					&& x.EntityId == dailyUseEntity.EntityId
					&& x.CodeType == dailyUseEntity.CodeType
					&& x.Code == dailyUseEntity.Code);
			}

			return entity;
		}

		public override void HandleDailyUseEntity(DailyUseCodeEntity dailyUseEntity, string[] properties)
		{
			// Only barcodes tied to an item with a non-empty entity id sync.
			if (dailyUseEntity != null
				&& dailyUseEntity.CodeType == CodeType.Barcode
				&& dailyUseEntity.EntityType == "Item"
				&& !string.IsNullOrEmpty(dailyUseEntity.EntityId))
			{
				var item = _itemRepository.Get(dailyUseEntity.EntityId);

				if (item != null)
				{
					// Creates a vendor item when missing so the barcode can be set.
					item.VendorItem ??= new VendorItem();

					// Skips the write when the barcode already matches.
					if (item.VendorItem.BarCode != dailyUseEntity.Code)
					{
						item.VendorItem.BarCode = dailyUseEntity.Code;
						_itemRepository.Update(item, item.Id);
					}
				}
			}

			// Base handling runs for every record, after any item sync.
			base.HandleDailyUseEntity(dailyUseEntity, properties);
		}
	}
}

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
	using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
	using Eldatix.TorvaNia.Domain.Model;
	using Eldatix.TorvaNia.Infrastructure;
	using Eldatix.TorvaNia.Infrastructure.Data;

	/// <summary>
	/// Base for admin services that create admin records from daily-use records or decide whether
	/// to update existing ones.
	/// </summary>
	public abstract class AdministrationStockEntityService<TEntity, TDailyUseEntity> : StockEntityService<TEntity>, IDailyUseEntityHandlingService<TDailyUseEntity>
		where TEntity : class, IEntity, new()
		where TDailyUseEntity : IEntity
	{
		private readonly ObjectCopier _copier;

		protected AdministrationStockEntityService(IEntityRepository<TEntity> repository, ObjectCopier copier) : base(repository, copier, null)
		{
			_copier = copier;
		}

		public virtual TEntity CreateNewFromDailyUseEntity(TDailyUseEntity dailyUseEntity, string[] properties)
		{
			var entity = new TEntity();

			// Only the named properties are copied; all others keep the defaults of new TEntity().
			_copier.CopyProperties(dailyUseEntity, entity, properties);

			return entity;
		}

		/// <summary>
		/// The stored record with the daily-use record's id, or null.
		/// </summary>
		public virtual TEntity GetExistingFromDailyUseEntity(TDailyUseEntity dailyUseEntity)
		{
			return Repository.Get(dailyUseEntity.Id);
		}

		/// <summary>
		/// Adds a new record, updates the existing one (when allowed), or deletes it when the
		/// daily-use record was deleted. A deleted record with no stored match is ignored.
		/// </summary>
		public virtual void HandleDailyUseEntity(TDailyUseEntity dailyUseEntity, string[] properties)
		{
			var existing = GetExistingFromDailyUseEntity(dailyUseEntity);
			var entity = CreateNewFromDailyUseEntity(dailyUseEntity, properties);

			if (existing != null && dailyUseEntity.IsDeleted)
			{
				Delete(existing.Id);
			}
			else if (existing != null)
			{
				if (ShouldUpdateExistingFromDailyUseEntity(existing, dailyUseEntity))
				{
					entity.Version = null;
					Update(entity, existing.Id, properties);
				}
			}
			else if (!dailyUseEntity.IsDeleted)
			{
				Add(entity);
			}
		}

		/// <summary>
		/// By default an existing record is always updated; subclasses override this to skip the
		/// update.
		/// </summary>
		public virtual bool ShouldUpdateExistingFromDailyUseEntity(TEntity entity, TDailyUseEntity dailyUseEntity)
		{
			return true;
		}
	}
}

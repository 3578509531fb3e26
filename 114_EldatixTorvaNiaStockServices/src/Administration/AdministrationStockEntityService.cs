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
		/// By default an existing record is always updated; subclasses override this to skip the
		/// update.
		/// </summary>
		public virtual bool ShouldUpdateExistingFromDailyUseEntity(TEntity entity, TDailyUseEntity dailyUseEntity)
		{
			return true;
		}
	}
}

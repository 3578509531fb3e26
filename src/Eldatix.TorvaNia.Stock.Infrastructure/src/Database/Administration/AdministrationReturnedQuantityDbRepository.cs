/*
 * Returned-quantity repository for administration use that keeps audit fields a caller has set
 * before saving, where the base class would otherwise replace them.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.Administration
{
    public class AdministrationReturnedQuantityDbRepository : ReturnedQuantityDbRepository
    {
        public AdministrationReturnedQuantityDbRepository(DbContext dataContext)
            : base(dataContext)
        { }

        /// <summary>
        /// Values are captured before base.OnAdd and written back afterwards: a caller's CreatedBy
        /// "u1" survives, while a null field keeps whatever the base set.
        /// </summary>
        protected override void OnAdd(ReturnedQuantity item)
        {
            var createdOn = item.CreatedOn;
            var createdBy = item.CreatedBy;
            var modifiedBy = item.ModifiedBy;

            base.OnAdd(item);

            item.CreatedOn = createdOn ?? item.CreatedOn;
            item.CreatedBy = createdBy ?? item.CreatedBy;
            item.ModifiedBy = modifiedBy ?? item.ModifiedBy;
        }

        protected override void OnUpdate(ReturnedQuantity item)
        {
            var modifiedBy = item.ModifiedBy;

            base.OnUpdate(item);

            item.ModifiedBy = modifiedBy ?? item.ModifiedBy;
        }
    }
}

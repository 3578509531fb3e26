/*
 * Persists picks for administration callers while keeping the audit values the caller already put
 * on the item. Around each base hook it copies the audit fields first and afterwards writes back
 * each copied value that was not null. A field the caller left null therefore keeps whatever the
 * base hook assigned.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.Administration
{
    public class AdministrationPickDbRepository : PickDbRepository
    {
        public AdministrationPickDbRepository(DbContext dataContext, IPickListRepository pickListRepository) : base(dataContext, pickListRepository)
        {
        }

        protected override void OnAdd(Pick item)
        {
            //keep audit data
            var itemCreatedOn = item.CreatedOn;
            var loggedInUser = item.CreatedBy;
            var itemLastModifiedBy = item.ModifiedBy;

            // This must run between the capture and the restore, or the caller's values would not
            // survive it.
            base.OnAdd(item);

            //restore audit data
            item.CreatedOn = itemCreatedOn ?? item.CreatedOn;
            // Example: CreatedBy set by the caller beats the base's value, while a null CreatedBy
            // leaves the base's value in place.
            item.CreatedBy = loggedInUser ?? item.CreatedBy;
            item.ModifiedBy = itemLastModifiedBy ?? item.ModifiedBy;
        }

        protected override void OnUpdate(Pick item)
        {
            //Keep audit data
            var loggedInUser = item.ModifiedBy;

            // Only ModifiedBy is preserved here; all other values the base sets on update stay.
            base.OnUpdate(item);

            //restore audit data
            item.ModifiedBy = loggedInUser ?? item.ModifiedBy;
        }
    }
}

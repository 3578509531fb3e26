/*
 * Stores picks with change tracking, and before adding a pick it prepares the cost allocations
 * attached to it. Add first links each allocation to the pick and fills its audit, customer and
 * version fields, then hands over to the base. When internal ids are filled, the pick list's
 * internal id is resolved through the injected pick list repository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using System.Linq;
using System;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class PickDbRepository : ChangeTrackingEntityDbRepository<Pick>, IPickRepository
    {
        private readonly IPickListRepository _pickListRepository;

        public PickDbRepository(DbContext dataContext, IPickListRepository pickListRepository) : base(dataContext)
        {
            _pickListRepository = pickListRepository;
            
        }

        public override void Add(Pick item)
        {
            // The allocations are prepared before base.Add so they carry the pick's id and back
            // reference when the pick is added.
            UpdateNestedElements(item);

            base.Add(item);
        }

        protected override void UpdateInternalIds(Pick item)
        {
            // With a null or empty PickListId the lookup is skipped and PickListInternalId is left
            // as it was.
            if (!string.IsNullOrEmpty(item.PickListId))
            {
                // An unknown pick list gives a null internal id instead of an exception.
                item.PickListInternalId = _pickListRepository.Get(item.PickListId)?.InternalId;
            }

            base.UpdateInternalIds(item);
        }
        
        protected void UpdateNestedElements(Pick item)
        {
            // Null or empty collections leave nothing to do.
            if (item.CostAllocations != null && item.CostAllocations.Any())
            {
                foreach (var costAllocation in item.CostAllocations)
                {
                    costAllocation.PickId = item.Id;
                    costAllocation.Pick = item;
                    costAllocation.LastModified = DateTimeOffset.UtcNow;
                    // ModifiedBy is the fixed "system" while CreatedBy is the current user. The
                    // administration subclass can restore caller values afterwards.
                    costAllocation.ModifiedBy = "system";
                    costAllocation.CreatedOn = DateTimeOffset.UtcNow;
                    costAllocation.CreatedBy = global::System.Threading.Thread.CurrentPrincipal.GetUserName();
                    costAllocation.Version = item.Version;
                    // The pick's customer wins; the current principal's customer is used only when
                    // the pick has none.
                    costAllocation.CustomerId = item.CustomerId ?? global::System.Threading.Thread.CurrentPrincipal.GetCustomerId();
                    // This later assignment decides the version: a pick Version of null gives 1,
                    // otherwise the allocation takes the pick's version.
                    costAllocation.Version = item.Version ?? 1;
                }
            }
        }
    }
}

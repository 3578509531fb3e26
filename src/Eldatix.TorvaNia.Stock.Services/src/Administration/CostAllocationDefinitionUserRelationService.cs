/*
 * Stores links between a cost allocation instance and individual users. Add gives a relation a new
 * GUID id when it has none. AddOrIgnore creates a link for each user that is not yet linked to the
 * instance and skips those already linked. It returns a query over only the links it created in
 * that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class CostAllocationDefinitionUserRelationService : StockEntityService<CostAllocationInstanceUserRelation>, ICostAllocationInstanceUserRelationService
    {
        public CostAllocationDefinitionUserRelationService(ICostAllocationDefinitionUserRelationRepository repository, ObjectCopier copier, IMaterializeCostAllocationsHandler materializeCostAllocationsHandler) : base(repository, copier, materializeCostAllocationsHandler)
        {
        }

        /// <summary>
        /// A caller-supplied id is kept; an empty or null id is replaced by a new GUID before the
        /// base add.
        /// </summary>
        public override void Add(CostAllocationInstanceUserRelation item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            base.Add(item);
        }

        /// <summary>
        /// Issues one lookup per user id. An empty array adds nothing and yields an empty query.
        /// </summary>
        public IQueryable<CostAllocationInstanceUserRelation> AddOrIgnore(string instanceId, string[] entityIds)
        {
            var ids = new HashSet<string>();
            foreach (var entityId in entityIds)
            {
                var existing = Get().FirstOrDefault(x => x.CostAllocationInstanceId == instanceId && x.UserId == entityId);
                if (existing == null)
                {
                    existing = new CostAllocationInstanceUserRelation
                    {
                        UserId = entityId,
                        CostAllocationInstanceId = instanceId
                    };
                }

                // A relation found in the store is skipped when it already has an Id. A newly
                // built one receives its id from Add, and that id is then recorded for the result.
                if (string.IsNullOrEmpty(existing.Id))
                {
                    Add(existing);
                    ids.Add(existing.Id);
                }
            }

            // The returned query is deferred, so it reads the store when it is enumerated and only
            // matches links created in this call.
            return Get().Where(x => ids.Contains(x.Id));
        }
    }
}

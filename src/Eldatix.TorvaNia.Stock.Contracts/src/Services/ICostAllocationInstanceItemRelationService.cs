/*
 * Relation service for cost allocation instances and items. It adds a read-only list of item
 * relation views for one instance.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    public interface ICostAllocationInstanceItemRelationService : ICostAllocationInstanceRelationService<CostAllocationInstanceItemRelation>
    {
        IReadOnlyCollection<CostAllocationInstanceItemRelationView> GetItemRelationsList(string costAllocationInstanceId);
    }
}

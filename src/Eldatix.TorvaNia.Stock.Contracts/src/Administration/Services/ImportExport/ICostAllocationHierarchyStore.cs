/*
 * Holds import/export cost allocation hierarchy entities, added and fetched by id, and returns a
 * step name for a set external id and integer level.
 */
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface ICostAllocationHierarchyStore
    {
        void Add(ImportExportCostAllocationHierarchy entity);

        ImportExportCostAllocationHierarchy GetById(string id);

        string GetStepName(string setExternalId, int level);
    }
}

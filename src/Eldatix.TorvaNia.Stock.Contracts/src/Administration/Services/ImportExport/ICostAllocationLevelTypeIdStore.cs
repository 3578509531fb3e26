/*
 * Converts cost allocation level type names to ids and back, and set external ids to set ids and
 * back.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface ICostAllocationLevelTypeIdStore
    {
        string GetLevelTypeId(string levelTypeName);
        string GetLevelTypeName(string levelTypeId);
        string GetSetId(string externalId);
        string GetSetExternalId(string setId);
    }
}

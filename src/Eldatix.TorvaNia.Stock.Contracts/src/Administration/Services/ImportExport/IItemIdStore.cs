/*
 * Maps item external ids to ids and back, gives an integer internal id by external id, and reports
 * lot tracking per id.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IItemIdStore
    {
        string GetItemId(string externalId);
        string GetItemExternalId(string id);

        int GetItemInternalIdByExternalId(string externalId);

        bool HasLotTracking(string id);
    }
}

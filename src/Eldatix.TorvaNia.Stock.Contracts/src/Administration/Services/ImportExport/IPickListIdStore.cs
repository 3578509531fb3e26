/*
 * Converts external ids to ids and back for pick lists.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IPickListIdStore
    {
        string GetItemId(string externalId);
        string GetItemExternalId(string id);
    }
}

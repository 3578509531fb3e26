/*
 * Converts set external ids to set ids and back, and records and reads the set assigned to a pick
 * list id.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface ICostAllocationSetIdStore
    {
        string GetSetId(string externalId);
        string GetSetExternalId(string setId);

        void AddSetForPickList(string pickListId, string caSetId);
        string GetSetForPickList(string pickListId);
    }
}

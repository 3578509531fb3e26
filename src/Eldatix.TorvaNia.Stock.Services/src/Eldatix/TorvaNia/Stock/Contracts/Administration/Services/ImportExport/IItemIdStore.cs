/*
 * Declares a lookup that turns an import/export entry id into an item id.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IItemIdStore
    {
        string GetItemId(string importExportEntryId);
    }
}

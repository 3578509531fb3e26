/*
 * Item notification for import and export, with nothing added.
 */
namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportItemNotification : ItemNotification
    {
    }
}

/*
 * Holds import/export item own category entities by id, resolves an id from a name under a parent
 * id, and returns tree and descendant ids as string arrays.
 */
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    public interface IItemOwnCategoryStore
    {
        void Add(ImportExportItemOwnCategory entity);

        ImportExportItemOwnCategory GetById(string id);

        string GetIdByName(string name, string parentId);

        string[] GetTreeById(string id);

        string[] GetDescendantIds(string id);
    }
}

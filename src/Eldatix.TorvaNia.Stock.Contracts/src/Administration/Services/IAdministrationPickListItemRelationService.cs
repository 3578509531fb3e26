/*
 * Extends the pick list item relation contract with a per-pick-list list view, mass-update
 * application to one relation, and deletion scoped to one pick list id.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationPickListItemRelationService : IPickListItemRelationService
    {
        /// <summary>
        /// Returning IQueryable lets callers add further query operators before the query is
        /// enumerated.
        /// </summary>
        IQueryable<PickListItemListView> GetListView(string pickListId);
        void UpdateFromMassUpdate(PickListItemRelation item, PickListItemRelationMassUpdate massUpdate);
        void DeleteForPickList(string pickListId);
    }
}

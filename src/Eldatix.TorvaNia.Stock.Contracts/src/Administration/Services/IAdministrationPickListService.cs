/*
 * Extends the pick list contract with listing, filtered views, separate create, update and delete
 * entry points for ERP and API sources, and conversion between PickList and ClientPickList.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationPickListService : IPickListService
    {
        IEnumerable<PickList> GetAll(bool activeOnly);

        IEnumerable<PickListView> GetView(PickListFilter filter);

        void CreateFromERP(PickList pickList);

        void UpdateFromERP(PickList pickList);

        void DeleteFromERP(string pickListId);

        void CreateFromAPI(PickList pickList);

        /// <summary>
        /// Unlike UpdateFromERP, the API update reports a boolean.
        /// </summary>
        bool UpdateFromAPI(PickList pickList);

        /// <summary>
        /// The two Transform overloads convert in opposite directions: stored pick lists as a query
        /// to client form, and one client pick list back to a PickList.
        /// </summary>
        IQueryable<ClientPickList> Transform(IQueryable<PickList> entities);

        PickList Transform(ClientPickList clientEntity);
    }
}

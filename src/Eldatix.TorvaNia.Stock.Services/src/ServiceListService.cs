/*
 * Manages service lists, each tied to one vendor and one device, on top of the administration
 * stock entity base. Adding fills in a missing Id from the repository. Deleting removes the list's
 * items through the item service before removing the list itself. Daily-use updates first remove
 * any other list for the same vendor and device. GetViews turns each list into a read model whose
 * quantities are summed over its items.
 */
using System.Data.Entity.Infrastructure;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Tasks.Contracts.EntityHandlers;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Services.Administration;

namespace Eldatix.TorvaNia.Stock.Services
{ 
    public class ServiceListService : AdministrationStockEntityService<ServiceList, DailyUseItemActionList>, IServiceListService
    {
        /// <summary>
        /// Delete uses this to remove the items of a list, so no items are left pointing at a
        /// deleted list.
        /// </summary>
        private readonly IServiceListItemService _serviceListItemService;

        public ServiceListService(
            IServiceListRepository repository,
            IServiceListItemService serviceListItemService,
            ObjectCopier copier) : base(repository, copier)
        {
            _serviceListItemService = serviceListItemService;
        }

        public override void Add(ServiceList item)
        {
            // Only an empty Id is replaced; an Id supplied by the caller is kept as it is.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }
            base.Add(item);
        }

        public override bool Delete(string id)
        {
            // ToArray collects the matching items before any of them is deleted, so the query is
            // not read while its rows are being removed.
            foreach (var serviceItem in _serviceListItemService.Get().Where(x => x.ServiceListId == id).ToArray())
            {
                _serviceListItemService.Delete(serviceItem.Id);
            }

            return base.Delete(id);
        }

        public override void HandleDailyUseEntity(DailyUseItemActionList dailyUseEntity, string[] properties)
        {
            // The code first looks for the list that the daily-use entity already refers to. If
            // there is none, it looks for a list that is not deleted and has the same vendor and
            // device. SingleOrDefault throws if more than one such list exists.
            var serviceList = GetExistingFromDailyUseEntity(dailyUseEntity);

            if (serviceList == null)
            {
                serviceList = Repository.Get().SingleOrDefault(x => !x.IsDeleted &&
                                                                    x.VendorId == dailyUseEntity.VendorId &&
                                                                    x.DeviceId == dailyUseEntity.DeviceId);
            }

            // Only one list per vendor and device is kept. A matching list with a different Id is
            // deleted, along with its items, before the base class applies the incoming entity.
            if (serviceList != null && serviceList.VendorId == dailyUseEntity.VendorId && 
                    serviceList.DeviceId == dailyUseEntity.DeviceId && serviceList.Id != dailyUseEntity.Id)
            {
                Delete(serviceList.Id);
            }

            base.HandleDailyUseEntity(dailyUseEntity, properties);
        }

        public IQueryable<ServiceListView> GetViews()
        {
            // DefaultIfEmpty makes each sum 0 for a list with no items, and a missing item
            // quantity counts as 0. For example, items totalling 10 with 6 picked leave 4 for
            // service; if 2 of those are restocked and 1 is scrapped, 3 remain at service.
            return Repository.Get().Select(i => new ServiceListView()
            {
                Id = i.Id,
                Version = i.Version.Value,
                VendorId = i.VendorId,
                Vendor = i.VendorName,
                DeviceId = i.DeviceId,
                Device = i.DeviceName,
                Stock = i.StockName,
                QuantityForService = i.Items.Select(x=>x.TotalQuantity).DefaultIfEmpty().Sum() - i.Items.Select(x=>(x.PickedQuantity ?? 0)).DefaultIfEmpty().Sum(),
                QuantityAtService = i.Items.Select(x => (x.PickedQuantity ?? 0)).DefaultIfEmpty().Sum() - 
                                    i.Items.Select(x => (x.RestockedQuantity ?? 0)).DefaultIfEmpty().Sum() -
                                    i.Items.Select(x => (x.ScrappedQuantity ?? 0)).DefaultIfEmpty().Sum()
            }).AsQueryable();
        }
    }
}

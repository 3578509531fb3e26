/*
 * Manages transfer lists and copies the names of their central stock, satellite stock and device
 * onto each list when it is added or updated. Deleting a list first deletes each of its lines
 * through the item service. GetViews builds read models that carry the same names plus quantities
 * totalled over the lines.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class TransferListService : EntityService<TransferList>, ITransferListService
    {
        private readonly IDeviceService _deviceService;
        private readonly IStockService _stockService;
        private readonly ITransferListItemService _transferListItemService;

        public TransferListService(
            ITransferListRepository repository,
            ITransferListItemService transferListItemService,
            IDeviceService deviceService,
            IStockService stockService,
            ObjectCopier copier) : base(repository, copier)
        {
            _transferListItemService = transferListItemService;
            _deviceService = deviceService;
            _stockService = stockService;
        }

        public override void Add(TransferList item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }
            base.Add(UpdateNames(item));
        }

        public override bool Update(TransferList item, string id)
        {
            return base.Update(UpdateNames(item), id);
        }

        public override bool Delete(string id)
        {
            // The lines are materialized with ToArray before any is removed, and each is deleted
            // through the item service, so that service's own delete handling applies.
            foreach (var item in _transferListItemService.Get().Where(x => x.TransferListId == id).ToArray())
            {
                _transferListItemService.Delete(item);
            }
            return base.Delete(id);
        }

        /// <summary>
        /// Single throws when a referenced stock or device does not exist, so an add or update with
        /// an unknown id fails before anything is written.
        /// </summary>
        private TransferList UpdateNames(TransferList item)
        {
            item.CentralStockName = _stockService.Get().Single(x => x.Id == item.CentralStockId).Name;
            item.SatelliteStockName = _stockService.Get().Single(x => x.Id == item.SatelliteStockId).Name;
            item.DeviceName = _deviceService.Get().Single(x => x.Id == item.DeviceId).Name;
            return item;
        }

        public IQueryable<TransferListView> GetViews()
        {
            // Map is a method group, which cannot become an expression tree, so Select binds to
            // the in-memory overload: every list is loaded and mapped in memory, then wrapped with
            // AsQueryable.
            return Get().Select(Map).AsQueryable();
        }

        /// <summary>
        /// Uses SingleOrDefault, so a missing stock or device gives a null name instead of an
        /// exception.
        /// </summary>
        private TransferListView Map(TransferList list)
        {
            var result = new TransferListView();
            result.Id = list.Id;
            result.CentralStockId = list.CentralStockId;
            result.CentralStockName = _stockService.Get().SingleOrDefault(x => x.Id == list.CentralStockId)?.Name;
            result.DeviceId = list.DeviceId;
            result.DeviceName = _deviceService.Get().SingleOrDefault(x => x.Id == list.DeviceId)?.Name;
            result.SatelliteStockId = list.SatelliteStockId;
            result.SatelliteStockName = _stockService.Get().SingleOrDefault(x => x.Id == list.SatelliteStockId)?.Name;

            result.Items = list.Items.ToArray();
            // Example: requested 10, picked 6, cancelled 1 and restocked 2 give 3 for transfer and
            // 4 in transfer.
            result.QuantityForTransfer = list.Items.Sum(x => x.RequestedQuantity) - list.Items.Sum(x => x.PickedQuantity ?? 0) - list.Items.Sum(x => x.CancelledQuantity ?? 0);
            result.QuantityInTransfer = list.Items.Sum(x => x.PickedQuantity ?? 0) - list.Items.Sum(x => x.RestockedQuantity ?? 0);

            return result;
        }
    }
}

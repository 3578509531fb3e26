/*
 * Converts service-list items between the client view and the stored server entity. The
 * single-item Transform fills a server entity from client fields; when the repository already
 * holds a row with the same Id, it copies the server-only fields from that row and turns client
 * quantities into running totals. The queryable Transform maps stored rows back to client rows,
 * working out the quantities from the stored counters.
 */
using Eldatix.TorvaNia.Stock.Contracts.Transformation;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Transformation
{
    public class ServiceListItemTransformationService : IServiceListItemTransformationService
    {
        private readonly IServiceListItemRepository _serviceListItemRepository;

        public ServiceListItemTransformationService(IServiceListItemRepository serviceListItemRepository)
        {
            _serviceListItemRepository = serviceListItemRepository;
        }

        public ServiceListItem Transform(ClientServiceListItem clientEntity)
        {
            // For an item with no stored row these values stand as they are; when a row exists,
            // TotalQuantity and ScrappedQuantity are replaced below.
            var serverEntity = new ServiceListItem
            {
                Id = clientEntity.Id,
                ServiceListId = clientEntity.ServiceListId,
                ItemId = clientEntity.ItemId,
                SerialNumber = clientEntity.SerialNumber,
                OrderCode = clientEntity.OrderCode,
                ExpectedDate = clientEntity.ExpectedDate,
                Note = clientEntity.Note,
                TotalQuantity = clientEntity.QuantityForService,
                ScrappedQuantity = clientEntity.ScrappedQuantityDelta,
            };

            var serverEntityItem = _serviceListItemRepository.Get(clientEntity.Id);
            if (serverEntityItem != null)
            {
                serverEntity.InternalId = serverEntityItem.InternalId;
                serverEntity.CustomerId = serverEntityItem.CustomerId;
                serverEntity.IsDeleted = serverEntityItem.IsDeleted;
                // Unlike the other fields in this block, Version comes from the client, not the
                // stored row.
                serverEntity.Version = clientEntity.Version;
                serverEntity.ServiceListInternalId = serverEntityItem.ServiceListInternalId;
                serverEntity.ServiceList = serverEntityItem.ServiceList;
                serverEntity.ServiceListItemHistories = serverEntityItem.ServiceListItemHistories;
                serverEntity.ItemInternalId = serverEntityItem.ItemInternalId;
                serverEntity.Item = serverEntityItem.Item;
                // This inverts the projection's QuantityForService: stored Picked 3 plus client 5
                // gives Total 8, and 8 - 3 maps back to 5.
                serverEntity.TotalQuantity = serverEntityItem.PickedQuantity.GetValueOrDefault() + clientEntity.QuantityForService;
                // The client sends a scrapped delta, not a total: stored 2 plus delta 1 stores 3.
                // A null on either side counts as zero.
                serverEntity.ScrappedQuantity = serverEntityItem.ScrappedQuantity.GetValueOrDefault() + clientEntity.ScrappedQuantityDelta.GetValueOrDefault();
                serverEntity.PickedQuantity = serverEntityItem.PickedQuantity;
                serverEntity.ReceivedQuantity = serverEntityItem.ReceivedQuantity;
                serverEntity.RestockedQuantity = serverEntityItem.RestockedQuantity;
            }

            return serverEntity;
        }

        public IQueryable<ClientServiceListItem> Transform(IQueryable<ServiceListItem> entities)
        {
            // Null counters count as zero. For example, Picked 10, Restocked 4 and Scrapped 1 give
            // QuantityAtService 5.
            return entities.Select(x => new ClientServiceListItem
            {
                Id = x.Id,
                Version = x.Version,
                ServiceListId = x.ServiceListId,
                ServiceList = x.ServiceList,
                ItemId = x.ItemId,
                Item = x.Item,
                SerialNumber = x.SerialNumber,
                OrderCode = x.OrderCode,
                QuantityForService = x.TotalQuantity - (x.PickedQuantity ?? 0),
                QuantityAtService = (x.PickedQuantity ?? 0) - (x.RestockedQuantity ?? 0) - (x.ScrappedQuantity ?? 0),
                ExpectedDate = x.ExpectedDate,
                Note = x.Note,
                ServiceListItemHistories = x.ServiceListItemHistories
            });
        }
    }
}

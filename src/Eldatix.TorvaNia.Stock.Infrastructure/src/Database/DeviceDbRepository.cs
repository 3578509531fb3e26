/*
 * Sets a device's stock key and its optional cost allocation set key from their public ids on each
 * internal id update, then calls the change-tracking base.
 */
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class DeviceDbRepository : ChangeTrackingEntityDbRepository<Device>, IDeviceRepository
  {
    private readonly IStockRepository _stockRepository;
    private readonly ICostAllocationSetRepository _caSetRepository;

    public DeviceDbRepository(DbContext dataContext, 
        IStockRepository stockRepository, 
        ICostAllocationSetRepository caSetRepository)
        : base(dataContext)
    {
      _stockRepository = stockRepository;
      _caSetRepository = caSetRepository;
    }

    protected override void UpdateInternalIds(Device item)
    {
      // Unlike the query-based lookups elsewhere, both keys are fetched again through Get(id) even
      // when already set. A null or empty CostAllocationSetId gives a null set key without any
      // lookup.
      item.StockInternalId = _stockRepository.Get(item.StockId).InternalId;
      item.CostAllocationSetInternalId = string.IsNullOrEmpty(item.CostAllocationSetId) 
          ? new int?() 
          : _caSetRepository.Get(item.CostAllocationSetId).InternalId;
      base.UpdateInternalIds(item);
    }
  }
}

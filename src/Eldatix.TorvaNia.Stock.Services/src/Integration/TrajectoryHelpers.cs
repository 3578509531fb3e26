/*
 * Builds a product id from the customer, the storage device and the stock location.
 */
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Stock.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Integration
{
    public static class TrajectoryHelpers
    {
        public static string GetProductId(StorageDevice storageDevice, IStockLocation stockLocation)
        {
            // For customer 7, device id D1 and location id L2, both without schema, the result is
            // 7_D1-L2.
            return string.Format(
                "{0}_{1}-{2}",
                storageDevice.CustomerId,
                storageDevice.GetIdWithoutSchema(),
                stockLocation.Id.GetIdWithoutSchema<StockLocation>());
        }
    }
}

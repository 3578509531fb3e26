/*
 * Static helpers that build the random barcode, the last name and the allocation instance name
 * used to create and find a temporary Apex user.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;

    public class ApexHelper
    {
        public static string GenerateBarcode()
        {
            using (var random = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                random.GetBytes(bytes);
                // The modulo gives 0 to 89,999,998, and adding 10,000,000 yields 10,000,000 to
                // 99,999,998, always eight digits; a value of 5 gives "10000005".
                var value = BitConverter.ToUInt32(bytes, 0) % 89999999u;
                return (10000000u + value).ToString();
            }
        }

        public static string GenerateLastName(int customerId)
        {
            // Customer id, a backslash, then the current local time in ticks; customer 42 gives
            // "42\" followed by the tick count.
            return $"{customerId}\\{DateTimeOffset.Now.Ticks}";
        }

        /// <summary>
        /// Strips the schema prefixes from both ids and throws when what remains is not an integer.
        /// Customer 7 with "Stock.StorageDevice15" and "Stock.StockLocation3" gives "7_15-3".
        /// </summary>
        public static string GetAllocationInstanceName(int customerId, string storageDeviceId, string stockLocationId)
        {
            int stockId;
            if (!int.TryParse(StockLocationIDWitoutSchema(stockLocationId), out stockId))
            {
                throw new Exception($"ApexAdapter: Invalid stock location '{stockLocationId}'");
            }

            int deviceId;

            if (!int.TryParse(StorageDeviceIDWitoutSchema(storageDeviceId), out deviceId))
            {
                throw new Exception($"ApexAdapter: invalid storage device '{storageDeviceId}'");
            }

            return $"{customerId}_{deviceId}-{stockId}";
        }

        private static string StorageDeviceIDWitoutSchema(string idWithSchema)
        {
            return string.IsNullOrWhiteSpace(idWithSchema)
                       ? string.Empty
                       : idWithSchema.Split('.').Last().Replace("StorageDevice", string.Empty);
        }

        private static string StockLocationIDWitoutSchema(string idWithSchema)
        {
            return string.IsNullOrWhiteSpace(idWithSchema)
                       ? string.Empty
                       : idWithSchema.Split('.').Last().Replace("StockLocation", string.Empty);
        }
    }
}

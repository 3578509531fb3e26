/*
 * Settings passed to an adapter for a pick or device operation, plus helpers over its pick
 * locations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class PickOperationSettings
    {
        /// <summary>
        /// Device serial port
        /// </summary>
        public short ComPortNumber { get; set; }
        public DeviceType DeviceType { get; set; }
        public string TransactionId { get; set; }
        public string FlowType { get; set; }
        public string ColumnId { get; set; }
        public object MessageContext { get; set; }
        public string Reason { get; set; }
        public bool CanCancel { get; set; }
        public IEnumerable<PickItemLocation> PickLocations { get; set; }

        /// <summary>
        /// User identifier payload
        /// </summary>
        public IReadOnlyCollection<Tuple<string, string>> Claims { get; set; }
    }

    public static class PickOperationSettingsExtensions
    {
        /// <summary>
        /// Returns each distinct Location once. A null PickLocations makes Select throw.
        /// </summary>
        public static string[] Locations(this PickOperationSettings operationSettings)
        {
            return operationSettings.PickLocations.Select(x => x.Location).Distinct().ToArray();
        }

        /// <summary>
        /// Never returns zero: an empty list counts as 1, so two entries give 2 and none gives 1. A
        /// null PickLocations throws.
        /// </summary>
        public static int GetLocationsCount(this PickOperationSettings operationSettings)
        {
            if (operationSettings.PickLocations.Count() > 0)
                return operationSettings.PickLocations.Count();

            return 1;
        }
    }
}

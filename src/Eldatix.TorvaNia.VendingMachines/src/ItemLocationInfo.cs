/*
 * Tracks one location during an operation, including its unlock time and timeout.
 */
using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class ItemLocationInfo
    {
        public short ComPortNumber { get; set; }
        public string HardwareAddress { get; set; }
        public string Location { get; set; }
        public string LocationId { get; set; }
        public string ItemId { get; set; }
        public string LocationRule { get; set; }
        public bool WasOpened { get; set; }
        public bool IsShowLocation { get; set; }
        public DateTimeOffset? UnlockedTime { get; set; }
        /// <summary>
        /// UnlockedTime must be set, because reading Value on null throws. With seconds = 60, an
        /// unlock 61 seconds ago returns true.
        /// </summary>
        public bool IsUnlockedTimeout(int seconds) => (DateTimeOffset.UtcNow - UnlockedTime.Value).TotalSeconds > seconds;
        public int LocationTimeout { get; set; } = 60; //in seconds

    }
}

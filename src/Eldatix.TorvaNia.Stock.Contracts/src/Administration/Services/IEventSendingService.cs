/*
 * Sends daily-use events built from an item location assignment and its quantities, either one at
 * a time or as a batch of tuples.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IEventSendingService
    {
        /// <summary>
        /// T must derive from DailyUseEvent and have a parameterless constructor; serial and lot
        /// numbers default to null when omitted.
        /// </summary>
        void Send<T>(ItemLocationAssignment assignment, int quantity, int previousQuantity, string serialNumber = null, string lotNumber = null)
            where T : DailyUseEvent, new();

        void SendMany<T>(IReadOnlyCollection<(ItemLocationAssignment assignment, int quantity, int previousQuantity, string serialNumber, string lotNumber)> withdrawsInfo)
            where T : DailyUseEvent, new();
    }
}

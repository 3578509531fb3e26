/*
 * String constants naming storage collections, plus an array that groups a subset of them.
 */
namespace Eldatix.TorvaNia.Events.Contracts.Repositories
{
    public class CosmosCollections
    {
        public const string RawTransactions = "raw-transactions";
        public const string TransactionEvents = "transaction-events";
        public const string SystemEvents = "system-events";
        public const string StockHistory = "stock-history";
        public const string Other = "other";
        public const string EntityChanges = "entity-changes";
        public const string MachingItems = "matching-items";
        public const string Mma = "mma";
        public const string Tasks = "tasks";
        public const string StockOptimization = "stock-optimization";
        public const string ReleasePlans = "release-plans";
        /// <summary>
        /// Lists nine of the eleven names, leaving out Mma and ReleasePlans. Because the array
        /// refers to the constants, changing a constant's string also changes the matching entry.
        /// </summary>
        public static readonly string[] CustomerCollections = { RawTransactions, TransactionEvents, SystemEvents, StockHistory, Other, EntityChanges, MachingItems, Tasks, StockOptimization };
    }
}

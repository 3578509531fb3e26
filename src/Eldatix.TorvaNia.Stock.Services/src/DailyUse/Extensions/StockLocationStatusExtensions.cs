/*
 * Maps a position status string to a stock-location status.
 */
using Eldatix.TorvaNia.Stock.Lookups;

// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
    internal static class StockLocationStatusExtensions
    {
        public static StockLocationStatus TranslateToStatus(this string positionInfoStatus)
        {
            switch (positionInfoStatus)
            {
                // Only these two exact, case-sensitive values mean NotReady. Null and any other
                // string map to Ok.
                case "NOTCALIBRATED":
                case "NOTTAUGHT":
                    return StockLocationStatus.NotReady;
                default:
                    return StockLocationStatus.Ok;
            }
        }
    }
}

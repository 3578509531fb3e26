/*
 * Notification kinds with fixed numbers. Restock is split by source into service, purchase and
 * transfer.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public enum NotificationType
    {
        Pick = 0,
        Return = 1,
        Purchase = 2,
        GoodsReceived = 3,
        Scrap = 4,
        PickForService = 5,
        RestockFromService = 6,
        RestockFromPurchase = 7,
        RestockFromTransfer = 8
    }
}

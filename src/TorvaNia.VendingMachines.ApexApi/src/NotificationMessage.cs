/*
 * Common shape for the two Apex message kinds, so the adapter handles transactions and device logs
 * through one type. Each factory copies fields from its source. The adapter reads EmployeeId,
 * UserName, ProductSku, QtyDispensed, CustomerId, Id and StorageDeviceId to match an operation and
 * record a transaction.
 */
namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using Eldatix.TorvaNia.Integration.Apex;

    public class NotificationMessage
    {
        public string Id { get; set; }

        public string SiteId { get; set; }

        public int CustomerId { get; set; }

        public string StorageDeviceId { get; set; }

        public string TransactionType { get; set; }

        public int PositionNum { get; set; }

        public string EmployeeId { get; set; }

        public string UserName { get; set; }

        public string ProductSku { get; set; }

        public int? QtyDispensed { get; set; }

        public DateTime ActionDTM { get; set; }

        public DateTime CreateDTM { get; set; }

        public static NotificationMessage FromTrajectoryTransaction(TrajectoryTransaction transaction)
        {
            return new NotificationMessage
            {
                Id = transaction.Id,
                SiteId = transaction.SiteId,
                CustomerId = transaction.CustomerId,
                StorageDeviceId = transaction.StorageDeviceId,
                PositionNum = transaction.PositionNum,
                EmployeeId = transaction.EmployeeId,
                TransactionType = transaction.TransactionType,
                ProductSku = transaction.ProductSku,
                QtyDispensed = transaction.QtyDispensed,
                ActionDTM = transaction.ActionDTM,
                CreateDTM = transaction.CreateDTM,
                UserName = transaction.UserName
            };
        }

        /// <summary>
        /// Device logs carry no employee id, transaction type or timestamps, so those stay at their
        /// defaults, and PickSync.ForMessage matches such messages by user name. A missing position
        /// becomes -1. QtyDispensed is 0 for QTY_TAKEN_ZERO and 1 for any other log type, although
        /// AdapterNotificationClient forwards only QTY_TAKEN_ZERO logs.
        /// </summary>
        public static NotificationMessage FromTrajectoryDeviceLog(TrajectoryDeviceLog deviceLog)
        {
            return new NotificationMessage
            {
                Id = deviceLog.LogId,
                SiteId = deviceLog.SiteId,
                CustomerId = deviceLog.CustomerId,
                StorageDeviceId = deviceLog.StorageDeviceId,
                PositionNum = deviceLog.PositionNum ?? -1,
                UserName = deviceLog.UserName,
                ProductSku = deviceLog.ProductSku,
                QtyDispensed = deviceLog.LogType == "QTY_TAKEN_ZERO" ? 0 : 1
            };
        }
    }
}

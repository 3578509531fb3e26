/*
 * Flat record for one device transaction, covering device, companies, product, pricing, user and
 * up to three allocation assignments. Unlike DeviceLog, the two timestamps are parsed DateTime
 * values, so a missing timestamp becomes the default DateTime instead of null. PositionNum is
 * required, while prices, package quantity and dispensed quantity are nullable.
 */
using System;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class Transaction
    {
        public string Id { get; set; }
        public DateTime ActionDTM { get; set; }
        /// <summary>
        /// The three allocation slots share one layout with a numeric suffix of 1 to 3: code id and
        /// name, instance number, instance id and name. An unused slot simply keeps null strings.
        /// </summary>
        public string AllocationCodeId1 { get; set; }
        public string AllocationCodeName1 { get; set; }
        public string AllocationInstanceNum1 { get; set; }
        public string AllocationInstanceId1 { get; set; }
        public string AllocationInstanceName1 { get; set; }
        public string AllocationCodeId2 { get; set; }
        public string AllocationCodeName2 { get; set; }
        public string AllocationInstanceNum2 { get; set; }
        public string AllocationInstanceId2 { get; set; }
        public string AllocationInstanceName2 { get; set; }
        public string AllocationCodeId3 { get; set; }
        public string AllocationCodeName3 { get; set; }
        public string AllocationInstanceNum3 { get; set; }
        public string AllocationInstanceId3 { get; set; }
        public string AllocationInstanceName3 { get; set; }
        public string PositionGroupName { get; set; }
        public bool IsOffline { get; set; }
        public string TransactionType { get; set; }
        public DateTime CreateDTM { get; set; }
        public string EmployeeId { get; set; }
        public string CurrencyCd { get; set; }
        public string DeviceName { get; set; }
        public string DeviceSn { get; set; }
        public string DeviceOwnerCompanyId { get; set; }
        public string DeviceOwnerCompanyName { get; set; }
        public string DeviceUserCompanyId { get; set; }
        public string DeviceUserCompanyName { get; set; }
        public string DispenseRuleId { get; set; }
        public string DispenseRuleName { get; set; }
        /// <summary>
        /// ExpirationDate is kept as a raw string, not a DateTime.
        /// </summary>
        public string ExpirationDate { get; set; }
        public string MfgName { get; set; }
        public int PositionNum { get; set; }
        /// <summary>
        /// Money values are nullable doubles, so they may be absent; TotalAmount is stored as its
        /// own field and is not computed here.
        /// </summary>
        public double? PackagePrice { get; set; }
        public int? PackageQty { get; set; }
        public string ProductGroupName { get; set; }
        public string ProductName { get; set; }
        public string ProductSku { get; set; }
        public string MfgProductNum { get; set; }
        public string CustomerPartNum { get; set; }
        public int? QtyDispensed { get; set; }
        public string ReportingGroup { get; set; }
        public double? UnitPrice { get; set; }
        public string UserName { get; set; }
        public string UserInput { get; set; }
        public double? TotalAmount { get; set; }
        public override string ToString()
        {
            return $"Trasaction: {Id}";
        }
    }
}

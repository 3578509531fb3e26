using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting
{
    /// <summary>
    /// The columns of each error-report section; a column's Id is the key of the rows' Properties.
    /// </summary>
    internal static class SectionDefinitions
    {
        public static ReportColumn[] ItemsSectionColumns => Columns(("ItemId", "Item ID"), ("ItemName", "Item name"), ("ItemDescription", "Description"));

        public static ReportColumn[] SerializedInstanceSectionColumns => Columns(("ItemId", "Item ID"), ("ItemName", "Item name"), ("SerialNumber", "Serial number"));

        public static ReportColumn[] SystemSettingSectionColumns => Columns(("Name", "Name"));

        public static ReportColumn[] CatalogImportSettingSectionColumns => Columns(("Name", "Name"));

        public static ReportColumn[] ScheduledScriptSectionColumns => Columns(("ScheduledCustomScriptName", "Scheduled script"));

        public static ReportColumn[] ReportSectionColumns => Columns(("ReportName", "Report"));

        public static ReportColumn[] TransferListSectionColumns => Columns(("CentralStockName", "Central stock"), ("SatelliteStockName", "Satellite stock"), ("DeviceName", "Device"));

        public static ReportColumn[] ServiceListSectionColumns => Columns(("VendorId", "Vendor ID"), ("VendorName", "Vendor"), ("DeviceName", "Device"), ("StockName", "Stock"));

        public static ReportColumn[] StockLocationsSectionColumns => Columns(("ItemId", "Item ID"), ("ItemName", "Item name"), ("ItemDescription", "Description"), ("LocationName", "Location"), ("DeviceName", "Device"), ("StockName", "Stock"));

        public static ReportColumn[] ItemDeviceAssignmentsSectionColumns => Columns(("ItemId", "Item ID"), ("ItemName", "Item name"), ("ItemDescription", "Description"), ("DeviceName", "Device"), ("StockName", "Stock"));

        public static ReportColumn[] ActivePurchaseOrdersSectionColumns => Columns(("OrderId", "Order ID"), ("VendorId", "Vendor ID"), ("VendorName", "Vendor"), ("DeviceId", "Device ID"), ("DeviceName", "Device"));

        public static ReportColumn[] DeviceSectionColumns => Columns(("Id", "ID"), ("Name", "Name"));

        public static ReportColumn[] StockSectionColumns => Columns(("Id", "ID"), ("Name", "Name"));

        public static ReportColumn[] CADefinitionSectionColumns => Columns(("Id", "ID"), ("Value", "Value"));

        public static ReportColumn[] AssemblyListColumns => Columns(("ItemId", "Item ID"), ("ItemName", "Item name"), ("ItemDescription", "Description"), ("Quantity", "Quantity"), ("Position", "Position"));

        private static ReportColumn[] Columns(params (string Id, string Name)[] columns)
        {
            var result = new List<ReportColumn>();
            foreach (var column in columns)
            {
                result.Add(new ReportColumn { Id = column.Id, Name = column.Name });
            }

            return result.ToArray();
        }
    }
}

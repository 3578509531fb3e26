/*
 * Turns collections of domain entities and service proxies into report sections for error reports,
 * each section listing the records connected to something the user tried to change. Every builder
 * takes a localized section title from ErrorReportResources and a column set from
 * SectionDefinitions. It then projects each source element into a ReportRow whose Properties
 * dictionary is keyed by string column names. Rows are materialized with ToArray, so the returned
 * section holds a fixed snapshot rather than a lazy query. Vendor-related sections share one
 * private lookup that swaps a vendor id for its mapped value when the supplied dictionary has one.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Eldatix.TorvaNia.Reporting.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Extensions;
using ErrorReportResources = Eldatix.TorvaNia.Stock.Resources.ErrorReportResources;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ErrorReporting
{
    using Resources = Eldatix.TorvaNia.AdminPortal.Resources.Resources;
    /// <summary>
    /// Stateless extension methods; every overload is independent and only reads its input, apart
    /// from the culture lookups in the Item builder and the resource-based builders.
    /// </summary>
    internal static class ErrorReportingExtensions
    {
        /// <summary>
        /// Builds the connected-items section, describing each item in the caller's locale when a
        /// translation exists. The items are enumerated twice, once to build the translation map
        /// and once for the rows, so the sequence must yield the same elements both times.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<Item> items)
        {
            // The locale comes from the principal attached to the current thread, so the result
            // depends on which user context runs this call.
            var locale = Thread.CurrentPrincipal.GetLocale();
            // Maps item id to one translation: first the entry whose culture matches the locale,
            // otherwise the entry with culture "Default", otherwise null. For example, with locale
            // "de" and translations only for "en" and "Default", the "Default" entry is chosen.
            // ToDictionary throws if two items share an Id, and a null Translations collection
            // yields a null entry rather than an error.
            var translations = items
                .ToDictionary(x => x.Id,
                    x => x.Translations?.FirstOrDefault(a => a.TranslationEntry.CultureCode == locale)
                         ?? x.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default"));
            // The description is read back through the map by item id; the null-conditional access
            // leaves the cell null when no translation was found.
            return new()
            {
                Name = ErrorReportResources.ConnectedItems,
                Columns = SectionDefinitions.ItemsSectionColumns,
                Rows = items.AsEnumerable().Select(item =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["ItemId"] = item.Id,
                            ["ItemName"] = item.Name,
                            ["ItemDescription"] = translations[item.Id]
                                ?.TranslationEntry.Translation
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// Each serialized instance must have its Item loaded, because the row reads Item.Id and
        /// Item.Name without a null check.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<SerializedItemInstance> serialInstances)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedSerializedInstances,
                Columns = SectionDefinitions.SerializedInstanceSectionColumns,
                Rows = serialInstances.AsEnumerable().Select(item =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["ItemId"] = item.Item.Id,
                            ["ItemName"] = item.Item.Name,
                            ["SerialNumber"] = item.SerialNumber
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// Each string is used as a resource key and turned into a display name through
        /// EntityResources for the current UI culture. ResourceManager.GetString returns null for
        /// an unknown key, so such a row gets a null Name instead of an error.
        /// </summary>
        public static ReportSection CreateSystemSettingsReportSection(this IEnumerable<string> itemIdentificationFields)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedSystemSettings,
                Columns = SectionDefinitions.SystemSettingSectionColumns,
                Rows = itemIdentificationFields.AsEnumerable().Select(identification =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["Name"] =
                                Resources.EntityResources.ResourceManager.GetString(identification)
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// Works the same way as the system-settings builder: each catalog import setting string is
        /// a resource key, and a missing key produces a null Name cell.
        /// </summary>
        public static ReportSection CreateCatalogImportSettingReportSection(this IEnumerable<string> catalogImportSettings)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedCatalogImportSettings,
                Columns = SectionDefinitions.CatalogImportSettingSectionColumns,
                Rows = catalogImportSettings.AsEnumerable().Select(catalogId =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["Name"] =
                                Resources.EntityResources.ResourceManager.GetString(catalogId)
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// One single-column row per scheduled script, holding only its name.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<ScheduledScriptProxy> scheduledScripts)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedScheduledScripts,
                Columns = SectionDefinitions.ScheduledScriptSectionColumns,
                Rows = scheduledScripts.AsEnumerable().Select(script =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["ScheduledCustomScriptName"] = script.Name
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// One single-column row per report proxy, holding only its name.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<ReportProxy> scheduledScripts)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedReports,
                Columns = SectionDefinitions.ReportSectionColumns,
                Rows = scheduledScripts.AsEnumerable().Select(script =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["ReportName"] = script.Name
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// Copies the central stock, satellite stock and device names straight from each transfer
        /// list, with no lookups.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<TransferList> transferLists)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedTransferLists,
                Columns = SectionDefinitions.TransferListSectionColumns,
                Rows = transferLists.AsEnumerable().Select(list =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["CentralStockName"] = list.CentralStockName,
                            ["SatelliteStockName"] = list.SatelliteStockName,
                            ["DeviceName"] = list.DeviceName
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// The vendors dictionary is used only for the VendorId column; VendorName is still copied
        /// from the service list as it is.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<ServiceList> serviceLists, IReadOnlyDictionary<string,string> vendors)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedServiceLists,
                Columns = SectionDefinitions.ServiceListSectionColumns,
                Rows = serviceLists.AsEnumerable().Select(list =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["VendorId"] = FindVendorId(vendors, list.VendorId),
                            ["VendorName"] = list.VendorName,
                            ["DeviceName"] = list.DeviceName,
                            ["StockName"] = list.StockName
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// The ItemId cell prefers the item's external id and falls back to the internal ItemId
        /// when that is null. The row walks Location.StorageDevice.Device.Stock, so every link in
        /// that chain must be loaded, or a NullReferenceException is thrown.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<ItemLocationAssignment> assignments)
        {
            return new()
            {
                Name = ErrorReportResources.StockLocationsWithConnectedItems,
                Columns = SectionDefinitions.StockLocationsSectionColumns,
                Rows = assignments.AsEnumerable().Select(assignment =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["ItemId"] = assignment.Item.ExternalId ?? assignment.ItemId,
                            ["ItemName"] = assignment.Item.Name,
                            ["ItemDescription"] =
                                assignment.Item.GetCurrentCultureDescriptionOrDefault(),
                            ["LocationName"] = assignment.Location.DisplayName,
                            ["DeviceName"] = assignment.Location.StorageDevice.Device.Name,
                            ["StockName"] = assignment.Location.StorageDevice.Device.Stock.Name
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// Uses the same id fallback as the location builder, but takes device and stock from the
        /// assignment's Device, which must be loaded along with its Stock.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<ItemDeviceAssignment> assignments)
        {
            return new()
            {
                Name = ErrorReportResources.DeviceAssignmentsToUnlockedDevices,
                Columns = SectionDefinitions.ItemDeviceAssignmentsSectionColumns,
                Rows = assignments.AsEnumerable().Select(assignment =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["ItemId"] = assignment.Item.ExternalId ?? assignment.ItemId,
                            ["ItemName"] = assignment.Item.Name,
                            ["ItemDescription"] =
                                assignment.Item.GetCurrentCultureDescriptionOrDefault(),
                            ["DeviceName"] = assignment.Device.Name,
                            ["StockName"] = assignment.Device.Stock.Name
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// Unlike most builders here, this one calls Select directly on the sequence. The vendors
        /// dictionary again rewrites only the VendorId cell.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<PurchaseOrderProxy> purchaseOrders, IReadOnlyDictionary<string,string> vendors)
        {
            return new()
            {
                Name = ErrorReportResources.PurchaseOrders,
                Columns = SectionDefinitions.ActivePurchaseOrdersSectionColumns,
                Rows = purchaseOrders.Select(order =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["OrderId"] = order.OrderId,
                            ["VendorId"] = FindVendorId(vendors, order.VendorId),
                            ["VendorName"] = order.VendorName,
                            ["DeviceId"] = order.DeviceId,
                            ["DeviceName"] = order.DeviceName
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// Returns the dictionary's value for the id when present, otherwise the id itself. For
        /// example, with vendors {"17": "X-17"}, id "17" yields "X-17" and id "42" yields "42". It
        /// is used by both the service-list and purchase-order builders.
        /// </summary>
        private static string FindVendorId(IReadOnlyDictionary<string,string> vendors, string vendorId) => vendors.TryGetValue(vendorId, out var vendorName) ? vendorName : vendorId;
        /// <summary>
        /// Lists devices by id and name under the connected-devices title.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<Device> devices)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedDevices,
                Columns = SectionDefinitions.DeviceSectionColumns,
                Rows = devices.Select(device =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["Id"] = device.Id,
                            ["Name"] = device.Name
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// Same columns and row shape as the plain device section; only the section title differs,
        /// marking the devices as set devices.
        /// </summary>
        public static ReportSection CreateSetsReportSection(this IEnumerable<Device> devices)
        {
            return new()
            {
                Name = ErrorReportResources.ConnectedSetDevices,
                Columns = SectionDefinitions.DeviceSectionColumns,
                Rows = devices.Select(device =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["Id"] = device.Id,
                            ["Name"] = device.Name
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// The flag only picks the section title, satellite stocks or plain stocks; columns and
        /// rows are the same either way.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<Stock> stocks, bool isSatelliteStockReason)
        {
            return new()
            {
                Name = isSatelliteStockReason ? ErrorReportResources.ConnectedSatelliteStocks : ErrorReportResources.ConnectedStocks,
                Columns = SectionDefinitions.StockSectionColumns,
                Rows = stocks.Select(stock =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["Id"] = stock.Id,
                            ["Name"] = stock.Name
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// Same stock rows as the overload above, under a title for custom field list values that
        /// are in use.
        /// </summary>
        public static ReportSection CreateCustomFieldListValueReportSection(this IEnumerable<Stock> stocks)
        {
            return new()
            {
                Name = ErrorReportResources.CustomFieldListValueConnectedStocks,
                Columns = SectionDefinitions.StockSectionColumns,
                Rows = stocks.Select(stock =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["Id"] = stock.Id,
                            ["Name"] = stock.Name
                        }
                    }).ToArray()
            };
        }
        /// <summary>
        /// Lists each cost allocation definition by id and value.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<CostAllocationDefinition> caDefinitions)
        {
            return new()
            {
                Name = ErrorReportResources.CADefinitions,
                Columns = SectionDefinitions.CADefinitionSectionColumns,
                Rows = caDefinitions.Select(ca =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["Id"] = ca.Id,
                            ["Value"] = ca.Value
                        }
                    }).ToArray()
            };
        }

        /// <summary>
        /// Assembly is read with null-conditional access, so a relation without a loaded assembly
        /// still produces a row. In that case ItemId falls back to AssemblyId, while ItemName and
        /// ItemDescription are null. Quantity and Position come from the relation itself.
        /// </summary>
        public static ReportSection CreateReportSection(this IEnumerable<AssemblyItemRelation> relations)
        {
            return new ReportSection
            {
                Name = ErrorReportResources.AssemblyList,
                Columns = SectionDefinitions.AssemblyListColumns,
                Rows = relations.AsEnumerable().Select(rel =>
                    new ReportRow
                    {
                        Properties = new Dictionary<string, object>
                        {
                            ["ItemId"] = rel.Assembly?.ExternalId ?? rel.AssemblyId,
                            ["ItemName"] = rel.Assembly?.Name,
                            ["ItemDescription"] = rel.Assembly?.GetCurrentCultureDescriptionOrDefault(),
                            ["Quantity"] = rel.Quantity,
                            ["Position"] = rel.Position
                        }
                    }).ToArray()
            };
        }
    }
}

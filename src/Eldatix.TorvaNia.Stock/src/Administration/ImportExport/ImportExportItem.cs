/*
 * Item for import and export, carrying as plain text or ids what relates it to other records: a
 * description, an alternative item's external id, manufacturer, vendor and service vendor names,
 * an optional service type, free custom field values and a category path.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.Administration.ImportExport
{
    public sealed class ImportExportItem : Item
    {
        public string Description { get; set; }
        public string AlternativeItemExternalId { get; set; }
        public string ManufacturerName { get; set; }
        public string VendorName { get; set; }
        public string ServiceVendorName { get; set; }
        public ServiceType? ServiceType { get; set; }
        /// <summary>
        /// Custom field values keyed by string; each value is an untyped object, so its type
        /// depends on whoever fills the dictionary, and the property itself may be null.
        /// </summary>
        public Dictionary<string, object> CustomFields { get; set; }
        /// <summary>
        /// Category path of up to twenty levels, CategoryTreeItem through CategoryTreeItem20;
        /// ImportExportItemOwnCategory carries the same kind of path but with only ten levels.
        /// </summary>
        public string CategoryTreeItem { get; set; }
        public string CategoryTreeItem2 { get; set; }
        public string CategoryTreeItem3 { get; set; }
        public string CategoryTreeItem4 { get; set; }
        public string CategoryTreeItem5 { get; set; }
        public string CategoryTreeItem6 { get; set; }
        public string CategoryTreeItem7 { get; set; }
        public string CategoryTreeItem8 { get; set; }
        public string CategoryTreeItem9 { get; set; }
        public string CategoryTreeItem10 { get; set; }
        public string CategoryTreeItem11 { get; set; }
        public string CategoryTreeItem12 { get; set; }
        public string CategoryTreeItem13 { get; set; }
        public string CategoryTreeItem14 { get; set; }
        public string CategoryTreeItem15 { get; set; }
        public string CategoryTreeItem16 { get; set; }
        public string CategoryTreeItem17 { get; set; }
        public string CategoryTreeItem18 { get; set; }
        public string CategoryTreeItem19 { get; set; }
        public string CategoryTreeItem20 { get; set; }
    }
}

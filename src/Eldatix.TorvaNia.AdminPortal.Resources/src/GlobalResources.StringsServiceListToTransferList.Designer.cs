namespace Eldatix.TorvaNia.AdminPortal.Resources.Resources {
    using System;
    
    
    public partial class GlobalResources {
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a delete service list item on verify dialog.
        /// </summary>
        public static string ServiceListItemUnsavedQuestion {
            get {
                return ResourceManager.GetString("ServiceListItemUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new service list item on verify dialog.
        /// </summary>
        public static string ServiceListNew {
            get {
                return ResourceManager.GetString("ServiceListNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The BreadCrumb page title.
        /// </summary>
        public static string ServiceListsBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ServiceListsBreadCrumbTitle", resourceCulture);
            }
        }
        
        public static string ServiceListsWereNotBeenDeleted {
            get {
                return ResourceManager.GetString("ServiceListsWereNotBeenDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new service list on verify dialog.
        /// </summary>
        public static string ServiceListUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("ServiceListUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a delete service list on verify dialog.
        /// </summary>
        public static string ServiceListUnsavedQuestion {
            get {
                return ResourceManager.GetString("ServiceListUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Price that exists on service list view.
        /// </summary>
        public static string ServicePrice {
            get {
                return ResourceManager.GetString("ServicePrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Trigger services at that exists on service model view.
        /// </summary>
        public static string ServiceTriggerAt {
            get {
                return ResourceManager.GetString("ServiceTriggerAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Service Type that exists to confirm creation new service list on verify dialog.
        /// </summary>
        public static string ServiceType {
            get {
                return ResourceManager.GetString("ServiceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Service Type description that exists on service list view.
        /// </summary>
        public static string ServiceTypeDescr {
            get {
                return ResourceManager.GetString("ServiceTypeDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Service type that exists on service list view.
        /// </summary>
        public static string ServiceTypes {
            get {
                return ResourceManager.GetString("ServiceTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Unit price that exists on service model view.
        /// </summary>
        public static string ServiceUnitPrice {
            get {
                return ResourceManager.GetString("ServiceUnitPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Unit Price description that exists on service model.
        /// </summary>
        public static string ServiceUnitPriceDescr {
            get {
                return ResourceManager.GetString("ServiceUnitPriceDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Vendor ID that exists on service model view.
        /// </summary>
        public static string ServiceVendorID {
            get {
                return ResourceManager.GetString("ServiceVendorID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Vendor ID description that exists on service model view.
        /// </summary>
        public static string ServiceVendorIDDescr {
            get {
                return ResourceManager.GetString("ServiceVendorIDDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The VendorName that exists on service list view.
        /// </summary>
        public static string ServiceVendorName {
            get {
                return ResourceManager.GetString("ServiceVendorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Vendor Name description that exists on service list view.
        /// </summary>
        public static string ServiceVendorNameDescr {
            get {
                return ResourceManager.GetString("ServiceVendorNameDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Setting that exists to confirm delete setting base on verify dialog.
        /// </summary>
        public static string Setting {
            get {
                return ResourceManager.GetString("Setting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The BreadCrumb page title.
        /// </summary>
        public static string SettingsBreadCrumbTitle {
            get {
                return ResourceManager.GetString("SettingsBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm UnsavedList in Settings on verify dialog.
        /// </summary>
        public static string SettingsUnsavedQuestion {
            get {
                return ResourceManager.GetString("SettingsUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Severity column title on list view.
        /// </summary>
        public static string Severity {
            get {
                return ResourceManager.GetString("Severity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Title of Menu item for changemaker shift.
        /// </summary>
        public static string Shift {
            get {
                return ResourceManager.GetString("Shift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm user delete shifts from the list.
        /// </summary>
        public static string ShiftDeleteQuestion {
            get {
                return ResourceManager.GetString("ShiftDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Delete selected Shifts in shift list.
        /// </summary>
        public static string ShiftDeleteSelected {
            get {
                return ResourceManager.GetString("ShiftDeleteSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Shifts on verify dialog.
        /// </summary>
        public static string ShiftNew {
            get {
                return ResourceManager.GetString("ShiftNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Title of the shifts breadcrumb.
        /// </summary>
        public static string ShiftsBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ShiftsBreadCrumbTitle", resourceCulture);
            }
        }
        
        public static string ShiftsWereNotBeenDeleted {
            get {
                return ResourceManager.GetString("ShiftsWereNotBeenDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm unsaved new Shifts creation on verify dialog.
        /// </summary>
        public static string ShiftUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("ShiftUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm to unsaved Shifts on verify dialog.
        /// </summary>
        public static string ShiftUnsavedQuestion {
            get {
                return ResourceManager.GetString("ShiftUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Ship to ID that exists on ordering contract criteria view.
        /// </summary>
        public static string ShipToID {
            get {
                return ResourceManager.GetString("ShipToID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The option to show something.
        /// </summary>
        public static string Show {
            get {
                return ResourceManager.GetString("Show", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Show Changed Only option on Genereate Transfer List view.
        /// </summary>
        public static string ShowChangedOnly {
            get {
                return ResourceManager.GetString("ShowChangedOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Show devices action.
        /// </summary>
        public static string ShowDevices {
            get {
                return ResourceManager.GetString("ShowDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Show on SFIs action.
        /// </summary>
        public static string ShowOnSfi {
            get {
                return ResourceManager.GetString("ShowOnSfi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Show pictures action.
        /// </summary>
        public static string ShowPictures {
            get {
                return ResourceManager.GetString("ShowPictures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Show prices option in criteria dialog.
        /// </summary>
        public static string ShowPrices {
            get {
                return ResourceManager.GetString("ShowPrices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Show service list action.
        /// </summary>
        public static string ShowServiceList {
            get {
                return ResourceManager.GetString("ShowServiceList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Show transfer list action.
        /// </summary>
        public static string ShowTransferList {
            get {
                return ResourceManager.GetString("ShowTransferList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to activate single sign on on verify dialog.
        /// </summary>
        public static string SingleSignOnActivationQuestion {
            get {
                return ResourceManager.GetString("SingleSignOnActivationQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a changed single sign on on verify dialog.
        /// </summary>
        public static string SingleSignOnChanged {
            get {
                return ResourceManager.GetString("SingleSignOnChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to deactivate single sign on on verify dialog.
        /// </summary>
        public static string SingleSignOnDeactivationQuestion {
            get {
                return ResourceManager.GetString("SingleSignOnDeactivationQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The page title.
        /// </summary>
        public static string SingleSignOnTitle {
            get {
                return ResourceManager.GetString("SingleSignOnTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm single sign on unsaved changes  on verify dialog.
        /// </summary>
        public static string SingleSignOnUnsavedQuestion {
            get {
                return ResourceManager.GetString("SingleSignOnUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Size that exists on Stock detail view.
        /// </summary>
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Slow Moving Consumable Items report.
        /// </summary>
        public static string slowMovingConsumableItemsReport {
            get {
                return ResourceManager.GetString("slowMovingConsumableItemsReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Snapshot generate date in Stock Detail view.
        /// </summary>
        public static string SnapshotDate {
            get {
                return ResourceManager.GetString("SnapshotDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The description of snapshot generate date in Stock detail view.
        /// </summary>
        public static string SnapshotDateDesc {
            get {
                return ResourceManager.GetString("SnapshotDateDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The bulk edit error message due to required column missing in all records.
        /// </summary>
        public static string SomeOptionalColumnRequired {
            get {
                return ResourceManager.GetString("SomeOptionalColumnRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The bulk edit error message due to required column missing in some records.
        /// </summary>
        public static string SomeRecordsDidNotEdited {
            get {
                return ResourceManager.GetString("SomeRecordsDidNotEdited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the module spareParts.
        /// </summary>
        public static string SparePart {
            get {
                return ResourceManager.GetString("SparePart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a delete of a spare part on verify dialog.
        /// </summary>
        public static string SparePartDeleteQuestion {
            get {
                return ResourceManager.GetString("SparePartDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new part module on verify dialog.
        /// </summary>
        public static string SparePartNew {
            get {
                return ResourceManager.GetString("SparePartNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The name of module spareParts.
        /// </summary>
        public static string SpareParts {
            get {
                return ResourceManager.GetString("SpareParts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Spare Part on verify dialog.
        /// </summary>
        public static string SparePartUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("SparePartUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Spare Part on verify dialog.
        /// </summary>
        public static string SparePartUnsavedQuestion {
            get {
                return ResourceManager.GetString("SparePartUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The specify loan time option.
        /// </summary>
        public static string SpecifyLoanTime {
            get {
                return ResourceManager.GetString("SpecifyLoanTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Standard cost stock detail view.
        /// </summary>
        public static string StandardCost {
            get {
                return ResourceManager.GetString("StandardCost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Standard Cost stock detail description.
        /// </summary>
        public static string StandardCostDescr {
            get {
                return ResourceManager.GetString("StandardCostDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The start action.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The start date option.
        /// </summary>
        public static string StartDate {
            get {
                return ResourceManager.GetString("StartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm start stock optimization evaluation on verify dialog.
        /// </summary>
        public static string StartEvaluationQuestion {
            get {
                return ResourceManager.GetString("StartEvaluationQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Status column title.
        /// </summary>
        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Status column title.
        /// </summary>
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm step on verify dialog.
        /// </summary>
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The name of stock module.
        /// </summary>
        public static string Stock {
            get {
                return ResourceManager.GetString("Stock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock administration settings column.
        /// </summary>
        public static string StockAddressCol {
            get {
                return ResourceManager.GetString("StockAddressCol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock administration settings tab.
        /// </summary>
        public static string StockAdministrationSettingsTabTitle {
            get {
                return ResourceManager.GetString("StockAdministrationSettingsTabTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock and device module.
        /// </summary>
        public static string StockAndDevice {
            get {
                return ResourceManager.GetString("StockAndDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock consumption widget.
        /// </summary>
        public static string StockConsumptionWidgetTitle {
            get {
                return ResourceManager.GetString("StockConsumptionWidgetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock daily use settings tab.
        /// </summary>
        public static string StockDailyUseSettingsTabTitle {
            get {
                return ResourceManager.GetString("StockDailyUseSettingsTabTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a delete of a Stock on verify dialog.
        /// </summary>
        public static string StockDeleteQuestion {
            get {
                return ResourceManager.GetString("StockDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The attempt to delete selected stock items on Stock list view.
        /// </summary>
        public static string StockDeleteSelected {
            get {
                return ResourceManager.GetString("StockDeleteSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock filter on Stock Level and Stock Turnover Graph.
        /// </summary>
        public static string StockFilter {
            get {
                return ResourceManager.GetString("StockFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The filter options regarding the date in the re-ordering history grid.
        /// </summary>
        public static string stockHistoryDataSource {
            get {
                return ResourceManager.GetString("stockHistoryDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock ID filter on Stock Turnover Graph.
        /// </summary>
        public static string StockID {
            get {
                return ResourceManager.GetString("StockID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock level filter on Stock Level graph.
        /// </summary>
        public static string StockLevelFilter {
            get {
                return ResourceManager.GetString("StockLevelFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock level graph report.
        /// </summary>
        public static string StockLevelGraph {
            get {
                return ResourceManager.GetString("StockLevelGraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock Levels report.
        /// </summary>
        public static string StockLevelsByQtyReport {
            get {
                return ResourceManager.GetString("StockLevelsByQtyReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock Levels report.
        /// </summary>
        public static string StockLevelsReport {
            get {
                return ResourceManager.GetString("StockLevelsReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The stock level widget tooltip.
        /// </summary>
        public static string StockLevelWidget {
            get {
                return ResourceManager.GetString("StockLevelWidget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock location nabvigation tree node.
        /// </summary>
        public static string StockLocation {
            get {
                return ResourceManager.GetString("StockLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Location assignment.
        /// </summary>
        public static string StockLocationAssignment {
            get {
                return ResourceManager.GetString("StockLocationAssignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a delete of a Stock location on verify dialog.
        /// </summary>
        public static string StockLocationDeleteQuestion {
            get {
                return ResourceManager.GetString("StockLocationDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Location ID that exists on Stock Location view.
        /// </summary>
        public static string StockLocationID {
            get {
                return ResourceManager.GetString("StockLocationID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Location name that exists on Stock Location view.
        /// </summary>
        public static string StockLocationName {
            get {
                return ResourceManager.GetString("StockLocationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Location name description that exists on Stock Location view.
        /// </summary>
        public static string StockLocationNameDescr {
            get {
                return ResourceManager.GetString("StockLocationNameDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Stock location on verify dialog.
        /// </summary>
        public static string StockLocationNew {
            get {
                return ResourceManager.GetString("StockLocationNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The appearance of a single stock location rule.
        /// </summary>
        public static string StockLocationRule {
            get {
                return ResourceManager.GetString("StockLocationRule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the stock location rule settings on the navigating tree.
        /// </summary>
        public static string StockLocationRuleDescr {
            get {
                return ResourceManager.GetString("StockLocationRuleDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The appearance of a group of stock location rules.
        /// </summary>
        public static string StockLocationRules {
            get {
                return ResourceManager.GetString("StockLocationRules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The dropdown options of Stock Locations filter.
        /// </summary>
        public static string stockLocationsDataSource {
            get {
                return ResourceManager.GetString("stockLocationsDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The breadcrumb title of the stock locations page.
        /// </summary>
        public static string StockLocationSelectionBreadCrumbTitle {
            get {
                return ResourceManager.GetString("StockLocationSelectionBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm unsaved new Stock spare parts location on verify dialog.
        /// </summary>
        public static string StockLocationUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("StockLocationUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm unsaved Stock spare parts location on verify dialog.
        /// </summary>
        public static string StockLocationUnsavedQuestion {
            get {
                return ResourceManager.GetString("StockLocationUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock location utilization report.
        /// </summary>
        public static string StockLocationUtilizationReport {
            get {
                return ResourceManager.GetString("StockLocationUtilizationReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Name that exists on Stock list view.
        /// </summary>
        public static string StockName {
            get {
                return ResourceManager.GetString("StockName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Name description that exists on Stock list view.
        /// </summary>
        public static string StockNameDescr {
            get {
                return ResourceManager.GetString("StockNameDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Stock on verify dialog.
        /// </summary>
        public static string StockNew {
            get {
                return ResourceManager.GetString("StockNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists in stock optimization details when a change was saved.
        /// </summary>
        public static string StockOptimizationDetailSaved {
            get {
                return ResourceManager.GetString("StockOptimizationDetailSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Optimization Details title.
        /// </summary>
        public static string StockOptimizationDetailTitle {
            get {
                return ResourceManager.GetString("StockOptimizationDetailTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm exit from stock optimization details.
        /// </summary>
        public static string StockOptimizationDetailUnsavedQuestion {
            get {
                return ResourceManager.GetString("StockOptimizationDetailUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Optimization evaluation information title.
        /// </summary>
        public static string StockOptimizationEvaluationInfoTitle {
            get {
                return ResourceManager.GetString("StockOptimizationEvaluationInfoTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Optimization information title.
        /// </summary>
        public static string StockOptimizationInfoTitle {
            get {
                return ResourceManager.GetString("StockOptimizationInfoTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm exit from stock optimization list in edit mode.
        /// </summary>
        public static string StockOptimizationListUnsavedQuestion {
            get {
                return ResourceManager.GetString("StockOptimizationListUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that an export was completed.
        /// </summary>
        public static string StockOptimizationOverviewExportFilePrepared {
            get {
                return ResourceManager.GetString("StockOptimizationOverviewExportFilePrepared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that an export was complied.
        /// </summary>
        public static string StockOptimizationOverviewExportScheduled {
            get {
                return ResourceManager.GetString("StockOptimizationOverviewExportScheduled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Optimization parameters title.
        /// </summary>
        public static string StockOptimizationParamsTitle {
            get {
                return ResourceManager.GetString("StockOptimizationParamsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm stock optimization reset.
        /// </summary>
        public static string StockOptimizationResetQuestion {
            get {
                return ResourceManager.GetString("StockOptimizationResetQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that a task was cancelled.
        /// </summary>
        public static string StockOptimizationTaskCancelled {
            get {
                return ResourceManager.GetString("StockOptimizationTaskCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies task failed.
        /// </summary>
        public static string StockOptimizationTaskFailed {
            get {
                return ResourceManager.GetString("StockOptimizationTaskFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that a task was completed.
        /// </summary>
        public static string StockOptimizationTaskFinished {
            get {
                return ResourceManager.GetString("StockOptimizationTaskFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The task information title.
        /// </summary>
        public static string StockOptimizationTaskInfoTitle {
            get {
                return ResourceManager.GetString("StockOptimizationTaskInfoTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Optimization title.
        /// </summary>
        public static string StockOptimizationTitle {
            get {
                return ResourceManager.GetString("StockOptimizationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stocks module.
        /// </summary>
        public static string Stocks {
            get {
                return ResourceManager.GetString("Stocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock location BreadCrumb page title.
        /// </summary>
        public static string StocksBreadCrumbTitle {
            get {
                return ResourceManager.GetString("StocksBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The status of the Stock.
        /// </summary>
        public static string StockStatus {
            get {
                return ResourceManager.GetString("StockStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock Turnover Financial report.
        /// </summary>
        public static string StockTurnoverFinancialReport {
            get {
                return ResourceManager.GetString("StockTurnoverFinancialReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock turnover graph report.
        /// </summary>
        public static string StockTurnoverGraph {
            get {
                return ResourceManager.GetString("StockTurnoverGraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock Turnover Graph widget.
        /// </summary>
        public static string StockTurnoverGraphTitle {
            get {
                return ResourceManager.GetString("StockTurnoverGraphTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock Type column.
        /// </summary>
        public static string StockTypeCol {
            get {
                return ResourceManager.GetString("StockTypeCol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Stock on verify dialog.
        /// </summary>
        public static string StockUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("StockUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Spare Part on verify dialog.
        /// </summary>
        public static string StockUnsavedQuestion {
            get {
                return ResourceManager.GetString("StockUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock Value Evolution report.
        /// </summary>
        public static string StockValueEvolution {
            get {
                return ResourceManager.GetString("StockValueEvolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock Value Evolution graph.
        /// </summary>
        public static string StockValueEvolutionGraphTitle {
            get {
                return ResourceManager.GetString("StockValueEvolutionGraphTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Value Evolution report.
        /// </summary>
        public static string StockValueEvolutionReport {
            get {
                return ResourceManager.GetString("StockValueEvolutionReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Stock level graph report.
        /// </summary>
        public static string StockValueEvolutionWidgetTitle {
            get {
                return ResourceManager.GetString("StockValueEvolutionWidgetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Storage device in module storage devices.
        /// </summary>
        public static string StorageDevice {
            get {
                return ResourceManager.GetString("StorageDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Storage device copy Storage devices.
        /// </summary>
        public static string StorageDeviceCopy {
            get {
                return ResourceManager.GetString("StorageDeviceCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a delete of a Storage device on verify dialog.
        /// </summary>
        public static string StorageDeviceDefined {
            get {
                return ResourceManager.GetString("StorageDeviceDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a delete of a Storage device on verify dialog.
        /// </summary>
        public static string StorageDeviceDeleteQuestion {
            get {
                return ResourceManager.GetString("StorageDeviceDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Device ID column title.
        /// </summary>
        public static string StorageDeviceId {
            get {
                return ResourceManager.GetString("StorageDeviceId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Device name that exists on Storage Device view.
        /// </summary>
        public static string StorageDeviceName {
            get {
                return ResourceManager.GetString("StorageDeviceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Device name description that exists on Storage Device view.
        /// </summary>
        public static string StorageDeviceNameDescr {
            get {
                return ResourceManager.GetString("StorageDeviceNameDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Storage Devices breadcrumb page title.
        /// </summary>
        public static string StorageDevicesBreadCrumbTitle {
            get {
                return ResourceManager.GetString("StorageDevicesBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The sTorage device type that exists on Storage Device view.
        /// </summary>
        public static string StorageDeviceType {
            get {
                return ResourceManager.GetString("StorageDeviceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The sTorage device type description that exists on Storage Device view.
        /// </summary>
        public static string StorageDeviceTypeDescr {
            get {
                return ResourceManager.GetString("StorageDeviceTypeDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a creation new Storage device on verify dialog.
        /// </summary>
        public static string StorageDeviceUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("StorageDeviceUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm unsaved Storage devices on verify dialog.
        /// </summary>
        public static string StorageDeviceUnsavedQuestion {
            get {
                return ResourceManager.GetString("StorageDeviceUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Module page TextBox focused name (end of title breadcrumb).
        /// </summary>
        public static string StorageModule {
            get {
                return ResourceManager.GetString("StorageModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm an deletation of storage module on verify dialog.
        /// </summary>
        public static string StorageModuleDeleteQuestion {
            get {
                return ResourceManager.GetString("StorageModuleDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm add new Storage module on verify dialog.
        /// </summary>
        public static string StorageModuleUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("StorageModuleUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm unsaved Storage module on verify dialog.
        /// </summary>
        public static string StorageModuleUnsavedQuestion {
            get {
                return ResourceManager.GetString("StorageModuleUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Der Name des Selektoreintrages für Straßen.
        /// </summary>
        public static string Street {
            get {
                return ResourceManager.GetString("Street", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Sub category column title.
        /// </summary>
        public static string SubCategory {
            get {
                return ResourceManager.GetString("SubCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Subject column name on list view.
        /// </summary>
        public static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the Supplier Delivery Precision report.
        /// </summary>
        public static string SupplierDeliveryPrecisionReport {
            get {
                return ResourceManager.GetString("SupplierDeliveryPrecisionReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title Supplier information.
        /// </summary>
        public static string SupplierInformation {
            get {
                return ResourceManager.GetString("SupplierInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Support access module title.
        /// </summary>
        public static string SupportAccess {
            get {
                return ResourceManager.GetString("SupportAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a changed Support access on verify dialog.
        /// </summary>
        public static string SupportAccessChanged {
            get {
                return ResourceManager.GetString("SupportAccessChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a deletation of support access on verify dialog.
        /// </summary>
        public static string SupportAccessDeleteQuestion {
            get {
                return ResourceManager.GetString("SupportAccessDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The text after password reset.
        /// </summary>
        public static string SupportAccessPasswordReset {
            get {
                return ResourceManager.GetString("SupportAccessPasswordReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The option to reset password of support user.
        /// </summary>
        public static string SupportAccessPasswordResetQuestion {
            get {
                return ResourceManager.GetString("SupportAccessPasswordResetQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Support access module title.
        /// </summary>
        public static string SupportAccessTitle {
            get {
                return ResourceManager.GetString("SupportAccessTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm unsaved changes on verify dialog.
        /// </summary>
        public static string SupportAccessUnsavedQuestion {
            get {
                return ResourceManager.GetString("SupportAccessUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Der Name des Selektoreintrages für Name.
        /// </summary>
        public static string Surname {
            get {
                return ResourceManager.GetString("Surname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Synchronization Period label.
        /// </summary>
        public static string SynchronizationPeriod {
            get {
                return ResourceManager.GetString("SynchronizationPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The System Settings title of the page.
        /// </summary>
        public static string SystemSettings {
            get {
                return ResourceManager.GetString("SystemSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The targetAmount of the asset management device against target assignment.
        /// </summary>
        public static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The timeStamp of the targetAmount of the asset management device against target assignment.
        /// </summary>
        public static string TargetDate {
            get {
                return ResourceManager.GetString("TargetDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the asset management page.
        /// </summary>
        public static string TargetDeviceAssignment {
            get {
                return ResourceManager.GetString("TargetDeviceAssignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Target module.
        /// </summary>
        public static string Targets {
            get {
                return ResourceManager.GetString("Targets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the reordering target page.
        /// </summary>
        public static string TargetStockAssignment {
            get {
                return ResourceManager.GetString("TargetStockAssignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of the reordering target vendor page.
        /// </summary>
        public static string TargetVendorAssignment {
            get {
                return ResourceManager.GetString("TargetVendorAssignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that a task was cancelled.
        /// </summary>
        public static string TaskCancelled {
            get {
                return ResourceManager.GetString("TaskCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that a task was completed.
        /// </summary>
        public static string TaskCompleted {
            get {
                return ResourceManager.GetString("TaskCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that a task was enqueued.
        /// </summary>
        public static string TaskEnqueued {
            get {
                return ResourceManager.GetString("TaskEnqueued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that a task failed.
        /// </summary>
        public static string TaskFailed {
            get {
                return ResourceManager.GetString("TaskFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The tasks displayed on the tasks page.
        /// </summary>
        public static string Tasks {
            get {
                return ResourceManager.GetString("Tasks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The task menu page title.
        /// </summary>
        public static string TasksBreadCrumbTitle {
            get {
                return ResourceManager.GetString("TasksBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The toast message that notifies that a task was started.
        /// </summary>
        public static string TaskStarted {
            get {
                return ResourceManager.GetString("TaskStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Notification message TDM connection test failed.
        /// </summary>
        public static string TDMConnectionTestFail {
            get {
                return ResourceManager.GetString("TDMConnectionTestFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Notification message TDM connection test failed with some reason.
        /// </summary>
        public static string TDMConnectionTestFailWithReason {
            get {
                return ResourceManager.GetString("TDMConnectionTestFailWithReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Notification message TDM connection test success.
        /// </summary>
        public static string TDMConnectionTestSuccess {
            get {
                return ResourceManager.GetString("TDMConnectionTestSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of TDM Settings page.
        /// </summary>
        public static string TDMSettingsBreadCrumbTitle {
            get {
                return ResourceManager.GetString("TDMSettingsBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The template type column title.
        /// </summary>
        public static string TemplateType {
            get {
                return ResourceManager.GetString("TemplateType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The error message due to these records was in progress (error a number).
        /// </summary>
        public static string TheseRecordsWereNotBeenDeleted {
            get {
                return ResourceManager.GetString("TheseRecordsWereNotBeenDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The notification message for record deleted soon normally.
        /// </summary>
        public static string ThisRecordWillBeDeletedSoon {
            get {
                return ResourceManager.GetString("ThisRecordWillBeDeletedSoon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Notification message for script was run on DB.
        /// </summary>
        public static string ThisScriptWasRun {
            get {
                return ResourceManager.GetString("ThisScriptWasRun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Time that exists on service model view.
        /// </summary>
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Time after first use that exists on service model view.
        /// </summary>
        public static string TimeAfterFirstUse {
            get {
                return ResourceManager.GetString("TimeAfterFirstUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The time passed value to log out expired ATCs.
        /// </summary>
        public static string TimeForAutoLogOut {
            get {
                return ResourceManager.GetString("TimeForAutoLogOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The timeinterval option on Stock chart report.
        /// </summary>
        public static string TimeInterval {
            get {
                return ResourceManager.GetString("TimeInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The TimePeriodForMostRecentPicks option.
        /// </summary>
        public static string TimePeriodForMostRecentPicks {
            get {
                return ResourceManager.GetString("TimePeriodForMostRecentPicks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Time Picked that exists on service model view.
        /// </summary>
        public static string TimePicked {
            get {
                return ResourceManager.GetString("TimePicked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Time Picked Remaining that exists on service model view.
        /// </summary>
        public static string TimePickedRemaining {
            get {
                return ResourceManager.GetString("TimePickedRemaining", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The TimeSpecification option.
        /// </summary>
        public static string TimeSpecification {
            get {
                return ResourceManager.GetString("TimeSpecification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The TimesPer option.
        /// </summary>
        public static string TimesPer {
            get {
                return ResourceManager.GetString("TimesPer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Timestamp column title on list view.
        /// </summary>
        public static string Timestamp {
            get {
                return ResourceManager.GetString("Timestamp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Timestamp description column on list view.
        /// </summary>
        public static string TimeStampDescr {
            get {
                return ResourceManager.GetString("TimeStampDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Timezone that exists on Dealer metadata at Setting module and dealers at entities.
        /// </summary>
        public static string Timezone {
            get {
                return ResourceManager.GetString("Timezone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The string - To, that will be written between strings in transfer list.
        /// </summary>
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The string - Today.
        /// </summary>
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The report title Stock Level Widget.
        /// </summary>
        public static string ToDevice {
            get {
                return ResourceManager.GetString("ToDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The To Maximum Quantity that exists on parameters view.
        /// </summary>
        public static string ToMaximumQuantity {
            get {
                return ResourceManager.GetString("ToMaximumQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The To Minimum Quantity that exists on parameters view.
        /// </summary>
        public static string ToMinimumQuantity {
            get {
                return ResourceManager.GetString("ToMinimumQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Tool Life Consumed that exists on service model view.
        /// </summary>
        public static string ToolLifeConsumed {
            get {
                return ResourceManager.GetString("ToolLifeConsumed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Tool Life Remaining that exists on service model view.
        /// </summary>
        public static string ToolLifeRemaining {
            get {
                return ResourceManager.GetString("ToolLifeRemaining", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Tool Life Status that exists on service model view.
        /// </summary>
        public static string ToolLifeStatus {
            get {
                return ResourceManager.GetString("ToolLifeStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of Tools United catalog page.
        /// </summary>
        public static string ToolsUnitedCatalog {
            get {
                return ResourceManager.GetString("ToolsUnitedCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of Tools United login page.
        /// </summary>
        public static string ToolsUnitedLoginTitle {
            get {
                return ResourceManager.GetString("ToolsUnitedLoginTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of Tools United search result page.
        /// </summary>
        public static string ToolsUnitedSearchResultTitle {
            get {
                return ResourceManager.GetString("ToolsUnitedSearchResultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The title of Tools United page.
        /// </summary>
        public static string ToolsUnitedSearchTitle {
            get {
                return ResourceManager.GetString("ToolsUnitedSearchTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The To Order Point that exists on parameters view.
        /// </summary>
        public static string ToOrderPoint {
            get {
                return ResourceManager.GetString("ToOrderPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Top 20 Items Picked that exists on parameters view.
        /// </summary>
        public static string Top20ItemsPicked {
            get {
                return ResourceManager.GetString("Top20ItemsPicked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Top 20 Items Picked report title that exists on parameters view.
        /// </summary>
        public static string Top20ItemsPickedReport {
            get {
                return ResourceManager.GetString("Top20ItemsPickedReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Top 20 Items purchased.
        /// </summary>
        public static string Top20ItemsPurchased {
            get {
                return ResourceManager.GetString("Top20ItemsPurchased", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Top 20 Items purchased report.
        /// </summary>
        public static string Top20ItemsPurchasedReport {
            get {
                return ResourceManager.GetString("Top20ItemsPurchasedReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Cost that exists on parameters view.
        /// </summary>
        public static string TotalCost {
            get {
                return ResourceManager.GetString("TotalCost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Cost description that exists on parameters view.
        /// </summary>
        public static string TotalCostDescr {
            get {
                return ResourceManager.GetString("TotalCostDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Gross Price that exists on parameters view.
        /// </summary>
        public static string TotalGrossPrice {
            get {
                return ResourceManager.GetString("TotalGrossPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Gross Price description.
        /// </summary>
        public static string TotalGrossPriceDescr {
            get {
                return ResourceManager.GetString("TotalGrossPriceDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Order Gross Price that exists on parameters view.
        /// </summary>
        public static string TotalOrderGrossPrice {
            get {
                return ResourceManager.GetString("TotalOrderGrossPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Order Gross Price description.
        /// </summary>
        public static string TotalOrderGrossPriceDescr {
            get {
                return ResourceManager.GetString("TotalOrderGrossPriceDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Order Price that exists on parameters view.
        /// </summary>
        public static string TotalOrderPrice {
            get {
                return ResourceManager.GetString("TotalOrderPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Order Price description.
        /// </summary>
        public static string TotalOrderPriceDescr {
            get {
                return ResourceManager.GetString("TotalOrderPriceDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total Price that exists on parameters view.
        /// </summary>
        public static string TotalPrice {
            get {
                return ResourceManager.GetString("TotalPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Total price description that exists on parameters view.
        /// </summary>
        public static string TotalPriceDesc {
            get {
                return ResourceManager.GetString("TotalPriceDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The TrackLotNumbers option.
        /// </summary>
        public static string TrackLotNumbers {
            get {
                return ResourceManager.GetString("TrackLotNumbers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The transaction of order contracts list.
        /// </summary>
        public static string Transaction {
            get {
                return ResourceManager.GetString("Transaction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Transaction Quantity that exists on order info view.
        /// </summary>
        public static string TransactionQuantity {
            get {
                return ResourceManager.GetString("TransactionQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Transaction Quantity description that exists on order info view.
        /// </summary>
        public static string TransactionQuantityDesc {
            get {
                return ResourceManager.GetString("TransactionQuantityDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   Column name Transaction Type.
        /// </summary>
        public static string TransactionType {
            get {
                return ResourceManager.GetString("TransactionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The description of Transaction Type.
        /// </summary>
        public static string TransactionTypeDescr {
            get {
                return ResourceManager.GetString("TransactionTypeDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Stock Turnover transaction type filter.
        /// </summary>
        public static string TransactionTypeFilter {
            get {
                return ResourceManager.GetString("TransactionTypeFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Transaction Type that exists on ordering contract view.
        /// </summary>
        public static string TransactionTypes {
            get {
                return ResourceManager.GetString("TransactionTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The question that exists to confirm a deletion of selected transfer item on verify dialog.
        /// </summary>
        public static string TransferItemDeleteManyQuestion {
            get {
                return ResourceManager.GetString("TransferItemDeleteManyQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The transfer list.
        /// </summary>
        public static string TransferList {
            get {
                return ResourceManager.GetString("TransferList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Returns the formatted resource string.
        ///   The Notification message about program was created sucessfully.
        /// </summary>
        public static string TransferListCreatedNotification {
            get {
                return ResourceManager.GetString("TransferListCreatedNotification", resourceCulture);
            }
        }
    }
}

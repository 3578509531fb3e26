namespace Eldatix.TorvaNia.AdminPortal.Resources.Resources {
    public partial class GlobalResources {

        public static string OldStatus {
            get {
                return ResourceManager.GetString("OldStatus", resourceCulture);
            }
        }
        
        public static string Once {
            get {
                return ResourceManager.GetString("Once", resourceCulture);
            }
        }
        
        public static string Only {
            get {
                return ResourceManager.GetString("Only", resourceCulture);
            }
        }
        
        public static string OpenStorageDevice {
            get {
                return ResourceManager.GetString("OpenStorageDevice", resourceCulture);
            }
        }
        
        public static string OptimizationChangesSaved {
            get {
                return ResourceManager.GetString("OptimizationChangesSaved", resourceCulture);
            }
        }
        
        public static string OptimizedAssignmentApplied {
            get {
                return ResourceManager.GetString("OptimizedAssignmentApplied", resourceCulture);
            }
        }
        
        public static string OptimizedAssignmentApplyError {
            get {
                return ResourceManager.GetString("OptimizedAssignmentApplyError", resourceCulture);
            }
        }
        
        public static string OptimizedAssignmentsApplied {
            get {
                return ResourceManager.GetString("OptimizedAssignmentsApplied", resourceCulture);
            }
        }
        
        public static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        public static string OrderB2BSentFailed {
            get {
                return ResourceManager.GetString("OrderB2BSentFailed", resourceCulture);
            }
        }
        
        public static string OrderB2BTargetSentFailed {
            get {
                return ResourceManager.GetString("OrderB2BTargetSentFailed", resourceCulture);
            }
        }
        
        public static string OrderCancelledNotification {
            get {
                return ResourceManager.GetString("OrderCancelledNotification", resourceCulture);
            }
        }
        
        public static string OrderCode {
            get {
                return ResourceManager.GetString("OrderCode", resourceCulture);
            }
        }
        
        public static string OrderCodeDescr {
            get {
                return ResourceManager.GetString("OrderCodeDescr", resourceCulture);
            }
        }
        
        public static string OrderCodes {
            get {
                return ResourceManager.GetString("OrderCodes", resourceCulture);
            }
        }
        
        public static string OrderColumn {
            get {
                return ResourceManager.GetString("OrderColumn", resourceCulture);
            }
        }
        
        public static string OrderCurrency {
            get {
                return ResourceManager.GetString("OrderCurrency", resourceCulture);
            }
        }
        
        public static string OrderCurrencyDescr {
            get {
                return ResourceManager.GetString("OrderCurrencyDescr", resourceCulture);
            }
        }
        
        public static string OrderDate {
            get {
                return ResourceManager.GetString("OrderDate", resourceCulture);
            }
        }
        
        public static string OrderDateDesc {
            get {
                return ResourceManager.GetString("OrderDateDesc", resourceCulture);
            }
        }
        
        public static string OrderDeleteQuestion {
            get {
                return ResourceManager.GetString("OrderDeleteQuestion", resourceCulture);
            }
        }
        
        public static string OrderDeleteSelected {
            get {
                return ResourceManager.GetString("OrderDeleteSelected", resourceCulture);
            }
        }
        
        public static string OrderDirectlyToSatellite {
            get {
                return ResourceManager.GetString("OrderDirectlyToSatellite", resourceCulture);
            }
        }
        
        public static string OrderedItems {
            get {
                return ResourceManager.GetString("OrderedItems", resourceCulture);
            }
        }
        
        public static string OrderGrossPricePerUnit {
            get {
                return ResourceManager.GetString("OrderGrossPricePerUnit", resourceCulture);
            }
        }
        
        public static string OrderGrossPricePerUnitDescr {
            get {
                return ResourceManager.GetString("OrderGrossPricePerUnitDescr", resourceCulture);
            }
        }
        
        public static string OrderID {
            get {
                return ResourceManager.GetString("OrderID", resourceCulture);
            }
        }
        
        public static string OrderIDDescr {
            get {
                return ResourceManager.GetString("OrderIDDescr", resourceCulture);
            }
        }
        
        public static string OrderIDPrefix {
            get {
                return ResourceManager.GetString("OrderIDPrefix", resourceCulture);
            }
        }
        
        public static string OrderingPeriod {
            get {
                return ResourceManager.GetString("OrderingPeriod", resourceCulture);
            }
        }
        
        public static string OrderItem {
            get {
                return ResourceManager.GetString("OrderItem", resourceCulture);
            }
        }
        
        public static string OrderItemDeleteManyQuestion {
            get {
                return ResourceManager.GetString("OrderItemDeleteManyQuestion", resourceCulture);
            }
        }
        
        public static string OrderItemDeleteQuestion {
            get {
                return ResourceManager.GetString("OrderItemDeleteQuestion", resourceCulture);
            }
        }
        
        public static string OrderItemExpectedDate {
            get {
                return ResourceManager.GetString("OrderItemExpectedDate", resourceCulture);
            }
        }
        
        public static string OrderItemExpectedDateDesc {
            get {
                return ResourceManager.GetString("OrderItemExpectedDateDesc", resourceCulture);
            }
        }
        
        public static string OrderItemNew {
            get {
                return ResourceManager.GetString("OrderItemNew", resourceCulture);
            }
        }
        
        public static string OrderItemRequestedDeliveryDate {
            get {
                return ResourceManager.GetString("OrderItemRequestedDeliveryDate", resourceCulture);
            }
        }
        
        public static string OrderItemRequestedDeliveryDateDesc {
            get {
                return ResourceManager.GetString("OrderItemRequestedDeliveryDateDesc", resourceCulture);
            }
        }
        
        public static string OrderItemUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("OrderItemUnsavedNewQuestion", resourceCulture);
            }
        }
        
        public static string OrderItemUnsavedQuestion {
            get {
                return ResourceManager.GetString("OrderItemUnsavedQuestion", resourceCulture);
            }
        }
        
        public static string OrderLateNotification {
            get {
                return ResourceManager.GetString("OrderLateNotification", resourceCulture);
            }
        }
        
        public static string OrderLineRefDescr {
            get {
                return ResourceManager.GetString("OrderLineRefDescr", resourceCulture);
            }
        }
        
        public static string OrderLineReference {
            get {
                return ResourceManager.GetString("OrderLineReference", resourceCulture);
            }
        }
        
        public static string OrderList {
            get {
                return ResourceManager.GetString("OrderList", resourceCulture);
            }
        }
        
        public static string OrderLists {
            get {
                return ResourceManager.GetString("OrderLists", resourceCulture);
            }
        }
        
        public static string OrderNew {
            get {
                return ResourceManager.GetString("OrderNew", resourceCulture);
            }
        }
        
        public static string OrderNotes {
            get {
                return ResourceManager.GetString("OrderNotes", resourceCulture);
            }
        }
        
        public static string OrderNotesDesc {
            get {
                return ResourceManager.GetString("OrderNotesDesc", resourceCulture);
            }
        }
        
        public static string OrderPoint {
            get {
                return ResourceManager.GetString("OrderPoint", resourceCulture);
            }
        }
        
        public static string OrderPointBefore {
            get {
                return ResourceManager.GetString("OrderPointBefore", resourceCulture);
            }
        }
        
        public static string OrderPointDescr {
            get {
                return ResourceManager.GetString("OrderPointDescr", resourceCulture);
            }
        }
        
        public static string OrderPointProposed {
            get {
                return ResourceManager.GetString("OrderPointProposed", resourceCulture);
            }
        }
        
        public static string OrderPreviewFailed {
            get {
                return ResourceManager.GetString("OrderPreviewFailed", resourceCulture);
            }
        }
        
        public static string OrderPricePerUnit {
            get {
                return ResourceManager.GetString("OrderPricePerUnit", resourceCulture);
            }
        }
        
        public static string OrderPricePerUnitDescr {
            get {
                return ResourceManager.GetString("OrderPricePerUnitDescr", resourceCulture);
            }
        }
        
        public static string OrderQuantity {
            get {
                return ResourceManager.GetString("OrderQuantity", resourceCulture);
            }
        }
        
        public static string OrderQuantityDescr {
            get {
                return ResourceManager.GetString("OrderQuantityDescr", resourceCulture);
            }
        }
        
        public static string OrderRefDescr {
            get {
                return ResourceManager.GetString("OrderRefDescr", resourceCulture);
            }
        }
        
        public static string OrderReference {
            get {
                return ResourceManager.GetString("OrderReference", resourceCulture);
            }
        }
        
        public static string OrdersBreadCrumbTitle {
            get {
                return ResourceManager.GetString("OrdersBreadCrumbTitle", resourceCulture);
            }
        }
        
        public static string ordersDataSource {
            get {
                return ResourceManager.GetString("ordersDataSource", resourceCulture);
            }
        }
        
        public static string OrderSendFailedNotification {
            get {
                return ResourceManager.GetString("OrderSendFailedNotification", resourceCulture);
            }
        }
        
        public static string OrderSendStarted {
            get {
                return ResourceManager.GetString("OrderSendStarted", resourceCulture);
            }
        }
        
        public static string OrderSentFailed {
            get {
                return ResourceManager.GetString("OrderSentFailed", resourceCulture);
            }
        }
        
        public static string OrderSentFinishedWithErrors {
            get {
                return ResourceManager.GetString("OrderSentFinishedWithErrors", resourceCulture);
            }
        }
        
        public static string OrderSentNotification {
            get {
                return ResourceManager.GetString("OrderSentNotification", resourceCulture);
            }
        }
        
        public static string OrderSentSuccessfully {
            get {
                return ResourceManager.GetString("OrderSentSuccessfully", resourceCulture);
            }
        }
        
        public static string OrderStatus {
            get {
                return ResourceManager.GetString("OrderStatus", resourceCulture);
            }
        }
        
        public static string OrderStatusDesc {
            get {
                return ResourceManager.GetString("OrderStatusDesc", resourceCulture);
            }
        }
        
        public static string OrderStatuses {
            get {
                return ResourceManager.GetString("OrderStatuses", resourceCulture);
            }
        }
        
        public static string OrderSuccessfullyScheduledForSending {
            get {
                return ResourceManager.GetString("OrderSuccessfullyScheduledForSending", resourceCulture);
            }
        }
        
        public static string OrdersWereNotBeenDeleted {
            get {
                return ResourceManager.GetString("OrdersWereNotBeenDeleted", resourceCulture);
            }
        }
        
        public static string OrderTargetSentFailed {
            get {
                return ResourceManager.GetString("OrderTargetSentFailed", resourceCulture);
            }
        }
        
        public static string OrderTemplate {
            get {
                return ResourceManager.GetString("OrderTemplate", resourceCulture);
            }
        }
        
        public static string OrderTemplateDeleteQuestion {
            get {
                return ResourceManager.GetString("OrderTemplateDeleteQuestion", resourceCulture);
            }
        }
        
        public static string OrderTemplateNewQuestion {
            get {
                return ResourceManager.GetString("OrderTemplateNewQuestion", resourceCulture);
            }
        }
        
        public static string OrderTemplateUnsavedQuestion {
            get {
                return ResourceManager.GetString("OrderTemplateUnsavedQuestion", resourceCulture);
            }
        }
        
        public static string OrderType {
            get {
                return ResourceManager.GetString("OrderType", resourceCulture);
            }
        }
        
        public static string OrderTypeDesc {
            get {
                return ResourceManager.GetString("OrderTypeDesc", resourceCulture);
            }
        }
        
        public static string OrderTypes {
            get {
                return ResourceManager.GetString("OrderTypes", resourceCulture);
            }
        }
        
        public static string OrderUnitOfMeasure {
            get {
                return ResourceManager.GetString("OrderUnitOfMeasure", resourceCulture);
            }
        }
        
        public static string OrderUnitOfMeasureDescr {
            get {
                return ResourceManager.GetString("OrderUnitOfMeasureDescr", resourceCulture);
            }
        }
        
        public static string OrderUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("OrderUnsavedNewQuestion", resourceCulture);
            }
        }
        
        public static string OrderUnsavedQuestion {
            get {
                return ResourceManager.GetString("OrderUnsavedQuestion", resourceCulture);
            }
        }
        
        public static string Outgoing {
            get {
                return ResourceManager.GetString("Outgoing", resourceCulture);
            }
        }
        
        public static string OutOfStock {
            get {
                return ResourceManager.GetString("OutOfStock", resourceCulture);
            }
        }
        
        public static string OutOfStockRule {
            get {
                return ResourceManager.GetString("OutOfStockRule", resourceCulture);
            }
        }
        
        public static string OwnCategory {
            get {
                return ResourceManager.GetString("OwnCategory", resourceCulture);
            }
        }
        
        public static string OwnClassification {
            get {
                return ResourceManager.GetString("OwnClassification", resourceCulture);
            }
        }
        
        public static string OwnClassificationABC {
            get {
                return ResourceManager.GetString("OwnClassificationABC", resourceCulture);
            }
        }
        
        public static string OwnClassificationDescr {
            get {
                return ResourceManager.GetString("OwnClassificationDescr", resourceCulture);
            }
        }
        
        public static string OwnItemId {
            get {
                return ResourceManager.GetString("OwnItemId", resourceCulture);
            }
        }
        
        public static string PackageDimensions {
            get {
                return ResourceManager.GetString("PackageDimensions", resourceCulture);
            }
        }
        
        public static string PackageItemId {
            get {
                return ResourceManager.GetString("PackageItemId", resourceCulture);
            }
        }
        
        public static string PackageQuantity {
            get {
                return ResourceManager.GetString("PackageQuantity", resourceCulture);
            }
        }
        
        public static string PAGAssignment {
            get {
                return ResourceManager.GetString("PAGAssignment", resourceCulture);
            }
        }
        
        public static string PAGAssignmentDeleteQuestion {
            get {
                return ResourceManager.GetString("PAGAssignmentDeleteQuestion", resourceCulture);
            }
        }
        
        public static string PAGBreadCrumbTitle {
            get {
                return ResourceManager.GetString("PAGBreadCrumbTitle", resourceCulture);
            }
        }
        
        public static string PAGDeleteQuestion {
            get {
                return ResourceManager.GetString("PAGDeleteQuestion", resourceCulture);
            }
        }
        
        public static string PAGDeleteSelected {
            get {
                return ResourceManager.GetString("PAGDeleteSelected", resourceCulture);
            }
        }
        
        public static string PAGItemDeleteQuestion {
            get {
                return ResourceManager.GetString("PAGItemDeleteQuestion", resourceCulture);
            }
        }
        
        public static string PAGNew {
            get {
                return ResourceManager.GetString("PAGNew", resourceCulture);
            }
        }
        
        public static string PAGRestriction {
            get {
                return ResourceManager.GetString("PAGRestriction", resourceCulture);
            }
        }
        
        public static string PAGRestrictionDeleteQuestion {
            get {
                return ResourceManager.GetString("PAGRestrictionDeleteQuestion", resourceCulture);
            }
        }
        
        public static string PAGRestrictionNew {
            get {
                return ResourceManager.GetString("PAGRestrictionNew", resourceCulture);
            }
        }
        
        public static string PAGRestrictionUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("PAGRestrictionUnsavedNewQuestion", resourceCulture);
            }
        }
        
        public static string PAGRestrictionUnsavedQuestion {
            get {
                return ResourceManager.GetString("PAGRestrictionUnsavedQuestion", resourceCulture);
            }
        }
        
        public static string PAGUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("PAGUnsavedNewQuestion", resourceCulture);
            }
        }
        
        public static string PAGUnsavedQuestion {
            get {
                return ResourceManager.GetString("PAGUnsavedQuestion", resourceCulture);
            }
        }
        
        public static string PartNo {
            get {
                return ResourceManager.GetString("PartNo", resourceCulture);
            }
        }
        
        public static string PasswordRules {
            get {
                return ResourceManager.GetString("PasswordRules", resourceCulture);
            }
        }
        
        public static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        public static string PDFTemplate {
            get {
                return ResourceManager.GetString("PDFTemplate", resourceCulture);
            }
        }
        
        public static string Per {
            get {
                return ResourceManager.GetString("Per", resourceCulture);
            }
        }
        
        public static string PercentOfTotalCost {
            get {
                return ResourceManager.GetString("PercentOfTotalCost", resourceCulture);
            }
        }
        
        public static string PercentOfTotalCostCumulative {
            get {
                return ResourceManager.GetString("PercentOfTotalCostCumulative", resourceCulture);
            }
        }
        
        public static string Period {
            get {
                return ResourceManager.GetString("Period", resourceCulture);
            }
        }
        
        public static string PerYear {
            get {
                return ResourceManager.GetString("PerYear", resourceCulture);
            }
        }
        
        public static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }
        
        public static string PhysicalLevelID {
            get {
                return ResourceManager.GetString("PhysicalLevelID", resourceCulture);
            }
        }
        
        public static string PhysicalLocation {
            get {
                return ResourceManager.GetString("PhysicalLocation", resourceCulture);
            }
        }
        
        public static string PhysicalMax {
            get {
                return ResourceManager.GetString("PhysicalMax", resourceCulture);
            }
        }
        
        public static string PhysicalMaxQuantity {
            get {
                return ResourceManager.GetString("PhysicalMaxQuantity", resourceCulture);
            }
        }
        
        public static string PhysicalMaxQuantityDescr {
            get {
                return ResourceManager.GetString("PhysicalMaxQuantityDescr", resourceCulture);
            }
        }
        
        public static string PhysicalQuantity {
            get {
                return ResourceManager.GetString("PhysicalQuantity", resourceCulture);
            }
        }
        
        public static string PhysicalQuantityDescr {
            get {
                return ResourceManager.GetString("PhysicalQuantityDescr", resourceCulture);
            }
        }
        
        public static string Pick {
            get {
                return ResourceManager.GetString("Pick", resourceCulture);
            }
        }
        
        public static string PickedBy {
            get {
                return ResourceManager.GetString("PickedBy", resourceCulture);
            }
        }
        
        public static string PickedForServiceQty {
            get {
                return ResourceManager.GetString("PickedForServiceQty", resourceCulture);
            }
        }
        
        public static string PickedItemsLocationsOverviewBreadCrumbTitle {
            get {
                return ResourceManager.GetString("PickedItemsLocationsOverviewBreadCrumbTitle", resourceCulture);
            }
        }
        
        public static string PickedItemsLocationsOverviewExportFilePrepared {
            get {
                return ResourceManager.GetString("PickedItemsLocationsOverviewExportFilePrepared", resourceCulture);
            }
        }
        
        public static string PickedItemsLocationsOverviewExportScheduled {
            get {
                return ResourceManager.GetString("PickedItemsLocationsOverviewExportScheduled", resourceCulture);
            }
        }
        
        public static string PickedOn {
            get {
                return ResourceManager.GetString("PickedOn", resourceCulture);
            }
        }
        
        public static string PickedQuantity {
            get {
                return ResourceManager.GetString("PickedQuantity", resourceCulture);
            }
        }
        
        public static string PickedQuantityDesc {
            get {
                return ResourceManager.GetString("PickedQuantityDesc", resourceCulture);
            }
        }
        
        public static string PickedQuantityDescr {
            get {
                return ResourceManager.GetString("PickedQuantityDescr", resourceCulture);
            }
        }
        
        public static string PickList {
            get {
                return ResourceManager.GetString("PickList", resourceCulture);
            }
        }
        
        public static string PickListCostAllocationPredefined {
            get {
                return ResourceManager.GetString("PickListCostAllocationPredefined", resourceCulture);
            }
        }
        
        public static string PickListCostAllocationPredefinedDesc {
            get {
                return ResourceManager.GetString("PickListCostAllocationPredefinedDesc", resourceCulture);
            }
        }
        
        public static string PickListCostAllocationTitle {
            get {
                return ResourceManager.GetString("PickListCostAllocationTitle", resourceCulture);
            }
        }
        
        public static string PickListCostAllocationUserSelected {
            get {
                return ResourceManager.GetString("PickListCostAllocationUserSelected", resourceCulture);
            }
        }
        
        public static string PickListCostAllocationUserSelectedDesc {
            get {
                return ResourceManager.GetString("PickListCostAllocationUserSelectedDesc", resourceCulture);
            }
        }
        
        public static string PickListDeleteQuestion {
            get {
                return ResourceManager.GetString("PickListDeleteQuestion", resourceCulture);
            }
        }
        
        public static string PickListDeleteSelected {
            get {
                return ResourceManager.GetString("PickListDeleteSelected", resourceCulture);
            }
        }
        
        public static string PickListDescr {
            get {
                return ResourceManager.GetString("PickListDescr", resourceCulture);
            }
        }
        
        public static string PickListExternalId {
            get {
                return ResourceManager.GetString("PickListExternalId", resourceCulture);
            }
        }
        
        public static string PickListExternalIdDescr {
            get {
                return ResourceManager.GetString("PickListExternalIdDescr", resourceCulture);
            }
        }
        
        public static string PickListExternalIds {
            get {
                return ResourceManager.GetString("PickListExternalIds", resourceCulture);
            }
        }
        
        public static string PickListFilters {
            get {
                return ResourceManager.GetString("PickListFilters", resourceCulture);
            }
        }
        
        public static string PickListItem {
            get {
                return ResourceManager.GetString("PickListItem", resourceCulture);
            }
        }
        
        public static string PickListItemDeleteManyQuestion {
            get {
                return ResourceManager.GetString("PickListItemDeleteManyQuestion", resourceCulture);
            }
        }
        
        public static string PickListItemDeleteQuestion {
            get {
                return ResourceManager.GetString("PickListItemDeleteQuestion", resourceCulture);
            }
        }
        
        public static string PickListItemNew {
            get {
                return ResourceManager.GetString("PickListItemNew", resourceCulture);
            }
        }
        
        public static string PickListItemsNew {
            get {
                return ResourceManager.GetString("PickListItemsNew", resourceCulture);
            }
        }
        
        public static string PickListItemsWereNotBeenDeleted {
            get {
                return ResourceManager.GetString("PickListItemsWereNotBeenDeleted", resourceCulture);
            }
        }
        
        public static string PickListItemUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("PickListItemUnsavedNewQuestion", resourceCulture);
            }
        }
        
        public static string PickListItemUnsavedQuestion {
            get {
                return ResourceManager.GetString("PickListItemUnsavedQuestion", resourceCulture);
            }
        }
        
        public static string PickListName {
            get {
                return ResourceManager.GetString("PickListName", resourceCulture);
            }
        }
        
        public static string PickListNew {
            get {
                return ResourceManager.GetString("PickListNew", resourceCulture);
            }
        }
        
        public static string PickListsTitle {
            get {
                return ResourceManager.GetString("PickListsTitle", resourceCulture);
            }
        }
        
        public static string PickListTitle {
            get {
                return ResourceManager.GetString("PickListTitle", resourceCulture);
            }
        }
        
        public static string PickListTransactionHistoryReportTitle {
            get {
                return ResourceManager.GetString("PickListTransactionHistoryReportTitle", resourceCulture);
            }
        }
        
        public static string PickListUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("PickListUnsavedNewQuestion", resourceCulture);
            }
        }
        
        public static string PickListUnsavedQuestion {
            get {
                return ResourceManager.GetString("PickListUnsavedQuestion", resourceCulture);
            }
        }
        
        public static string PlaceAllToService {
            get {
                return ResourceManager.GetString("PlaceAllToService", resourceCulture);
            }
        }
        
        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        public static string Positions {
            get {
                return ResourceManager.GetString("Positions", resourceCulture);
            }
        }
        
        public static string PostalCode {
            get {
                return ResourceManager.GetString("PostalCode", resourceCulture);
            }
        }
        
        public static string PreviewForConsignmentInvoicePrepared {
            get {
                return ResourceManager.GetString("PreviewForConsignmentInvoicePrepared", resourceCulture);
            }
        }
        
        public static string PreviewForPurchaseOrderPrepared {
            get {
                return ResourceManager.GetString("PreviewForPurchaseOrderPrepared", resourceCulture);
            }
        }
        
        public static string Price {
            get {
                return ResourceManager.GetString("Price", resourceCulture);
            }
        }
        
        public static string PricePerPiece {
            get {
                return ResourceManager.GetString("PricePerPiece", resourceCulture);
            }
        }
        
        public static string PricePerPieceDescr {
            get {
                return ResourceManager.GetString("PricePerPieceDescr", resourceCulture);
            }
        }
        
        public static string PricePerUnit {
            get {
                return ResourceManager.GetString("PricePerUnit", resourceCulture);
            }
        }
        
        public static string PricePerUnitDescr {
            get {
                return ResourceManager.GetString("PricePerUnitDescr", resourceCulture);
            }
        }
        
        public static string PriceUpdateInfoTitle {
            get {
                return ResourceManager.GetString("PriceUpdateInfoTitle", resourceCulture);
            }
        }
        
        public static string PriceUpdateTaskFailed {
            get {
                return ResourceManager.GetString("PriceUpdateTaskFailed", resourceCulture);
            }
        }
        
        public static string PriceUpdateTaskFinished {
            get {
                return ResourceManager.GetString("PriceUpdateTaskFinished", resourceCulture);
            }
        }
        
        public static string PriceUpdateTaskInfoTitle {
            get {
                return ResourceManager.GetString("PriceUpdateTaskInfoTitle", resourceCulture);
            }
        }
        
        public static string PrimaryContact {
            get {
                return ResourceManager.GetString("PrimaryContact", resourceCulture);
            }
        }
        
        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        public static string Priority {
            get {
                return ResourceManager.GetString("Priority", resourceCulture);
            }
        }
        
        public static string Proceed {
            get {
                return ResourceManager.GetString("Proceed", resourceCulture);
            }
        }
        
        public static string ProductAccessGroup {
            get {
                return ResourceManager.GetString("ProductAccessGroup", resourceCulture);
            }
        }
        
        public static string ProductAccessGroupsWereNotBeenDeleted {
            get {
                return ResourceManager.GetString("ProductAccessGroupsWereNotBeenDeleted", resourceCulture);
            }
        }
        
        public static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        public static string ProposedClassification {
            get {
                return ResourceManager.GetString("ProposedClassification", resourceCulture);
            }
        }
        
        public static string ProposedSettings {
            get {
                return ResourceManager.GetString("ProposedSettings", resourceCulture);
            }
        }
        
        public static string PurchaseCurrency {
            get {
                return ResourceManager.GetString("PurchaseCurrency", resourceCulture);
            }
        }
        
        public static string PurchaseCurrencyDescr {
            get {
                return ResourceManager.GetString("PurchaseCurrencyDescr", resourceCulture);
            }
        }
        
        public static string PurchasedQty {
            get {
                return ResourceManager.GetString("PurchasedQty", resourceCulture);
            }
        }
        
        public static string PurchasedQuantity {
            get {
                return ResourceManager.GetString("PurchasedQuantity", resourceCulture);
            }
        }
        
        public static string PurchasedQuantityDescr {
            get {
                return ResourceManager.GetString("PurchasedQuantityDescr", resourceCulture);
            }
        }
        
        public static string PurchasedQuantityIncreased {
            get {
                return ResourceManager.GetString("PurchasedQuantityIncreased", resourceCulture);
            }
        }
        
        public static string PurchasedQuantityMustBeMultipleOf {
            get {
                return ResourceManager.GetString("PurchasedQuantityMustBeMultipleOf", resourceCulture);
            }
        }
        
        public static string PurchaseGrossPrice {
            get {
                return ResourceManager.GetString("PurchaseGrossPrice", resourceCulture);
            }
        }
        
        public static string PurchaseGrossValue {
            get {
                return ResourceManager.GetString("PurchaseGrossValue", resourceCulture);
            }
        }
        
        public static string PurchaseGrossValueDescr {
            get {
                return ResourceManager.GetString("PurchaseGrossValueDescr", resourceCulture);
            }
        }
        
        public static string PurchaseLevelFilter {
            get {
                return ResourceManager.GetString("PurchaseLevelFilter", resourceCulture);
            }
        }
        
        public static string PurchaseOrder {
            get {
                return ResourceManager.GetString("PurchaseOrder", resourceCulture);
            }
        }
        
        public static string PurchaseOrderEvolutionReport {
            get {
                return ResourceManager.GetString("PurchaseOrderEvolutionReport", resourceCulture);
            }
        }
        
        public static string PurchaseOrderItem {
            get {
                return ResourceManager.GetString("PurchaseOrderItem", resourceCulture);
            }
        }
        
        public static string PurchaseOrderItemsForTitle {
            get {
                return ResourceManager.GetString("PurchaseOrderItemsForTitle", resourceCulture);
            }
        }
        
        public static string PurchaseOrderItemsWereNotBeenDeleted {
            get {
                return ResourceManager.GetString("PurchaseOrderItemsWereNotBeenDeleted", resourceCulture);
            }
        }
        
        public static string PurchasePackageQuantity {
            get {
                return ResourceManager.GetString("PurchasePackageQuantity", resourceCulture);
            }
        }
        
        public static string PurchasePackageQuantityDescr {
            get {
                return ResourceManager.GetString("PurchasePackageQuantityDescr", resourceCulture);
            }
        }
        
        public static string PurchasePrice {
            get {
                return ResourceManager.GetString("PurchasePrice", resourceCulture);
            }
        }
        
        public static string PurchasePricePerPiece {
            get {
                return ResourceManager.GetString("PurchasePricePerPiece", resourceCulture);
            }
        }
        
        public static string PurchasesByVendors {
            get {
                return ResourceManager.GetString("PurchasesByVendors", resourceCulture);
            }
        }
        
        public static string PurchaseSettingsTabTitle {
            get {
                return ResourceManager.GetString("PurchaseSettingsTabTitle", resourceCulture);
            }
        }
        
        public static string PurchaseSingleLevelReport {
            get {
                return ResourceManager.GetString("PurchaseSingleLevelReport", resourceCulture);
            }
        }
        
        public static string PurchaseUnitGrossPrice {
            get {
                return ResourceManager.GetString("PurchaseUnitGrossPrice", resourceCulture);
            }
        }
        
        public static string PurchaseUnitGrossPriceDescr {
            get {
                return ResourceManager.GetString("PurchaseUnitGrossPriceDescr", resourceCulture);
            }
        }
        
        public static string PurchaseUnitOfMeasure {
            get {
                return ResourceManager.GetString("PurchaseUnitOfMeasure", resourceCulture);
            }
        }
        
        public static string PurchaseUnitOfMeasureDescr {
            get {
                return ResourceManager.GetString("PurchaseUnitOfMeasureDescr", resourceCulture);
            }
        }
        
        public static string PurchaseUnitPrice {
            get {
                return ResourceManager.GetString("PurchaseUnitPrice", resourceCulture);
            }
        }
        
        public static string PurchaseUnitPriceDescr {
            get {
                return ResourceManager.GetString("PurchaseUnitPriceDescr", resourceCulture);
            }
        }
        
        public static string PurchaseValue {
            get {
                return ResourceManager.GetString("PurchaseValue", resourceCulture);
            }
        }
        
        public static string PurchaseValueDescr {
            get {
                return ResourceManager.GetString("PurchaseValueDescr", resourceCulture);
            }
        }
        
        public static string Qty {
            get {
                return ResourceManager.GetString("Qty", resourceCulture);
            }
        }
        
        public static string QtyDiscrepancy {
            get {
                return ResourceManager.GetString("QtyDiscrepancy", resourceCulture);
            }
        }
        
        public static string QtyDiscrepancyDescr {
            get {
                return ResourceManager.GetString("QtyDiscrepancyDescr", resourceCulture);
            }
        }
        
        public static string QtyExpected {
            get {
                return ResourceManager.GetString("QtyExpected", resourceCulture);
            }
        }
        
        public static string QtyForServicePieces {
            get {
                return ResourceManager.GetString("QtyForServicePieces", resourceCulture);
            }
        }
        
        public static string QtyForTransfer {
            get {
                return ResourceManager.GetString("QtyForTransfer", resourceCulture);
            }
        }
        
        public static string QtyInStock {
            get {
                return ResourceManager.GetString("QtyInStock", resourceCulture);
            }
        }
        
        public static string QtyInTransfer {
            get {
                return ResourceManager.GetString("QtyInTransfer", resourceCulture);
            }
        }
    }
}

namespace Eldatix.TorvaNia.AdminPortal.Resources.Resources {
    using System;
    
    
    public partial class GlobalResources {
        
        /// <summary>
        ///   Looks up a localized resource string similar to Do you really want to update selected assignments to {0} status?.
        /// </summary>
        public static string DoYouReallyWantToUpdateSelectedAssignments {
            get {
                return ResourceManager.GetString("DoYouReallyWantToUpdateSelectedAssignments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Do you really want to update selected items to {0} status?.
        /// </summary>
        public static string DoYouReallyWantToUpdateSelectedItems {
            get {
                return ResourceManager.GetString("DoYouReallyWantToUpdateSelectedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Do you really want to release storage device ?.
        /// </summary>
        public static string DoYouRealyWantToReleaseStorageDevice {
            get {
                return ResourceManager.GetString("DoYouRealyWantToReleaseStorageDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Dummy Widget.
        /// </summary>
        public static string DummyWidget {
            get {
                return ResourceManager.GetString("DummyWidget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Durable.
        /// </summary>
        public static string Durable {
            get {
                return ResourceManager.GetString("Durable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to EAN Code.
        /// </summary>
        public static string EANCode {
            get {
                return ResourceManager.GetString("EANCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Edit.
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Empty.
        /// </summary>
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Empty.
        /// </summary>
        public static string EmptyFilterValue {
            get {
                return ResourceManager.GetString("EmptyFilterValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Empty.
        /// </summary>
        public static string EmptyPlaceholder {
            get {
                return ResourceManager.GetString("EmptyPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to End date.
        /// </summary>
        public static string EndDate {
            get {
                return ResourceManager.GetString("EndDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Enter Custom Value.
        /// </summary>
        public static string EnterCALevelCustomValue {
            get {
                return ResourceManager.GetString("EnterCALevelCustomValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Enter Quantity.
        /// </summary>
        public static string EnterQuantity {
            get {
                return ResourceManager.GetString("EnterQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entity.
        /// </summary>
        public static string Entity {
            get {
                return ResourceManager.GetString("Entity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entity has been deleted.
        /// </summary>
        public static string EntityHasBeenDeleted {
            get {
                return ResourceManager.GetString("EntityHasBeenDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entity has been successfully saved.
        /// </summary>
        public static string EntityHasBeenSuccessfullySaved {
            get {
                return ResourceManager.GetString("EntityHasBeenSuccessfullySaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entity history detail - {0}.
        /// </summary>
        public static string EntityHistoryDetailTitle {
            get {
                return ResourceManager.GetString("EntityHistoryDetailTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Deleted.
        /// </summary>
        public static string EntityStateDeleted {
            get {
                return ResourceManager.GetString("EntityStateDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Restricted.
        /// </summary>
        public static string EntityStateRestricted {
            get {
                return ResourceManager.GetString("EntityStateRestricted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entries added.
        /// </summary>
        public static string EntriesAdded {
            get {
                return ResourceManager.GetString("EntriesAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entries deleted.
        /// </summary>
        public static string EntriesDeleted {
            get {
                return ResourceManager.GetString("EntriesDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entries skipped.
        /// </summary>
        public static string EntriesSkipped {
            get {
                return ResourceManager.GetString("EntriesSkipped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Entries updated.
        /// </summary>
        public static string EntriesUpdated {
            get {
                return ResourceManager.GetString("EntriesUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Exportlist.
        /// </summary>
        public static string EportTitle {
            get {
                return ResourceManager.GetString("EportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to ERP Integration.
        /// </summary>
        public static string ERPBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ERPBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to ERP Settings.
        /// </summary>
        public static string ERPSettings {
            get {
                return ResourceManager.GetString("ERPSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Data Send Completed Successfully.
        /// </summary>
        public static string ERPSettingSendNowSuccess {
            get {
                return ResourceManager.GetString("ERPSettingSendNowSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to You are leaving Unsaved page. Do you really want to leave it without saving?.
        /// </summary>
        public static string ERPUnsavedQuestion {
            get {
                return ResourceManager.GetString("ERPUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Evaluation State.
        /// </summary>
        public static string EvaluationState {
            get {
                return ResourceManager.GetString("EvaluationState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Event.
        /// </summary>
        public static string Event {
            get {
                return ResourceManager.GetString("Event", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Event Log.
        /// </summary>
        public static string EventLog {
            get {
                return ResourceManager.GetString("EventLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Event Log.
        /// </summary>
        public static string EventLogBreadCrumbTitle {
            get {
                return ResourceManager.GetString("EventLogBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Excel template.
        /// </summary>
        public static string ExcelTemplate {
            get {
                return ResourceManager.GetString("ExcelTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Exclude.
        /// </summary>
        public static string Exclude {
            get {
                return ResourceManager.GetString("Exclude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Excluded Items Count.
        /// </summary>
        public static string ExcludedItemsCount {
            get {
                return ResourceManager.GetString("ExcludedItemsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Exclude currently assigned durable items in the devices for service.
        /// </summary>
        public static string ExcludeDurableItemsForService {
            get {
                return ResourceManager.GetString("ExcludeDurableItemsForService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Exclude used/refurbished durable items.
        /// </summary>
        public static string ExcludeUsedRefurbishedDurableItems {
            get {
                return ResourceManager.GetString("ExcludeUsedRefurbishedDurableItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Expected Quantity.
        /// </summary>
        public static string ExcpectedQty {
            get {
                return ResourceManager.GetString("ExcpectedQty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Expand all.
        /// </summary>
        public static string ExpandAll {
            get {
                return ResourceManager.GetString("ExpandAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Expected Date.
        /// </summary>
        public static string ExpectedDate {
            get {
                return ResourceManager.GetString("ExpectedDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Expected From Orders.
        /// </summary>
        public static string ExpectedFromOrders {
            get {
                return ResourceManager.GetString("ExpectedFromOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Expected Quantity.
        /// </summary>
        public static string ExpectedQuantity {
            get {
                return ResourceManager.GetString("ExpectedQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Expiration Date.
        /// </summary>
        public static string ExpirationDate {
            get {
                return ResourceManager.GetString("ExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Export.
        /// </summary>
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Exported by.
        /// </summary>
        public static string ExportedBy {
            get {
                return ResourceManager.GetString("ExportedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Exported File List.
        /// </summary>
        public static string ExportedFileList {
            get {
                return ResourceManager.GetString("ExportedFileList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Export &amp; Import.
        /// </summary>
        public static string ExportImport {
            get {
                return ResourceManager.GetString("ExportImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Export Results.
        /// </summary>
        public static string ExportResultBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ExportResultBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Export Results.
        /// </summary>
        public static string ExportResultsTitle {
            get {
                return ResourceManager.GetString("ExportResultsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Unable to remove export task. [detail:{0}].
        /// </summary>
        public static string ExportTaskCleanFailed {
            get {
                return ResourceManager.GetString("ExportTaskCleanFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Failed.
        /// </summary>
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to False.
        /// </summary>
        public static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        public static string FeatureDescriptionEbbotMitedor {
            get {
                return ResourceManager.GetString("FeatureDescriptionEbbotMitedor", resourceCulture);
            }
        }
        
        public static string FeatureDescriptionEbbotNeutral {
            get {
                return ResourceManager.GetString("FeatureDescriptionEbbotNeutral", resourceCulture);
            }
        }
        
        public static string FeatureDescriptionEbbotNoTheme {
            get {
                return ResourceManager.GetString("FeatureDescriptionEbbotNoTheme", resourceCulture);
            }
        }
        
        public static string FeatureDescriptionEbbotPramet {
            get {
                return ResourceManager.GetString("FeatureDescriptionEbbotPramet", resourceCulture);
            }
        }
        
        public static string FeatureDescriptionEbbotValvilia {
            get {
                return ResourceManager.GetString("FeatureDescriptionEbbotValvilia", resourceCulture);
            }
        }
        
        public static string FeatureDescriptionEbbotZalvivia {
            get {
                return ResourceManager.GetString("FeatureDescriptionEbbotZalvivia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Field.
        /// </summary>
        public static string Field {
            get {
                return ResourceManager.GetString("Field", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Field Name.
        /// </summary>
        public static string FieldName {
            get {
                return ResourceManager.GetString("FieldName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Filename.
        /// </summary>
        public static string Filename {
            get {
                return ResourceManager.GetString("Filename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to The file size is of invalid size. Please upload another file..
        /// </summary>
        public static string FileSizeInvalid {
            get {
                return ResourceManager.GetString("FileSizeInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Fill to max.
        /// </summary>
        public static string FillToMax {
            get {
                return ResourceManager.GetString("FillToMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Filter Lists.
        /// </summary>
        public static string FilteLists {
            get {
                return ResourceManager.GetString("FilteLists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Filter.
        /// </summary>
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Filter items.
        /// </summary>
        public static string FilterItems {
            get {
                return ResourceManager.GetString("FilterItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Finish.
        /// </summary>
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Fixed Quantities.
        /// </summary>
        public static string FixedQuantities {
            get {
                return ResourceManager.GetString("FixedQuantities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to For Calibration Qty.
        /// </summary>
        public static string ForCalibrationQty {
            get {
                return ResourceManager.GetString("ForCalibrationQty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Force delete confirmation question.
        /// </summary>
        public static string ForceDeleteConfirmQuestion {
            get {
                return ResourceManager.GetString("ForceDeleteConfirmQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Format.
        /// </summary>
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to For Service Qty.
        /// </summary>
        public static string ForServiceQty {
            get {
                return ResourceManager.GetString("ForServiceQty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to For Service Quantity.
        /// </summary>
        public static string ForServiceQuantity {
            get {
                return ResourceManager.GetString("ForServiceQuantity", resourceCulture);
            }
        }
        
        public static string ForServiceQuantityDescr {
            get {
                return ResourceManager.GetString("ForServiceQuantityDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to For service quantity.
        /// </summary>
        public static string ForServiceQuantityField {
            get {
                return ResourceManager.GetString("ForServiceQuantityField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Free Text Orders.
        /// </summary>
        public static string FreeTextOrders {
            get {
                return ResourceManager.GetString("FreeTextOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to From.
        /// </summary>
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to ftp connection test fail.
        /// </summary>
        public static string FtpConnectionTestFail {
            get {
                return ResourceManager.GetString("FtpConnectionTestFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to ftp connection test fail - {0}.
        /// </summary>
        public static string FtpConnectionTestFailWithReason {
            get {
                return ResourceManager.GetString("FtpConnectionTestFailWithReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to ftp connection test success.
        /// </summary>
        public static string FtpConnectionTestSuccess {
            get {
                return ResourceManager.GetString("FtpConnectionTestSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to GDG Classification.
        /// </summary>
        public static string GdgClassification {
            get {
                return ResourceManager.GetString("GdgClassification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to General Settings.
        /// </summary>
        public static string GeneralSettingsTabTitle {
            get {
                return ResourceManager.GetString("GeneralSettingsTabTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to GL Account.
        /// </summary>
        public static string GLAccount {
            get {
                return ResourceManager.GetString("GLAccount", resourceCulture);
            }
        }
        
        public static string GLAccountDescr {
            get {
                return ResourceManager.GetString("GLAccountDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Grand Total.
        /// </summary>
        public static string GrandTotal {
            get {
                return ResourceManager.GetString("GrandTotal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Grid Settings.
        /// </summary>
        public static string GridSettings {
            get {
                return ResourceManager.GetString("GridSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Do you really want to delete grid setting?.
        /// </summary>
        public static string GridSettingsDeleteQuestion {
            get {
                return ResourceManager.GetString("GridSettingsDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Grid settings successfully loaded..
        /// </summary>
        public static string GridSettingsLoaded {
            get {
                return ResourceManager.GetString("GridSettingsLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Grid default layout successfully restored..
        /// </summary>
        public static string GridSettingsRestoredDefaults {
            get {
                return ResourceManager.GetString("GridSettingsRestoredDefaults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to You’re creating a new grid settings. Do you really want to navigate away from the page without saving new setting?.
        /// </summary>
        public static string GridSettingsUnsavedNewQuestion {
            get {
                return ResourceManager.GetString("GridSettingsUnsavedNewQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to You have some unsaved grid settings changes. Do you really want to navigate away from the page without saving those?.
        /// </summary>
        public static string GridSettingsUnsavedQuestion {
            get {
                return ResourceManager.GetString("GridSettingsUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Gross Price Per Piece.
        /// </summary>
        public static string GrossPricePerPiece {
            get {
                return ResourceManager.GetString("GrossPricePerPiece", resourceCulture);
            }
        }
        
        public static string GrossPricePerPieceDescr {
            get {
                return ResourceManager.GetString("GrossPricePerPieceDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Gross Price Per Unit.
        /// </summary>
        public static string GrossPricePerUnit {
            get {
                return ResourceManager.GetString("GrossPricePerUnit", resourceCulture);
            }
        }
        
        public static string GrossPricePerUnitDescr {
            get {
                return ResourceManager.GetString("GrossPricePerUnitDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Group By.
        /// </summary>
        public static string GroupBy {
            get {
                return ResourceManager.GetString("GroupBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to GTC Classification.
        /// </summary>
        public static string GtcClassification {
            get {
                return ResourceManager.GetString("GtcClassification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to GTC Classifications.
        /// </summary>
        public static string GtcClassifications {
            get {
                return ResourceManager.GetString("GtcClassifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to You are leaving Unsaved page. Do you really want to leave it without saving?.
        /// </summary>
        public static string GtcPackageImportUnsavedQuestion {
            get {
                return ResourceManager.GetString("GtcPackageImportUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Recycle.
        /// </summary>
        public static string HandlingRecycle {
            get {
                return ResourceManager.GetString("HandlingRecycle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Scrap.
        /// </summary>
        public static string HandlingScrap {
            get {
                return ResourceManager.GetString("HandlingScrap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Service.
        /// </summary>
        public static string HandlingService {
            get {
                return ResourceManager.GetString("HandlingService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Has Active Service List.
        /// </summary>
        public static string HasActiveServiceList {
            get {
                return ResourceManager.GetString("HasActiveServiceList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Has Advice Available.
        /// </summary>
        public static string HasAdviceAvailable {
            get {
                return ResourceManager.GetString("HasAdviceAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Has Items Assigned.
        /// </summary>
        public static string HasItemsAssigned {
            get {
                return ResourceManager.GetString("HasItemsAssigned", resourceCulture);
            }
        }
        
        public static string HasItemsAssignedDescr {
            get {
                return ResourceManager.GetString("HasItemsAssignedDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Has Lot Numbers Tracking.
        /// </summary>
        public static string HasLotNumbersTracking {
            get {
                return ResourceManager.GetString("HasLotNumbersTracking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Has Return during Pick.
        /// </summary>
        public static string HasReturnDuringPick {
            get {
                return ResourceManager.GetString("HasReturnDuringPick", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Has Service Calibration.
        /// </summary>
        public static string HasServiceCalibration {
            get {
                return ResourceManager.GetString("HasServiceCalibration", resourceCulture);
            }
        }
        
        public static string HasServiceCalibrationDescr {
            get {
                return ResourceManager.GetString("HasServiceCalibrationDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Has Special Handling.
        /// </summary>
        public static string HasSpecialHandling {
            get {
                return ResourceManager.GetString("HasSpecialHandling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Height.
        /// </summary>
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Hide Username.
        /// </summary>
        public static string HideUsername {
            get {
                return ResourceManager.GetString("HideUsername", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to History of Serialized Item Instance.
        /// </summary>
        public static string HistoryOfSerializedItemInstance {
            get {
                return ResourceManager.GetString("HistoryOfSerializedItemInstance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to History of Serial Number.
        /// </summary>
        public static string HistoryOfSerialNumber {
            get {
                return ResourceManager.GetString("HistoryOfSerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Hours.
        /// </summary>
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Id.
        /// </summary>
        public static string Id {
            get {
                return ResourceManager.GetString("Id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import.
        /// </summary>
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Imported by.
        /// </summary>
        public static string ImportedBy {
            get {
                return ResourceManager.GetString("ImportedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Imported File List.
        /// </summary>
        public static string ImportedFileList {
            get {
                return ResourceManager.GetString("ImportedFileList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Imported on.
        /// </summary>
        public static string ImportedOn {
            get {
                return ResourceManager.GetString("ImportedOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import &amp; Export Selection.
        /// </summary>
        public static string ImportExportSelectionBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ImportExportSelectionBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import file.
        /// </summary>
        public static string ImportFile {
            get {
                return ResourceManager.GetString("ImportFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import File.
        /// </summary>
        public static string ImportFileLabel {
            get {
                return ResourceManager.GetString("ImportFileLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import form.
        /// </summary>
        public static string ImportFormBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ImportFormBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import from Eldatix Mitedor catalogue.
        /// </summary>
        public static string ImportFromMitedorCatalog {
            get {
                return ResourceManager.GetString("ImportFromMitedorCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import from Valvilia catalogue.
        /// </summary>
        public static string ImportFromValviliaCatalog {
            get {
                return ResourceManager.GetString("ImportFromValviliaCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import from Zalvivia catalogue.
        /// </summary>
        public static string ImportFromZalviviaCatalog {
            get {
                return ResourceManager.GetString("ImportFromZalviviaCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import GTC Package.
        /// </summary>
        public static string ImportGtcPackage {
            get {
                return ResourceManager.GetString("ImportGtcPackage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import Items.
        /// </summary>
        public static string ImportItems {
            get {
                return ResourceManager.GetString("ImportItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import Preview.
        /// </summary>
        public static string ImportPreview {
            get {
                return ResourceManager.GetString("ImportPreview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Please review the preview before proceeding with the import "If there are errors, please fix the errors according to the summary etc. and re-import.".
        /// </summary>
        public static string ImportPreviewMsg {
            get {
                return ResourceManager.GetString("ImportPreviewMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import Result.
        /// </summary>
        public static string ImportResult {
            get {
                return ResourceManager.GetString("ImportResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import Results.
        /// </summary>
        public static string ImportResultBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ImportResultBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import Results.
        /// </summary>
        public static string ImportResultsTitle {
            get {
                return ResourceManager.GetString("ImportResultsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import Search Number.
        /// </summary>
        public static string ImportSearchNumber {
            get {
                return ResourceManager.GetString("ImportSearchNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import Summary.
        /// </summary>
        public static string ImportSummary {
            get {
                return ResourceManager.GetString("ImportSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Unable to remove import task. [detail:{0}].
        /// </summary>
        public static string ImportTaskCleanFailed {
            get {
                return ResourceManager.GetString("ImportTaskCleanFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Import &amp; Export.
        /// </summary>
        public static string ImportTitle {
            get {
                return ResourceManager.GetString("ImportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Included Items Count.
        /// </summary>
        public static string IncludedItemsCount {
            get {
                return ResourceManager.GetString("IncludedItemsCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Include currently picked durable items in any condition.
        /// </summary>
        public static string IncludePickedDurableItemsAnyCondition {
            get {
                return ResourceManager.GetString("IncludePickedDurableItemsAnyCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to In Device.
        /// </summary>
        public static string InDevice {
            get {
                return ResourceManager.GetString("InDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to In Progress.
        /// </summary>
        public static string InProgress {
            get {
                return ResourceManager.GetString("InProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Save failed for {0} item(s) as {1}.
        /// </summary>
        public static string InsertedIdPropertyIsAlreadyInDtb {
            get {
                return ResourceManager.GetString("InsertedIdPropertyIsAlreadyInDtb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Instance Status.
        /// </summary>
        public static string InstanceStatus {
            get {
                return ResourceManager.GetString("InstanceStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Instance Statuses.
        /// </summary>
        public static string InstanceStatuses {
            get {
                return ResourceManager.GetString("InstanceStatuses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to instances were created.
        /// </summary>
        public static string InstancesWereCreated {
            get {
                return ResourceManager.GetString("InstancesWereCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Internal.
        /// </summary>
        public static string Internal {
            get {
                return ResourceManager.GetString("Internal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Interval.
        /// </summary>
        public static string IntervalFilter {
            get {
                return ResourceManager.GetString("IntervalFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to A customer with the provided short name does not exist.
        /// </summary>
        public static string InvalidCustomerShortName {
            get {
                return ResourceManager.GetString("InvalidCustomerShortName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Invalid Reason Code '{0}' in column {1} for Status 'Scrap' at row {2}.
        /// </summary>
        public static string InvalidItemSettingsReasonCodeForScrapValue {
            get {
                return ResourceManager.GetString("InvalidItemSettingsReasonCodeForScrapValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Invalid Rows.
        /// </summary>
        public static string InvalidRows {
            get {
                return ResourceManager.GetString("InvalidRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Inventory.
        /// </summary>
        public static string Inventory {
            get {
                return ResourceManager.GetString("Inventory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Inventory.
        /// </summary>
        public static string InventoryBreadCrumbTitle {
            get {
                return ResourceManager.GetString("InventoryBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Inventory Device Selection.
        /// </summary>
        public static string InventoryDeviceSelectionBreadCrumbTitle {
            get {
                return ResourceManager.GetString("InventoryDeviceSelectionBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Inventory Item List.
        /// </summary>
        public static string InventoryItemListBreadCrumbTitle {
            get {
                return ResourceManager.GetString("InventoryItemListBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to You are leaving Unsaved page. Do you really want to leave it without saving?.
        /// </summary>
        public static string InventoryItemUnsavedQuestion {
            get {
                return ResourceManager.GetString("InventoryItemUnsavedQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Inventory Report.
        /// </summary>
        public static string inventoryReport {
            get {
                return ResourceManager.GetString("inventoryReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Summary.
        /// </summary>
        public static string InventorySummary {
            get {
                return ResourceManager.GetString("InventorySummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Summaries.
        /// </summary>
        public static string InventorySummaryListBreadCrumbTitle {
            get {
                return ResourceManager.GetString("InventorySummaryListBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Invoice ID.
        /// </summary>
        public static string InvoiceId {
            get {
                return ResourceManager.GetString("InvoiceId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Active.
        /// </summary>
        public static string IsActive {
            get {
                return ResourceManager.GetString("IsActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Assembly.
        /// </summary>
        public static string IsAssembly {
            get {
                return ResourceManager.GetString("IsAssembly", resourceCulture);
            }
        }
        
        public static string IsAssemblyDescr {
            get {
                return ResourceManager.GetString("IsAssemblyDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is At Order Point.
        /// </summary>
        public static string IsAtOrderPoint {
            get {
                return ResourceManager.GetString("IsAtOrderPoint", resourceCulture);
            }
        }
        
        public static string IsAtOrderPointDescr {
            get {
                return ResourceManager.GetString("IsAtOrderPointDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Stored in the Cloud.
        /// </summary>
        public static string IsCloud {
            get {
                return ResourceManager.GetString("IsCloud", resourceCulture);
            }
        }
        
        public static string IsCloudDescr {
            get {
                return ResourceManager.GetString("IsCloudDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Consignment Item.
        /// </summary>
        public static string IsConsignment {
            get {
                return ResourceManager.GetString("IsConsignment", resourceCulture);
            }
        }
        
        public static string IsConsignmentDescr {
            get {
                return ResourceManager.GetString("IsConsignmentDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is From External Source.
        /// </summary>
        public static string IsFromExternalSource {
            get {
                return ResourceManager.GetString("IsFromExternalSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is In Device.
        /// </summary>
        public static string IsInDevice {
            get {
                return ResourceManager.GetString("IsInDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is in Exclude List.
        /// </summary>
        public static string IsInExcludeList {
            get {
                return ResourceManager.GetString("IsInExcludeList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is in Include List.
        /// </summary>
        public static string IsInIncludeList {
            get {
                return ResourceManager.GetString("IsInIncludeList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Late.
        /// </summary>
        public static string IsLate {
            get {
                return ResourceManager.GetString("IsLate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Late
        ///.
        /// </summary>
        public static string IsLateDesc {
            get {
                return ResourceManager.GetString("IsLateDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Locked.
        /// </summary>
        public static string IsLocked {
            get {
                return ResourceManager.GetString("IsLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to ISO Parameters.
        /// </summary>
        public static string ISOParameters {
            get {
                return ResourceManager.GetString("ISOParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Out of Stock.
        /// </summary>
        public static string IsOutOfStock {
            get {
                return ResourceManager.GetString("IsOutOfStock", resourceCulture);
            }
        }
        
        public static string IsOutOfStockDescr {
            get {
                return ResourceManager.GetString("IsOutOfStockDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Physical.
        /// </summary>
        public static string IsPhysical {
            get {
                return ResourceManager.GetString("IsPhysical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Quoted.
        /// </summary>
        public static string IsQuoted {
            get {
                return ResourceManager.GetString("IsQuoted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Quoted Item.
        /// </summary>
        public static string IsQuotedItem {
            get {
                return ResourceManager.GetString("IsQuotedItem", resourceCulture);
            }
        }
        
        public static string IsQuotedItemDescr {
            get {
                return ResourceManager.GetString("IsQuotedItemDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Restricted.
        /// </summary>
        public static string IsRestricted {
            get {
                return ResourceManager.GetString("IsRestricted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Scheduled.
        /// </summary>
        public static string IsScheduled {
            get {
                return ResourceManager.GetString("IsScheduled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Serialized.
        /// </summary>
        public static string IsSerialized {
            get {
                return ResourceManager.GetString("IsSerialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Serialized Item.
        /// </summary>
        public static string IsSerializedItem {
            get {
                return ResourceManager.GetString("IsSerializedItem", resourceCulture);
            }
        }
        
        public static string IsSerializedItemDescr {
            get {
                return ResourceManager.GetString("IsSerializedItemDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Is Serviced.
        /// </summary>
        public static string IsServiced {
            get {
                return ResourceManager.GetString("IsServiced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item.
        /// </summary>
        public static string Item {
            get {
                return ResourceManager.GetString("Item", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item has already in the list..
        /// </summary>
        public static string ItemAlreadyInTheList {
            get {
                return ResourceManager.GetString("ItemAlreadyInTheList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Categories.
        /// </summary>
        public static string ItemCatagories {
            get {
                return ResourceManager.GetString("ItemCatagories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Catalogs.
        /// </summary>
        public static string ItemCatalogs {
            get {
                return ResourceManager.GetString("ItemCatalogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Categories.
        /// </summary>
        public static string ItemCategories {
            get {
                return ResourceManager.GetString("ItemCategories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Category.
        /// </summary>
        public static string ItemCategory {
            get {
                return ResourceManager.GetString("ItemCategory", resourceCulture);
            }
        }
        
        public static string ItemCategoryDescr {
            get {
                return ResourceManager.GetString("ItemCategoryDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Cat Tree.
        /// </summary>
        public static string ItemCatTree {
            get {
                return ResourceManager.GetString("ItemCatTree", resourceCulture);
            }
        }
        
        public static string ItemCatTreeDescr {
            get {
                return ResourceManager.GetString("ItemCatTreeDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Classification.
        /// </summary>
        public static string ItemClassification {
            get {
                return ResourceManager.GetString("ItemClassification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Classifications.
        /// </summary>
        public static string ItemClassifications {
            get {
                return ResourceManager.GetString("ItemClassifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Copy.
        /// </summary>
        public static string ItemCopy {
            get {
                return ResourceManager.GetString("ItemCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Critical Level.
        /// </summary>
        public static string ItemCriticalLevel {
            get {
                return ResourceManager.GetString("ItemCriticalLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Deleted State.
        /// </summary>
        public static string ItemDeletedState {
            get {
                return ResourceManager.GetString("ItemDeletedState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item delete confirmation question.
        /// </summary>
        public static string ItemDeleteQuestion {
            get {
                return ResourceManager.GetString("ItemDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Delete selected.
        /// </summary>
        public static string ItemDeleteSelected {
            get {
                return ResourceManager.GetString("ItemDeleteSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Description.
        /// </summary>
        public static string ItemDescription {
            get {
                return ResourceManager.GetString("ItemDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Detail - {0}.
        /// </summary>
        public static string ItemDetailName {
            get {
                return ResourceManager.GetString("ItemDetailName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Device Assignment delete confirmation question.
        /// </summary>
        public static string ItemDeviceAssignmentDeleteQuestion {
            get {
                return ResourceManager.GetString("ItemDeviceAssignmentDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Device Assignment is successfully saved.
        /// </summary>
        public static string ItemDeviceAssignmentSaved {
            get {
                return ResourceManager.GetString("ItemDeviceAssignmentSaved", resourceCulture);
            }
        }
        
        public static string ItemFieldDescr {
            get {
                return ResourceManager.GetString("ItemFieldDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Item Filters.
        /// </summary>
        public static string ItemFilters {
            get {
                return ResourceManager.GetString("ItemFilters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item ID.
        /// </summary>
        public static string ItemID {
            get {
                return ResourceManager.GetString("ItemID", resourceCulture);
            }
        }
        
        public static string ItemIDDescr {
            get {
                return ResourceManager.GetString("ItemIDDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Identification.
        /// </summary>
        public static string ItemIdentification {
            get {
                return ResourceManager.GetString("ItemIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Items import has been completed..
        /// </summary>
        public static string ItemImportFinished {
            get {
                return ResourceManager.GetString("ItemImportFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Information.
        /// </summary>
        public static string ItemInformation {
            get {
                return ResourceManager.GetString("ItemInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Location Rule.
        /// </summary>
        public static string ItemLocationRule {
            get {
                return ResourceManager.GetString("ItemLocationRule", resourceCulture);
            }
        }
        
        public static string ItemLocationRuleDescr {
            get {
                return ResourceManager.GetString("ItemLocationRuleDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Item Name.
        /// </summary>
        public static string ItemName {
            get {
                return ResourceManager.GetString("ItemName", resourceCulture);
            }
        }
        
        public static string ItemNameDescr {
            get {
                return ResourceManager.GetString("ItemNameDescr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Names.
        /// </summary>
        public static string ItemNames {
            get {
                return ResourceManager.GetString("ItemNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to New.
        /// </summary>
        public static string ItemNew {
            get {
                return ResourceManager.GetString("ItemNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Notes.
        /// </summary>
        public static string ItemNotes {
            get {
                return ResourceManager.GetString("ItemNotes", resourceCulture);
            }
        }
        
        public static string ItemNotesDesc {
            get {
                return ResourceManager.GetString("ItemNotesDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Number.
        /// </summary>
        public static string ItemNumber {
            get {
                return ResourceManager.GetString("ItemNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Overview.
        /// </summary>
        public static string ItemOverviewBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ItemOverviewBreadCrumbTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item overview export file has been prepared..
        /// </summary>
        public static string ItemOverviewExportFilePrepared {
            get {
                return ResourceManager.GetString("ItemOverviewExportFilePrepared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item overview export has been scheduled..
        /// </summary>
        public static string ItemOverviewExportScheduled {
            get {
                return ResourceManager.GetString("ItemOverviewExportScheduled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Own classification.
        /// </summary>
        public static string ItemOwnClassification {
            get {
                return ResourceManager.GetString("ItemOwnClassification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Item Quantity Value.
        /// </summary>
        public static string ItemQuantityValue {
            get {
                return ResourceManager.GetString("ItemQuantityValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Items.
        /// </summary>
        public static string Items {
            get {
                return ResourceManager.GetString("Items", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Items Assigned.
        /// </summary>
        public static string ItemsAssigned {
            get {
                return ResourceManager.GetString("ItemsAssigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource string similar to Items Overview.
        /// </summary>
        public static string ItemsBreadCrumbTitle {
            get {
                return ResourceManager.GetString("ItemsBreadCrumbTitle", resourceCulture);
            }
        }
    }
}

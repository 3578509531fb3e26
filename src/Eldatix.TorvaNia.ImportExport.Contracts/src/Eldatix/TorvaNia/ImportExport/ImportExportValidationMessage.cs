/*
 * Holds string constants whose values match their names exactly. Together they form a fixed set of
 * codes for import and export validation failures, file checks and task failures. The class has no
 * members other than these constants.
 */
namespace Eldatix.TorvaNia.ImportExport
{
    public class ImportExportValidationMessage
    {
        /// <summary>
        /// These are const fields, so their values are compiled into every assembly that references
        /// them. Changing a value therefore needs those assemblies rebuilt before they see the new
        /// text.
        /// </summary>
        public const string MissingMandatoryValue = "MissingMandatoryValue";
        public const string UnableToReadMetadataWorksheet = "UnableToReadMetadataWorksheet";
        public const string UnableToReadEntitiesMetadata = "UnableToReadEntitiesMetadata";
        public const string BusinessError = "BusinessError";
        public const string InvalidRow = "InvalidRow";
        public const string OnlyItemsAndUsersCanBeImportedExported = "OnlyItemsAndUsersCanBeImportedExported";
        public const string VendorsAndOrderTemplatesMustSelectedTogether = "VendorsAndOrderTemplatesMustSelectedTogether";
        public const string UnableToFindDataForStreamProperty = "UnableToFindDataForStreamProperty";
        public const string LeadingAndDependentEntitiesMustBeSelectedTogether = "LeadingAndDependentEntitiesMustBeSelectedTogether";
        public const string ExcelImportFileMissing = "ExcelImportFileMissing";
        public const string ExcelImportFileInvalidExtension = "ExcelImportFileInvalidExtension";
        public const string DocumentImportFileInvalidExtension = "DocumentImportFileInvalidExtension";
        public const string ImportExcelFormatInvalid = "ImportExcelFormatInvalid";
        public const string ExcelExportFailed = "ExcelExportFailed";
        public const string ImportTaskCleanFailed = "ImportTaskCleanFailed";
        public const string ExportTaskCleanFailed = "ExportTaskCleanFailed";
        public const string CannotDeleteNewEntity = "CannotDeleteNewEntity";
    }
}

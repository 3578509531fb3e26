/*
 * Records one Excel export run, with the chosen entities and its outcome, and converts it into an
 * ExcelExportResult.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ImportExport.Contracts.Results;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ExcelExportMetadata : ExcelImportExportMetadata
    {
        public EntityMetadata[] Entities { get; set; }

        public ExportResult Result { get; set; }

        /// <summary>
        /// Copies id, status, user and creation time; Error and CustomerId are not carried over.
        /// ExportResult is set only when Result is non-null.
        /// </summary>
        public ExcelExportResult ToExcelExportResult()
        {
            var result = new ExcelExportResult
            {
                DateTimeCreated = this.Created,
                Id = this.Id,
                Status = this.Status,
                UserName = this.UserName,
            };
            if (Result != null)
            {
                result.ExportResult = Result;
            }

            return result;
        }
    }
}

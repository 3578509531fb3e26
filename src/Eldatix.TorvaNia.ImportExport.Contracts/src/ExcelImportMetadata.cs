/*
 * Records one Excel import run with its parameters and outcome, and converts it into an
 * ExcelImportResult.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ImportExport.Contracts.Results;
using Eldatix.TorvaNia.Infrastructure.Data;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ExcelImportMetadata : ExcelImportExportMetadata
    {
        public ImportParameter Parameter { get; set; }

        public ImportResult Result { get; set; }

        /// <summary>
        /// Copies id, status, user and creation time. Blob names, display file name and version
        /// come from Parameter, and Result is copied, each only when non-null; otherwise the result
        /// keeps its own defaults.
        /// </summary>
        public ExcelImportResult ToExcelImportResult()
        {
            var result = new ExcelImportResult
            {
                DateTimeCreated = this.Created,
                Id = this.Id,
                Status = this.Status,
                UserName = this.UserName,
            };
            if (Parameter != null)
            {
                result.BlobName = Parameter.BlobName;
                result.DocumentBlobName = Parameter.DocumentBlobName;
                result.File = Parameter.DisplayFilename;
                result.Version = Parameter.Version;
            }
            if (Result != null)
            {
                result.Result = Result;
            }

            return result;
        }
    }
}

/*
 * File name of an exported workbook and its upload time, which may be null.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ExportedExcelInfo
    {
        public string FileName { get; set; }

        public DateTimeOffset? UploadedAt { get; set; }
    }
}

using System;

namespace Eldatix.TorvaNia.ImportExport.Contracts.Results
{
    /// <summary>
    /// State of one Excel export, as shown to the user.
    /// </summary>
    public class ExcelExportResult
    {
        public string Id { get; set; }

        public DateTimeOffset DateTimeCreated { get; set; }

        public string Status { get; set; }

        public string UserName { get; set; }

        public ExportResult ExportResult { get; set; }
    }
}

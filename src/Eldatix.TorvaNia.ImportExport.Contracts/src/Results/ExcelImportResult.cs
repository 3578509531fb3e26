using System;

namespace Eldatix.TorvaNia.ImportExport.Contracts.Results
{
    /// <summary>
    /// State of one Excel import, as shown to the user.
    /// </summary>
    public class ExcelImportResult
    {
        public string Id { get; set; }

        public DateTimeOffset DateTimeCreated { get; set; }

        public string Status { get; set; }

        public string UserName { get; set; }

        public string File { get; set; }

        public string BlobName { get; set; }

        public string DocumentBlobName { get; set; }

        public int? Version { get; set; }

        public ImportResult Result { get; set; }
    }
}

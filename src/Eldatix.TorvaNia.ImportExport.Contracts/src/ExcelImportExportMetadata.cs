/*
 * Fields shared by Excel import and export runs: owning customer, id, creation time, status, user
 * name and error text.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class ExcelImportExportMetadata : ICustomerType, IIdentifyableType
    {
        public int? CustomerId { get; set; }
        public string Id { get; set; }
        public DateTimeOffset Created { get; set; }
        public string Status { get; set; }
        public string UserName { get; set; }
        public string Error { get; set; }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport
{
    /// <summary>
    /// Import and export of ImportExportItemLocationQuantity (implemented by ImportExportItemLocationQuantityService).
    /// </summary>
    public interface IImportExportItemLocationQuantityService : IDataTransferStorage<ImportExportItemLocationQuantity>, IManyEntitiesImportService<ImportExportItemLocationQuantity>
    {
    }
}

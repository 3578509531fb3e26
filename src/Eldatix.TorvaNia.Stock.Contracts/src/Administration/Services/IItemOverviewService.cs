/*
 * Queries item overview rows by filter and runs exports, where scheduling returns a Guid and a
 * finished file is downloaded by name as a Stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IItemOverviewService
    {
        /// <summary>
        /// filteredItemIds defaults to null when omitted.
        /// </summary>
        IQueryable<ItemOverview> Get(ItemOverviewFilter filter, IReadOnlyCollection<string> filteredItemIds = null);

        Guid ScheduleExport(ItemOverviewExportModel exportModel);

        Task<Stream> DownloadExportFileAsync(string fileName);
    }
}

/*
 * Queries picked items overview rows by filter and runs exports, where scheduling returns a Guid
 * and the finished file is downloaded by name as a Stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IPickedItemsOverviewService
    {
        IQueryable<PickedItemsOverview> Get(PickedItemsOverviewFilter filter);

        Guid ScheduleExport(PickedItemsOverviewExportModel exportModel);

        Task<Stream> DownloadExportFileAsync(string fileName);
    }
}

/*
 * Gives async access to serialized item overviews: one by instance id, many by filter, export
 * scheduling yielding a Guid, and download of an export file by name as a Stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface ISerializedItemOverviewService
    {
        Task<SerializedItemOverview> GetAsync(string serializedItemInstanceId);
        Task<IEnumerable<SerializedItemOverview>> ViewAsync(SerializedItemOverviewFilter filter);

        Task<Guid> ScheduleExportAsync(SerializedItemOverviewExportModel exportModel);

        Task<Stream> DownloadExportFileAsync(string fileName);
    }
}

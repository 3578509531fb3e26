/*
 * Extends the storage device contract with undelete support, location generation for a device, a
 * queryable list view, demo device creation, configuration file upload and download, and the
 * allowed manufacturers list.
 */
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationStorageDeviceService : IStorageDeviceService, IUndeleteEntitySupportService<StorageDevice>
    {
        void GenerateLocations(StorageDevice item);

        IQueryable<StorageDeviceView> GetStorageDeviceListView();
        void CreateDemoStorageDevice(StorageDevice storageDevice);

        /// <summary>
        /// Upload takes the content as a byte array with its file name and returns the
        /// StorageDevice, while download is asynchronous and yields a BlobDownloadModel.
        /// </summary>
        StorageDevice UpdateConfigurationFile(string id, string fileName, byte[] content);

        Task<BlobDownloadModel> DownloadConfigurationFile(string id);

        string[] GetAllowedManufacturers();
    }
}

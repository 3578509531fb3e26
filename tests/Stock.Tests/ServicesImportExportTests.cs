using System.IO;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Services;
using Eldatix.TorvaNia.Stock.Services.ImportExport;
using Newtonsoft.Json;
using Xunit;

namespace Stock.Tests
{
    /// <summary>
    /// Export and import of stock entities through the program's import/export services, with a file written and
    /// read in the test.
    /// </summary>
    public class ServicesImportExportTests
    {
        [Fact]
        public void StorageDevicesExportWithDeviceAndManufacturerNamesAndImportBack()
        {
            var devices = new InMemoryDeviceRepository(new Device { Id = "D1", InternalId = 3, Name = "Crib 1" });
            var storageDevices = new InMemoryStorageDeviceRepository(new StorageDevice
            {
                Id = "S1", Name = "Locker", DeviceId = "D1", Manufacturer = "NORBETRA-L-05",
                StorageModules = new[] { new StorageModule { Id = "M1" }, new StorageModule { Id = "M2" } },
            });
            var copier = new ObjectCopier();
            var service = new ImportExportStorageDeviceService(new StorageDeviceService(storageDevices, copier), new DeviceIdStore(devices), copier);

            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                File.WriteAllText(file, JsonConvert.SerializeObject(service.Get().ToArray()));
                var exported = JsonConvert.DeserializeObject<ImportExportStorageDevice[]>(File.ReadAllText(file)).Single();
                // DeviceName comes from DeviceId D1. NumberOfTrays counts the two storage modules.
                Assert.Equal(("Crib 1", "Kuway", 2), (exported.DeviceName, exported.Manufacturer, exported.NumberOfTrays));

                // A new Id makes the import add a second device instead of matching S1.
                exported.Id = "S2";
                exported.Manufacturer = "Kuway 2";
                service.Add(exported);
            }
            finally
            {
                File.Delete(file);
            }

            var imported = storageDevices.Items.Single(x => x.Id == "S2");
            // DeviceId is resolved back from the device name, and Name is kept.
            Assert.Equal(("D1", "NORBETRA-L-05-2", "Locker"), (imported.DeviceId, imported.Manufacturer, imported.Name));
            Assert.IsType<StorageDevice>(imported);
        }
    }
}

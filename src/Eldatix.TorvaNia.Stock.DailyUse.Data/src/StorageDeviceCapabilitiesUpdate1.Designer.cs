namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class StorageDeviceCapabilitiesUpdate1 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(StorageDeviceCapabilitiesUpdate1));

        string IMigrationMetadata.Id
        {
            get { return "201903180931480_StorageDeviceCapabilitiesUpdate1"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}

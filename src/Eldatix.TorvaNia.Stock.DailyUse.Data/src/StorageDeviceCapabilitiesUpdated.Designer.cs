namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class StorageDeviceCapabilitiesUpdated : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(StorageDeviceCapabilitiesUpdated));

        string IMigrationMetadata.Id
        {
            get { return "201810091212572_StorageDeviceCapabilitiesUpdated"; }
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

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class storageDeviceCresentToAxcess : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(storageDeviceCresentToAxcess));

        string IMigrationMetadata.Id
        {
            get { return "201903190626194_storageDeviceCresentToAxcess"; }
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

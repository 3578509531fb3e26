namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class storageDevice_ASK200Extensions : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(storageDevice_ASK200Extensions));

        string IMigrationMetadata.Id
        {
            get { return "201810081030414_storageDevice_ASK200Extensions"; }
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

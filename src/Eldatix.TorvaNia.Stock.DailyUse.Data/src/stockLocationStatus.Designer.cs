namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class stockLocationStatus : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(stockLocationStatus));

        string IMigrationMetadata.Id
        {
            get { return "201903191004039_stockLocationStatus"; }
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

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class itemNotification_commentForRestock : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(itemNotification_commentForRestock));

        string IMigrationMetadata.Id
        {
            get { return "201902142233524_itemNotification_commentForRestock"; }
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

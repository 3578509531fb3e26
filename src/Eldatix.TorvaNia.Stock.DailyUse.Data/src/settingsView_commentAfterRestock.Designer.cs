namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class settingsView_commentAfterRestock : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(settingsView_commentAfterRestock));

        string IMigrationMetadata.Id
        {
            get { return "201902121627379_settingsView_commentAfterRestock"; }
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

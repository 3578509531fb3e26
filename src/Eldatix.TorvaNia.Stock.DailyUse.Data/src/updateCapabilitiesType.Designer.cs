namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class updateCapabilitiesType : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(updateCapabilitiesType));

        string IMigrationMetadata.Id
        {
            get { return "201903211115572_updateCapabilitiesType"; }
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

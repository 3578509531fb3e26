namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class InternalId_BrandSpecific_Update : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(InternalId_BrandSpecific_Update));

        string IMigrationMetadata.Id
        {
            get { return "201812161112519_InternalId_BrandSpecific_Update"; }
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

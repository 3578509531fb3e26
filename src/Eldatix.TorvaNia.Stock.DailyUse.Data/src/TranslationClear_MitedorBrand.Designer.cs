namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class TranslationClear_MitedorBrand : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(TranslationClear_MitedorBrand));

        string IMigrationMetadata.Id
        {
            get { return "201812170840276_TranslationClear_MitedorBrand"; }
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

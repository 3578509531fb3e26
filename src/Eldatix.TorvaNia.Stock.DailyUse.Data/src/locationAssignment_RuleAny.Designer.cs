namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class locationAssignment_RuleAny : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(locationAssignment_RuleAny));
        
        string IMigrationMetadata.Id
        {
            get { return "202406170943169_locationAssignment_RuleAny"; }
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

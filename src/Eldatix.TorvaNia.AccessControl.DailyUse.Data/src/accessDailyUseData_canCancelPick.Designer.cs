namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class accessDailyUseData_canCancelPick : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(accessDailyUseData_canCancelPick));
        
        string IMigrationMetadata.Id
        {
            get { return "202205091332095_accessDailyUseData_canCancelPick"; }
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

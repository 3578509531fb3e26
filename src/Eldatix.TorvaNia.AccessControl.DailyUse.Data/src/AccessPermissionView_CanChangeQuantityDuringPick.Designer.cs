namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class AccessPermissionView_CanChangeQuantityDuringPick : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AccessPermissionView_CanChangeQuantityDuringPick));
        
        string IMigrationMetadata.Id
        {
            get { return "202111221546530_AccessPermissionView_CanChangeQuantityDuringPick"; }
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

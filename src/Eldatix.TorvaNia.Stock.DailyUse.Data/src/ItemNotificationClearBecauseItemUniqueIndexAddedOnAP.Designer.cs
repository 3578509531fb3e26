namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class ItemNotificationClearBecauseItemUniqueIndexAddedOnAP : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ItemNotificationClearBecauseItemUniqueIndexAddedOnAP));
        
        string IMigrationMetadata.Id
        {
            get { return "201705100954477_ItemNotificationClearBecauseItemUniqueIndexAddedOnAP"; }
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

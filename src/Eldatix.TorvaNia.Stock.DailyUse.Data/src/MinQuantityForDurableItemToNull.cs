namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class MinQuantityForDurableItemToNull : DbMigration
    {
        public override void Up()
        {
            Sql("update a set MinQuantity = null FROM [Stock].[ItemDeviceAssignment] a inner join [Stock].[Item] s on a.ItemInternalId = s.[InternalId] where s.[Type] = 1");
        }
        
        public override void Down()
        {
        }
    }
}

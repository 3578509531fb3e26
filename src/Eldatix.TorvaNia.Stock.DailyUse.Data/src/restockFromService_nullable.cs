using System.CodeDom.Compiler;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class restockFromService_nullable : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.ServiceCalibration", "RestockFromServiceAs", c => c.Int());
            Sql($@"UPDATE sc SET sc.[RestockFromServiceAs] = NULL 
	                FROM [Stock].[ServiceCalibration] sc
	                JOIN [Stock].[Item] i ON i.[InternalId] = sc.[ItemInternalId]
		                WHERE i.[Type] = {(int)ItemType.Serialized}");
        }
        
        public override void Down()
        {
            AlterColumn("Stock.ServiceCalibration", "RestockFromServiceAs", c => c.Int(nullable: false));
        }
    }
}

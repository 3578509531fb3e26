/*
 * Turns ShowOnSfi on for live documents of types 0, 1 and 3, then adds a DefaultItemView device
 * setting defaulting to 0.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ShowDocumentsOnSfi : DbMigration
    {
        public override void Up()
        {
            Sql(@" UPDATE [Stock].[Document] SET [ShowOnSfi] = 1, [Version] = [Version]+1, [LastModified] = GETUTCDATE()
                       WHERE [DocumentType] IN(0/*Image*/, 1/*Drawing*/, 3/*Model3D*/) AND [IsDeleted] = 0");
            
            AddColumn("Stock.DeviceSettings", "DefaultItemView", c => c.Int(nullable: false, defaultValue: 0));
        }
        
        /// <summary>
        /// Only the column is dropped; the ShowOnSfi, Version and LastModified values set by Up
        /// stay.
        /// </summary>
        public override void Down()
        {
            DropColumn("Stock.DeviceSettings", "DefaultItemView");
        }
    }
}

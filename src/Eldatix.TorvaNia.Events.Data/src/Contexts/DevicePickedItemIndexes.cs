namespace Eldatix.TorvaNia.Events.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class DevicePickedItemIndexes : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Events.DevicePickedItem", "ItemId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Events.DevicePickedItem", "DeviceId", c => c.String(nullable: false, maxLength: 50));
            
            this.CreateEntityUniqueIndex("UQ_DevicePickedItem_BusinessId", "Events", "DevicePickedItem");
            this.CreateEntityUniqueIndex("UQ_DevicePickedItem_ItemId_And_DeviceId", "Events", "DevicePickedItem", new[] { "CustomerId", "ItemId", "DeviceId" });
        }

        public override void Down()
        {
            Sql("DROP INDEX [UQ_DevicePickedItem_ItemId_And_DeviceId] ON [Events].[DevicePickedItem]");
            Sql("DROP INDEX [UQ_DevicePickedItem_BusinessId] ON [Events].[DevicePickedItem]");
            AlterColumn("Events.DevicePickedItem", "DeviceId", c => c.String(nullable: false));
            AlterColumn("Events.DevicePickedItem", "ItemId", c => c.String(nullable: false));
        }
    }
}

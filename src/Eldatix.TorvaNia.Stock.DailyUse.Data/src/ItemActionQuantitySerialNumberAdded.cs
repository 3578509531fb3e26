namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ItemActionQuantitySerialNumberAdded : DbMigration, IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(ItemActionQuantitySerialNumberAdded));
        
        string IMigrationMetadata.Id
        {
            get { return "201612151504523_ItemActionQuantitySerialNumberAdded"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AddColumn("Stock.ItemActionQuantity", "SerialNumber", c => c.String(maxLength: 100));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemActionQuantity", "SerialNumber");
        }
    }
}

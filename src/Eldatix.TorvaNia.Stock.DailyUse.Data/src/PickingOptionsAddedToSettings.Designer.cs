namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class PickingOptionsAddedToSettings : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PickingOptionsAddedToSettings));
        
        public override void Up()
        {
            AddColumn("Stock.SettingsView", "CheckIfDurableItemIsAlreadyPicked", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "CheckIfDurableItemIsAlreadyPicked");
        }

        string IMigrationMetadata.Id
        {
            get { return "201802260822592_PickingOptionsAddedToSettings"; }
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

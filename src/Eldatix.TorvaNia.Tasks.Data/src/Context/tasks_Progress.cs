/*
 * Adds a progress table for task entries and a CancellationRequested flag on TaskEntry. Each
 * progress row references one task entry with cascade delete, so deleting an entry removes its
 * progress rows. A unique index named UQ_Progress_EntryId over TaskEntryId and CustomerId is added
 * through a helper.
 */
namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System;
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    using Eldatix.TorvaNia.Tasks.Data.Context;
    
    public partial class tasks_Progress : DbMigration
    {
        public override void Up()
        {
            // Total, Current and Percentage are non-nullable, so every row must carry all three;
            // Details is optional and capped at 400 characters.
            CreateTable(
                ""+Constants.TasksSchema+"."+ Constants.TaskProgressTableName +"",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Total = c.Int(nullable: false),
                        TaskEntryId = c.Int(nullable: false),
                        CustomerId = c.Guid(nullable: false),
                        Current = c.Int(nullable: false),
                        Percentage = c.Int(nullable: false),
                        Details = c.String(maxLength: 400),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey(""+ Constants.TasksSchema+"."+Constants.TaskEntryTableName, t => t.TaskEntryId, cascadeDelete: true)
                .Index(t => t.TaskEntryId);

            this.CreateEntityUniqueIndex("UQ_Progress_EntryId", Constants.TasksSchema, Constants.TaskProgressTableName, new[] { "TaskEntryId", "CustomerId" }, false);

            // Down removes this column too, so rolling back discards every stored cancellation
            // flag.
            AddColumn(""+Constants.TasksSchema+"."+Constants.TaskEntryTableName+"", "CancellationRequested", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            // The foreign key must go before the table it sits on; the unique index from Up needs
            // no separate drop because it goes with the table.
            DropForeignKey("Tasks.Progress", "TaskEntryId", "Tasks.TaskEntry");
            DropIndex("Tasks.Progress", new[] { "TaskEntryId" });
            DropColumn("Tasks.TaskEntry", "CancellationRequested");
            DropTable("Tasks.Progress");
        }
    }
}

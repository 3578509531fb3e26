/*
 * Creates the first version of the Tasks.TaskEntry table in Up and removes it in Down; the later
 * migrations that change this table need it to exist first.
 */
namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        public override void Up()
        {
            // Only Updated, Name, SerializedData and StatusText accept nulls, and the Guid key has
            // no identity setting, so the database does not generate it.
            CreateTable(
                "Tasks.TaskEntry",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        Created = c.DateTimeOffset(nullable: false, precision: 7),
                        Updated = c.DateTimeOffset(precision: 7),
                        Name = c.String(maxLength: 200),
                        TaskType = c.String(nullable: false, maxLength: 200),
                        SerializedData = c.String(),
                        Priority = c.Int(nullable: false),
                        Status = c.Int(nullable: false),
                        StatusText = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("Tasks.TaskEntry");
        }
    }
}

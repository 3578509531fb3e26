/*
 * Adds the Tasks.TaskResult table with an identity int key and an index named UQ_TaskResult_Name
 * over Name and CustomerId, narrows TaskEntry.Name to 50 characters and adds a clustered index on
 * TaskEntry. Down widens Name back to 200 characters and drops TaskResult.
 */
namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System;
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    public partial class TaskResultAdded : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "Tasks.TaskResult",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(maxLength: 50),
                        Created = c.DateTimeOffset(precision: 7),
                        CustomerId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            this.CreateEntityUniqueIndex("UQ_TaskResult_Name", "Tasks", "TaskResult", new[] { "Name", "CustomerId" }, false);

            // Existing TaskEntry names longer than 50 characters will not fit the narrowed column.
            AlterColumn("Tasks.TaskEntry", "Name", c => c.String(maxLength: 50));
            // Written as raw SQL Server SQL, this index orders TaskEntry rows by Status first and
            // then by Name.
            Sql("CREATE CLUSTERED INDEX CLIX_TaskEntry ON [Tasks].[TaskEntry] ([Status] ASC, [Name] ASC)");
        }
        
        public override void Down()
        {
            AlterColumn("Tasks.TaskEntry", "Name", c => c.String(maxLength: 200));
            DropTable("Tasks.TaskResult");
        }
    }
}

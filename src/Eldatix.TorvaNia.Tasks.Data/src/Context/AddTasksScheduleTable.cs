/*
 * Creates the task schedule table in the tasks schema with an identity key, and drops it on
 * rollback. Each row holds a task name up to 50 characters, an optional parameter, script mode,
 * months, days and three nullable timestamps.
 */
namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddTasksScheduleTable : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                Constants.TasksSchema + "." + Constants.TaskScheduleTableName,
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    Months = c.Int(nullable: false),
                    TaskName = c.String(nullable: false, maxLength: 50),
                    Parameter = c.String(),
                    ScriptMode = c.Int(nullable: false),
                    Days = c.String(nullable: false),
                    LatestRun = c.DateTimeOffset(precision: 7),
                    NextRun = c.DateTimeOffset(precision: 7),
                    QueueEarlierThan = c.DateTimeOffset(precision: 7),
                })
                .PrimaryKey(t => t.Id);
        }
        
        public override void Down()
        {
            // Down names the table as a literal, so it undoes Up only while the two constants join
            // to Tasks.Schedule.
            DropTable("Tasks.Schedule");
        }
    }
}

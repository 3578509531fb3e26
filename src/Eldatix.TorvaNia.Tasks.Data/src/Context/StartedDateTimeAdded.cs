/*
 * Adds a nullable Started DateTimeOffset column to Tasks.TaskEntry in Up, and Down drops it along
 * with any values stored in it.
 */
namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class StartedDateTimeAdded : DbMigration
    {
        public override void Up()
        {
            AddColumn("Tasks.TaskEntry", "Started", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("Tasks.TaskEntry", "Started");
        }
    }
}

/*
 * Adds a nonclustered index on Tasks.TaskEntry keyed by status then name and covering id, creation
 * time and customer; Down is empty, so rollback keeps it.
 */
namespace Eldatix.TorvaNia.Tasks.Data.Context
{
    using System.Data.Entity.Migrations;
    using Eldatix.TorvaNia.Tasks.Contracts;

    public partial class Manual_NewTasksQueryIndex: DbMigration
    {
        public override void Up()
        {
            // Status leads the key so queries filtering status and name can seek, and the included
            // columns let them return without reading the base row.
            Sql($@"CREATE NONCLUSTERED INDEX [IXR_TaskEntry_GetQuery] 
                   ON [Tasks].[TaskEntry] 
                   ([{nameof(TaskEntry.Status)}]
                    ,[{nameof(TaskEntry.Name)}]) 
                   INCLUDE ([{nameof(TaskEntry.Id)}]
                           ,[{nameof(TaskEntry.Created)}]
                            ,[{nameof(TaskEntry.CustomerId)}]) ");
        }
        
        public override void Down()
        {
        }
    }
}

/*
 * Overwrites the stored SynchronizationPeriod setting with a new value through raw SQL.
 */
namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.Data.Entity.Migrations;
    
    public partial class ChangeDefaultSynchronizationPeriod : DbMigration
    {
        public override void Up()
        {
            // Every row with that id is updated, whatever its current value.
            Sql(@"
                update [settings].[settingvalue]
                set [value] = 21600000
                where id = 'SynchronizationPeriod'
            ");
        }
        
        public override void Down()
        {
        }
    }
}

/*
 * Removes Outgoing from the allowed default item statuses and moves any stored Outgoing default to
 * PhaseOut.
 */
namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class defaultItemStatus_removeOutgoing : DbMigration
    {
        public override void Up()
        {
            // Only non-deleted Status rows of the ItemDefaultValues group change. The second
            // statement keeps the current value inside the new allowed list.
            Sql(@"UPDATE [Settings].[SettingValue] SET [AllowedValues] = 'Defined|Released|Obsolete|PhaseOut|PhaseIn' 
                    WHERE [SettingGroupId] = 'ItemDefaultValues' AND [Id] = 'Status' AND [IsDeleted] = 0

                  UPDATE [Settings].[SettingValue] SET [Value] = 'PhaseOut' 
                    WHERE [Value] = 'Outgoing' AND [SettingGroupId] = 'ItemDefaultValues' AND [Id] = 'Status' AND [IsDeleted] = 0");
        }
        
        public override void Down()
        {
        }
    }
}
